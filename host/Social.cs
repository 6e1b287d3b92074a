// The scenes' objects of the server, social and service jobs: the settings download from the game server, the new
// version prompt, the asset-bundle loader, Game Center / Google Play, Facebook's connect and share buttons on the
// results and the friends' places in the small rankings. The player's save, gifts and push registration need no
// object of their own (PlayerDataManager and the push manager are started by the game's code).
using System.Collections.Generic;
using Pooks;
using UnityEngine;

namespace PooksHost
{
    public static partial class Scenes
    {
        // The menu scene's service objects; built first, as the settings are read (and the download switch looked up)
        // by the first components that wake.
        static void BuildServices()
        {
            // The settings download from the server (GameDataDownloader looks this object up by name): switched on when
            // the game has a server to ask; off, the game reads the settings it carries.
            Go("GameDataDownloader", null, ServerListUrl != null);
            Add<NewVersionAvailableListener>(Go("NewVersionAvailableListener"));
            Add<GameAssetBundles>(Go("GameAssetBundles"));
            Add<RenrenorSocialGameCenter>(Go("SocialGameCenter"));
        }

        // The results' Facebook buttons: connect (shown when not logged in) and share (when logged in).
        static void BuildResultsSocial(GameObject gameOverScreen)
        {
            Transform popup = gameOverScreen.transform.Find("Popup");
            SocialButton(popup.Find("ConnectButton").gameObject, gameOverScreen, "ConnectToFacebook");
            SocialButton(popup.Find("buttonShare").gameObject, gameOverScreen, "ShareResult");
        }

        static void SocialButton(GameObject go, GameObject target, string message)
        {
            Add<BoxCollider>(go);
            Button button = Add<Button>(go);
            button.Target = target;
            button.Message = message;
        }

        // The three places of a small ranking: the player's avatar, name and score, the frame, ribbon and place number.
        static void RankingPlayers(GameObject ranking)
        {
            for (int i = 1; i <= 3; i++)
            {
                GameObject go = Go("Player" + i, ranking);
                Add<SpriteRenderer>(go);
                RankingPlayer player = Add<RankingPlayer>(go);
                GameObject avatar = Go("Avatar", go);
                Add<SpriteRenderer>(avatar);
                Set(player, "avatar", avatar);
                Set(player, "name", Text("Name", go));
                Set(player, "score", Text("Score", go));
                Set(player, "m_pDefaultPortrait", BlankSprite("portrait"));
                Set(player, "m_pRankingNumber", Add<SpriteRenderer>(Go("Number", go)));
                Set(player, "m_pRibbonSpriteRenderer", Add<SpriteRenderer>(Go("Ribbon", go)));
            }
        }
    }
}
