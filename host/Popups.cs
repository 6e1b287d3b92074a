// The menus and popups around play: the options popup and its in-game form (pause: sound and music, language, credits,
// retry, leave), the credits, the rate-me prompt, the way back from the book shelf to the intro (the screens' prefabs),
// and the framework's NGUI popups that load their prefab from Resources (the tutorial popup and the others).
using System.Collections.Generic;
using Pooks;
using Solmevio.NGUI;
using UnityEngine;

namespace PooksHost
{
    public static partial class Scenes
    {
        // ---- the menu scene ----
        static void BuildOptions(GameObject screens, Screens pScreens, BookSelectionScreen books)
        {
            CreditsScreen credits = CreditsGo(screens);
            Set(pScreens, "popUpOptions", OptionsGo("PopUpOptions", screens, credits, false));
            Set(pScreens, "popUpPause", OptionsGo("PopUpPause", screens, credits, true));
            Set(Object.FindObjectOfType<PopUpManager>(), "rateMePopUp", PopUpPrefab<RateMePopUp>("RateMePopUp"));

            // Back from the shelf: the intro and the shelf are rebuilt from their prefabs.
            GameObject prefabs = EngineHost.CreatePrefab("ScreenPrefabs");
            IntroScreen intro = BuildIntro(prefabs);
            Set(pScreens, "introScreensPrefab", intro.gameObject);
            Set(pScreens, "bookSelectionScreenPrefab", BuildBookSelection(prefabs, intro.gameObject, Menu.Instance).gameObject);
            // Building the shelf's prefab pointed the menu's continue button at it: back at the shelf in the scene.
            Menu.Instance.continueButton.GetComponent<Button>().Target = books.gameObject;

            BuildNguiPopups();
        }

        // The options: switches for sound effects, music and auto-buy, the language (its flag), the credits, the game services and
        // Facebook; in play (pause) also retry and leave the level.
        static GameObject OptionsGo(string name, GameObject screens, CreditsScreen credits, bool pause)
        {
            GameObject go = Go(name, screens, false);
            Add<Fade>(go);
            OptionsPopUp options = Add<OptionsPopUp>(go);
            Set(options, "title", Text("Title", go));
            Set(options, "sfxButton", SwitcherGo("SfxSwitch", go, options, Switcher.SoundType.SFX));
            Set(options, "bgmButton", SwitcherGo("MusicSwitch", go, options, Switcher.SoundType.BGM));
            GameObject language = Go("LanguageSwitch", go);
            Add<BoxCollider>(language);
            SwitcherLanguage languageSwitch = Add<SwitcherLanguage>(language);
            Set(languageSwitch, "optionsPopUp", options);
            Set(languageSwitch, "m_pFlag", Add<SpriteRenderer>(Go("Flag", language)));
            Set(options, "langButton", language);
            Set(options, "m_pAutoBuyButton", SwitcherGo("AutoBuySwitch", go, options, Switcher.SoundType.AUTO_BUY));
            ButtonGo("AutoBuyInfoButton", go, go, "OnClickAutoBuyInfo");
            ButtonGo("CloseButton", go, go, "ButtonClosePressed");
            ButtonGo("CreditsButton", go, go, "OpenCredits");
            GameObject gameCenter = ButtonGo("GameCenterButton", go, go, "OnClickGameCenter");
            GameObject googlePlay = ButtonGo("GooglePlayButton", go, go, "OnClickGameCenter");
            Set(options, "m_goGameCenter", gameCenter);
            Set(options, "m_txtGameCenter", Text("Label", gameCenter));
            Set(options, "m_goGooglePlay", googlePlay);
            Set(options, "m_txtGooglePlay", Text("Label", googlePlay));
            // Facebook: shown while logged in; a touch logs out.
            Set(options, "connectButton", Add<UnityEngine.UI.Button>(ButtonGo("FacebookButton", go, go, "Logout")));
            Set(options, "creditsScreen", credits);
            if (pause)
            {
                ButtonGo("LeaveButton", go, go, "BackToChapterSelection");
                GameObject retry = Go("RetryButton", go);
                Add<BoxCollider>(retry);
                Set(Add<QuitButton>(retry), "pausePopUp", options);
            }
            List<Collider> colliders = new List<Collider>(go.GetComponentsInChildren<Collider>(true));
            Set(options, "popupColliders", colliders);
            Set(options, "popupColliders2D", new List<Collider2D>());
            return go;
        }

        // A switch: its on and off faces (one shown, as the options set it); a touch flips it and tells the options.
        static GameObject SwitcherGo(string name, GameObject parent, OptionsPopUp options, Switcher.SoundType type)
        {
            GameObject go = Go(name, parent);
            Add<BoxCollider>(go);
            Switcher switcher = Add<Switcher>(go);
            Set(switcher, "myType", type);
            Set(switcher, "optionsPopUp", options);
            tk2dTextMesh on = Text("On", go);
            on.text = "on";
            tk2dTextMesh off = Text("Off", go);
            off.text = "off";
            Set(switcher, "turnedOn", on.gameObject);
            Set(switcher, "turnedOff", off.gameObject);
            Set(switcher, "label", Text("Label", go));
            return go;
        }

