// The scenes' shop part: the crystal shop and the lives shop (opened from the menu's counters), the store chooser, the
// purchase manager and the web checkout; the rewarded ads for a life or a powerup; the powerups' description popup;
// and on the board the chapter tutorials that teach a powerup (a chapter names one in its "tutorial_prefab").
using System.Collections.Generic;
using Pooks;
using Solmevio.NGUI;
using UnityEngine;

namespace PooksHost
{
    public static partial class Scenes
    {
        // ---- the menu scene ----
        static void BuildShop(GameObject screens, Menu menu)
        {
            // The counters open their shops: crystals and lives.
            ButtonGo("AddCrystals", menu.m_pTotalCurrencyTextMesh.transform.parent.gameObject, screens, "OpenShop");
            ButtonGo("AddLives", menu.transform.Find("Lives").gameObject, screens, "OpenGetMoreLives");

            // The crystal shop: its packs, and a powerup for watching an ad.
            GameObject crystals = ShopPopup<ShopMenu, ShopItem>(screens.transform.Find("PopupShopMenu").gameObject, 4);
            GameObject free = Go("FreePowerup", crystals);
            RandomPowerup random = Add<RandomPowerup>(free);
            Set(random, "m_pStatusText", Text("Status", free));
            Set(random, "m_lGameObjects", new GameObject[0]);
            ButtonGo("WatchAdButton", free, free, "WatchAd");

            // The lives shop: its packs, lives for a time (shown as days; the last slot holds unlimited lives), and a life
            // for watching an ad.
            GameObject lives = ShopPopup<ShopMenuLives, ShopItem>(screens.transform.Find("PopupShopLivesMenu").gameObject, 3);
            GameObject adLife = Go("AdLife", lives);
            WatchAdWinLife watch = Add<WatchAdWinLife>(adLife);
            Set(watch, "m_labelRewardValue", Text("Reward", adLife));
            Set(watch, "m_lGameObjects", new GameObject[0]);
            ButtonGo("WatchAdButton", adLife, adLife, "OnWatchAd");

            // The purchase: the store chooser (for players offered the web checkout), the manager and the checkout.
            GameObject store = GameObject.Find("/Store");
            Add<ShopManager>(store);
            GameObject chooserGo = Go("IAPStoreSelector");
            Add<UIPanel>(chooserGo);
            IAPStoreSelector chooser = Add<IAPStoreSelector>(chooserGo);
            GameObject content = Go("Content", chooserGo, false);
            Set(chooser, "m_content", content);
            Set(chooser, "m_defaultStoreButton", NguiButton("DefaultStoreButton", content));
            Set(chooser, "m_pagSeguroButton", NguiButton("WebCheckoutButton", content));
            GameObject checkoutGo = Go("UniWebViewPayment");
            UniWebViewPayment checkout = Add<UniWebViewPayment>(checkoutGo);
            GameObject close = Go("CloseWebView", checkoutGo, false);
            Add<BoxCollider>(close);
            Add<Button>(close).Target = checkoutGo;
            close.GetComponent<Button>().Message = "OnCloseClick";
            Set(checkout, "m_pToggle", Toggled(checkoutGo, close));

            // A powerup's description (from the results' unlocked powerup).
            GameObject description = PopUpPrefab<PowerUpDescriptionPopUp>("PowerUpDescriptionPopUp");
            PowerUpDescriptionPopUp pDescription = description.GetComponent<PowerUpDescriptionPopUp>();
            foreach (string label in new[] { "powerUpName", "powerUpType", "powerUpDuration", "powerUpCooldown", "powerUpCastTarget", "powerUpCastLimit", "powerUpDescription", "powerUpUnlockedAt" })
                Set(pDescription, label, Label(label, description));
            Set(Object.FindObjectOfType<PopUpManager>(), "powerUpDescriptionPopUp", description);
        }

        // A shop popup: its items (each a button that buys), shown once the game's server is ready, else the
        // "unavailable" part with a retry; and a close button.
        static GameObject ShopPopup<TMenu, TItem>(GameObject go, int items) where TMenu : ShopMenu where TItem : ShopItem
        {
            Add<Fade>(go);
            TMenu shop = Add<TMenu>(go);
            GameObject available = Go("Available", go);
            GameObject unavailable = Go("Unavailable", go, false);
            TItem[] slots = new TItem[items];
            for (int i = 0; i < items; i++)
            {
                GameObject item = Go("Item" + (i + 1), available, false);
                Add<BoxCollider>(item);
                Button buy = Add<Button>(item);
                slots[i] = Add<TItem>(item);
                Set(slots[i], "m_labelPrice", Text("Price", item));
                Set(slots[i], "m_labelRewardValue", Text("Reward", item));
                Set(slots[i], "m_btnOnBuy", buy);
            }
            Set(shop, "m_pShopItems", slots);
            Set(shop, "m_pAvailableContainer", available);
            Set(shop, "m_pUnavailableContainer", unavailable);
            Set(shop, "m_labelUnavailableMessage", Text("Message", unavailable));
            ButtonGo("RetryButton", unavailable, go, "OnClickRetry");
            ButtonGo("CloseButton", go, go, "OnClosePressed");
            GameObject deal = EngineHost.CreatePrefab("Deal");
            Text("Label", deal);
            Set(shop, "m_pDealInstance", deal);
            return go;
        }

