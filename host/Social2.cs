// The scenes' part of the Facebook lives: the requests manager (it reads the friends' app requests once the player is
// logged in) and, in the lives shop, the two panels: the lives friends sent (collect them) and the friends who asked
// for a life (send them one).
using Pooks;
using UnityEngine;

namespace PooksHost
{
    public static partial class Scenes
    {
        // ---- the menu scene ----
        static void BuildFacebookLives(GameObject screens)
        {
            Add<RequestsManager>(Go("RequestsManager"));
            GameObject shop = screens.transform.Find("PopupShopLivesMenu").gameObject;
            // The received panel's button is the scene's (it only shows it); the asked panel points its own.
            LivesPanel(Add<ObjectsReceivedManager>, Go("LivesReceived", shop), "ReceiveLivesFromFriends");
            LivesPanel(Add<ObjectsAskedManager>, Go("LivesAsked", shop), null);
        }

        // A panel: the count, the status line, the friends' portraits, and the button with a lock over the panel while
        // Facebook answers.
        static void LivesPanel<T>(System.Func<GameObject, T> add, GameObject go, string message) where T : MonoBehaviour
        {
            SpriteRenderer[] portraits = new SpriteRenderer[5];
            for (int i = 0; i < portraits.Length; i++) portraits[i] = Add<SpriteRenderer>(Go("Portrait" + (i + 1), go, false));
            Set(add(go), "m_pNumRequestsTextMesh", Text("Count", go));
            T panel = go.GetComponent<T>();
            Set(panel, "m_pStatusTextMesh", Text("Status", go));
            Set(panel, "m_pPortraits", portraits);
            Set(panel, "m_pDefaultPortrait", BlankSprite("portrait"));
            Set(panel, "m_pButton", ButtonGo("Button", go, message != null ? go : null, message ?? string.Empty).GetComponent<Button>());
            Set(panel, "m_pLockScreen", Go("LockScreen", go, false));
        }
    }
}