        // The credits: groups of a title and names, laid out one under the other in a scrolled area.
        static CreditsScreen CreditsGo(GameObject screens)
        {
            GameObject go = Go("CreditsScreen", screens);
            Add<Fade>(go);
            CreditsScreen credits = Add<CreditsScreen>(go);
            ButtonGo("CloseButton", go, go, "ButtonClosePressed");
            GameObject area = Go("ScrollArea", go);
            tk2dUIScrollableArea scroll = Add<tk2dUIScrollableArea>(area);
            GameObject content = Go("Content", area);
            scroll.contentContainer = content;
            string[,] texts = { { "Game design", "The Pooks team" }, { "Programming", "The Pooks team" }, { "Art and sound", "The Pooks team" } };
            for (int i = 0; i < texts.GetLength(0); i++)
            {
                GameObject element = Go((i + 1).ToString("00") + "_Element", content);
                Text("title", element).text = texts[i, 0];
                Text("name", element).text = texts[i, 1];
                Add<CreditsElement>(element);
            }
            Set(Add<CreditsGroup>(content), "scrollArea", scroll);
            return credits;
        }

        // ---- the framework's NGUI popups: the prefabs at Resources/Popups/<class> (and Frames/<class>) ----
        static void BuildNguiPopups()
        {
            GameObject uiRoot = GameObject.Find("UICamera");
            Add<UIPopupManager>(Go("UIPopupManager", uiRoot));
            TutorialPopupPrefab();
            NguiPopupPrefab<UIFindMatch>(UIPopupManager.POPUP_PATH);
            SummaryPopupParts(NguiPopupPrefab<UISummaryPopup>(UIPopupManager.POPUP_PATH));
            GiftsPopupPrefab();
            NguiPopupPrefab<UILoadingFrame>(UIFrameManager.FRAME_PATH);
            // The battle's results ask for these two without loading them: the scene holds them.
            UIPopupManager.GetPopup<UISummaryPopup>(true);
            UIPopupManager.GetPopup<GiftsReceivedPopup>(true);
        }

        // A popup's prefab: its panel and, for the game's popups, the container and the close button.
        static GameObject NguiPopupPrefab<T>(string folder) where T : UIRenrenorPanel
        {
            GameObject prefab = EngineHost.CreatePrefab(typeof(T).Name);
            Add<UIPanel>(prefab);
            T panel = Add<T>(prefab);
            if (panel is GameBasePopup)
            {
                Set(panel, "m_tContainer", Add<UIWidget>(Go("Container", prefab)));
                Set(panel, "m_buttonClose", NguiButton("CloseButton", prefab));
            }
            EngineHost.RegisterResource(folder + typeof(T).Name, prefab);
            return prefab;
        }

        // The data-driven tutorial: a touch on its background steps on; a message (the mascot speaking), a shadow
        // and a mask over the focused part.
        static void TutorialPopupPrefab()
        {
            GameObject prefab = NguiPopupPrefab<TutorialPopup>(UIPopupManager.POPUP_PATH);
            TutorialPopup popup = prefab.GetComponent<TutorialPopup>();
            GameObject content = Go("Content", prefab);
            Set(popup, "m_tContent", Add<UIWidget>(content));
            UIButton background = NguiButton("Background", content);
            background.onClick.Add(new EventDelegate(popup, "OnClickBackground"));
            Set(popup, "m_pBackground", background.GetComponent<UIWidget>());
            Set(popup, "m_spriteBackground", Add<UISprite>(Go("Shadow", content)));
            GameObject message = Go("Message", content);
            Set(popup, "m_tMessage", Add<UIWidget>(message));
            Set(popup, "m_labelDescription", Add<UIRenrenorLabel>(Go("Description", message)));
            GameObject mask = Go("Mask", content);
            Set(popup, "m_pMaskContent", Add<UIWidget>(mask));
            Set(popup, "m_pMaskFocus", Add<UIWidget>(Go("Focus", mask)));
        }

        // The gifts received (or bought, or won): a gift at a time, with its name and picture; next, or close.
        static void GiftsPopupPrefab()
        {
            GameObject prefab = NguiPopupPrefab<GiftsReceivedPopup>(UIPopupManager.POPUP_PATH);
            GiftsReceivedPopup popup = prefab.GetComponent<GiftsReceivedPopup>();
            GameObject container = prefab.transform.Find("Container").gameObject;
            Set(popup, "m_pWindowTitleLabel", Label("WindowTitle", container));
            Set(popup, "m_pTitleLabel", Label("Title", container));
            Set(popup, "m_pDescriptionLabel", Label("Description", container));
            Set(popup, "m_pItemSprite", Add<UI2DSprite>(Go("Item", container)));
            Set(popup, "m_particleFX", Add<ParticleSystem>(Go("ParticleFX", container)));
            UIButton next = NguiButton("NextButton", container);
            next.onClick.Add(new EventDelegate(popup, "NextGift"));
            Set(popup, "m_pButtonNextLabel", Label("Label", next.gameObject));
            UIButton skip = NguiButton("SkipButton", container);
            skip.onClick.Add(new EventDelegate(popup, "ClosePopup"));
            Set(popup, "m_pButtonSkipLabel", Label("Label", skip.gameObject));
        }

        // ---- the gameplay scene ----
        // The pause button; the pause popup's retry restarts this board.
        static void BuildPause(GameObject screen, GameBoard board)
        {
            ButtonGo("PauseButton", screen, Screens.Instance.gameObject, "OpenPause");
            Transform pause = Screens.Instance.transform.Find("PopUpPause");
            Set(pause.GetComponentInChildren<QuitButton>(true), "gameBoard", board.gameObject);
        }
    }
}