        // An NGUI button: its clicks run the handlers added to onClick.
        static UIRenrenorButton NguiButton(string name, GameObject parent)
        {
            GameObject go = Go(name, parent);
            Add<BoxCollider>(go);
            Add<UIWidget>(go);
            return Add<UIRenrenorButton>(go);
        }

        // ---- the gameplay scene ----
        static void BuildShopGameplay(GameObject screen, GameObject over)
        {
            // The chapters' tutorials that teach a powerup: the powerup is offered with stock to try, and is the
            // player's to use from then on.
            TutorialManager tutorials = screen.GetComponentInChildren<TutorialManager>(true);
            GameObject focus = Go("PowerupFocus", screen, false);
            System.Reflection.FieldInfo field = typeof(TutorialManager).GetField("tutorialPrefabs", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            List<Pooks.Tutorial> prefabs = (List<Pooks.Tutorial>)field.GetValue(tutorials) ?? new List<Pooks.Tutorial>();
            prefabs.Add(PowerupTutorial("tutorial_moves", PowerupType.MOVES, focus));
            prefabs.Add(PowerupTutorial("tutorial_time", PowerupType.TIME, focus));

            // Undo: a word some seconds in (touched away), a swipe to the left, then the undo of that move.
            Pooks.Tutorial undo = Tutorial("tutorial_undo");
            Set(Step<CountSecondsTutorialStep>(undo, "SecondsIn"), "m_fNumSeconds", 118f);
            Step<TutorialSwipeStep>(undo, "SwipeLeft").m_eRequiredSwipe = FingerGestures.SwipeDirection.Left;
            PowerupStep(undo, PowerupType.UNDO, focus, true);
            prefabs.Add(undo);

            // Shuffle: a word after two moves, then the shuffle.
            Pooks.Tutorial shuffle = Tutorial("tutorial_shuffle");
            Set(Step<CountMovesTutorialStep>(shuffle, "MovesMade"), "m_iNumMoves", 2);
            PowerupStep(shuffle, PowerupType.SHUFFLE, focus, true);
            prefabs.Add(shuffle);

            // Switch: a word once a move is spent, then the switch taken and its two potions picked.
            Pooks.Tutorial sw = Tutorial("tutorial_switch");
            Set(Step<RemainingMovesTutorialStep>(sw, "MovesLeft"), "m_iRemainingMoves", 29);
            PowerupStep(sw, PowerupType.SWITCH, focus, false);
            Set(Step<AwaitEventTutorialStep>(sw, "PickTwo"), "m_sEventType", PooksGameEvents.EndActivatePowerup.ToString());
            prefabs.Add(sw);

            // Vanish: a word after the first move, then the vanish taken and the obstacle it points at touched.
            Pooks.Tutorial vanish = Tutorial("tutorial_vanish");
            Set(Step<OnEventTutorialStep>(vanish, "FirstMove"), "m_sEventType", PooksGameEvents.EndTileMovement.ToString());
            PowerupStep(vanish, PowerupType.VANISH, focus, false);
            AwaitVanishTutorialStep obstacle = Step<AwaitVanishTutorialStep>(vanish, "PickObstacle");
            Set(obstacle, "m_sEventType", PooksGameEvents.EndActivatePowerup.ToString());
            Set(obstacle, "m_pFocus", Go("ObstacleFocus", screen, false));
            prefabs.Add(vanish);
            Set(tutorials, "tutorialPrefabs", prefabs);

            // The results' unlocked powerup, touched, describes it.
            GameObject unlocked = over.transform.Find("Popup/UnlockedPowerup").gameObject;
            Add<BoxCollider>(unlocked);
            Add<Button>(unlocked).Target = over;
            unlocked.GetComponent<Button>().Message = "ShowUnlockedPowerupDescription";
        }

        static Pooks.Tutorial PowerupTutorial(string name, PowerupType type, GameObject focus)
        {
            Pooks.Tutorial tutorial = Tutorial(name);
            PowerupStep(tutorial, type, focus, true);
            return tutorial;
        }

        static Pooks.Tutorial Tutorial(string name)
        {
            return Add<Pooks.Tutorial>(EngineHost.CreatePrefab(name));
        }

        // A tutorial's step: its steps run in the order of its children.
        static T Step<T>(Pooks.Tutorial tutorial, string name) where T : TutorialStep
        {
            return Add<T>(Go(name, tutorial.gameObject, false));
        }

        // The step that offers the powerup: done once it is used (or, not awaited, once it is taken).
        static void PowerupStep(Pooks.Tutorial tutorial, PowerupType type, GameObject focus, bool awaitActivation)
        {
            PowerupTutorialStep pStep = Step<PowerupTutorialStep>(tutorial, "UsePowerup");
            Set(pStep, "m_ePowerupType", type);
            Set(pStep, "m_bFocus", focus);
            Set(pStep, "m_bAwaitActivation", awaitActivation);
        }
    }
}
