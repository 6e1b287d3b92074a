// The online battle (PvP) as the menu scene holds it: the match's flow (UINetwork); under the root "Pooks" the network
// objects (UNET's manager with the player's prefab, the framework's lobby, the game's network controller)
// and the battle book's own chapter screen that the match plays through; the parts of the find-match popup (its prefab
// comes from Popups.cs): the equipped powerups and the list to choose them from, the loading part and the retry; and on
// the gameplay screen the countdown, the opponent's board in small, its next attack and the chat.
using Gartetec.Networking;
using Pooks;
using Pooks.Networking;
using Solmevio.NGUI;
using Solmevio.Networking;
using UnityEngine;
using UnityEngine.Networking;

namespace PooksHost
{
    public static partial class Scenes
    {
        // ---- the menu scene ----
        static void BuildBattle(GameObject books)
        {
            Add<UINetwork>(Go("UINetwork"));
            GameObject pvp = Go("Pooks");
            GameObject go = Go("Network", pvp);
            NetworkManager manager = Add<Solmevio.Networking.RenrenorNetworkManager>(go);
            GameObject player = EngineHost.CreatePrefab("GameNetworkPlayer");
            Add<NetworkIdentity>(player);
            Add<GameNetworkPlayer>(player);
            manager.playerPrefab = player;
            // Rooms are found through the matchmaker (the UNET stand-in, on this machine); the lobby's web-service rooms
            // and LAN search stay off; its web-service address (which tells the host its public address) is the setting's.
            RenrenorLobbyController lobby = Add<RenrenorLobbyController>(go);
            lobby.m_bMatchMaking = true;
            lobby.m_sWebService = LobbyUrl ?? string.Empty;
            Add<GameNetworkController>(go);

            // The battle book's chapter screen, found by the game (active) as "Pooks/ChapterSelectionScreen".
            ChapterSelectionScreen chapters = BuildChapterSelection(pvp, books);
            Set(chapters, "m_bNetwork", true);
            chapters.gameObject.SetActive(true);
            FindMatchParts();
        }

        // ---- the gameplay scene ----
        // What the battle adds to the gameplay screen: the countdown; the opponent's board in small, with its potions as
        // the other game sends them, its active powerup with the time left, and its losing states; and the opponent's
        // next attack, with the turns left before it lands; the chat.
        static void BuildBattleScreen(GameObject screen)
        {
            GameObject countdown = Go("Countdown", screen);
            Set(Add<UINetworkCountdown>(countdown), "m_labelText", Add<UIRenrenorLabel>(Go("Text", countdown)));

            GameObject go = Go("MiniBoard", screen);
            UIViewMiniBoard mini = Add<UIViewMiniBoard>(go);
            SpriteRenderer background = Add<SpriteRenderer>(Go("Background", go));
            background.sprite = BlankSprite("MiniBoardBackground");
            Set(mini, "m_spriteBackground", background);
            foreach (string state in new[] { "Dark", "Bomb" })
            {
                Set(mini, "m_toggle" + state, Toggled(Go(state, go), Go(state + "Lose", go, false)));
            }
            Set(mini, "m_activePowerupSprite", Add<SpriteRenderer>(Go("ActivePowerup", go)));
            Set(mini, "m_activePowerupTime", Text("ActivePowerupTime", go));
            foreach (string status in new[] { "Frozen", "Fixed", "Dark", "Bomb" })
            {
                Set(mini, "m_p" + status + "Status", Add<UIViewMiniPotionStatus>(EngineHost.CreatePrefab(status + "Status")));
            }

            GameObject upcomingGo = Go("UpcomingPowerup", screen);
            UIUpcomingPowerup upcoming = Add<UIUpcomingPowerup>(upcomingGo);
            GameObject next = Go("Next", upcomingGo, false);
            Add<Animation>(next).clip = new AnimationClip { name = "UsePowerup", length = 1f };   // the attack's landing
            Set(upcoming, "m_toggleNextPopwerup", Toggled(upcomingGo, next));
            Set(upcoming, "m_tPowerupParent", next.transform);
            Set(upcoming, "m_labelRemainingTurns", Text("Turns", next));
            GameObject icon = Go("Icon", next);
            PowerupSprite sprite = Add<PowerupSprite>(icon);
            Set(sprite, "m_pSprite", Add<SpriteRenderer>(icon));
            Set(upcoming, "m_pSpriteClone", sprite);
            BattleHud(screen);
        }

        // What the battle shows over the board: each player's name and chat bubble, and the chat bar with a button per
        // quick message (the game's settings list them).
        static void BattleHud(GameObject screen)
        {
            GameObject hud = Go("Hud", screen);
            UIChatPlayer player = ChatPlayer("PlayerChat", hud);
            Set(player, "m_bPlayer", true);
            Set(player, "m_bAutoLoadProfile", true);
            Set(ChatPlayer("EnemyChat", hud), "m_bAutoLoadProfile", true);
            GameObject barGo = Go("ChatBar", hud);
            UIChatBar bar = Add<UIChatBar>(barGo);
            NguiButton("ChatButton", barGo).onClick.Add(new EventDelegate(bar, "OnClickToggleChat"));
            GameObject options = Go("ChatOptions", barGo, false);
            Set(bar, "m_toggleChatOptions", Toggled(barGo, options));
            Set(bar, "m_gridOptions", Add<UIGrid>(options));
            UIButton sample = NguiButton("ChatOption", barGo);
            UIChatOption option = Add<UIChatOption>(sample.gameObject);
            Set(option, "m_labelText", Add<UIRenrenorLabel>(Go("Label", sample.gameObject)));
            EventDelegate send = new EventDelegate(bar, "OnClickChatOption");
            send.parameters = new[] { new EventDelegate.Parameter(option, "m_sTextId") };
            sample.onClick.Add(send);
            Set(bar, "m_pSampleChatOption", option);
        }

        // A player's name and chat bubble.
        static UIChatPlayer ChatPlayer(string name, GameObject parent)
        {
            GameObject side = Go(name, parent);
            UIChatPlayer chat = Add<UIChatPlayer>(side);
            UIViewPlayerData view = Add<UIViewPlayerData>(Go("Profile", side));
            Set(view, "m_labelName", Label("Name", view.gameObject));
            GameObject bubble = Go("Bubble", side);
            Add<Animation>(bubble).clip = new AnimationClip { name = "Bubble", length = 2f };
            Set(chat, "m_pPlayerView", view);
            Set(chat, "m_pChatItem", bubble);
            Set(chat, "m_labelText", Add<UIRenrenorLabel>(Go("Text", bubble)));
            return chat;
        }

        // The battle's summary: the winner and the loser, whether this player won, and the button that closes it.
        static void SummaryPopupParts(GameObject prefab)
        {
            UISummaryPopup popup = prefab.GetComponent<UISummaryPopup>();
            GameObject container = prefab.transform.Find("Container").gameObject;
            Set(popup, "m_pPlayerWinner", ChatPlayer("Winner", container));
            Set(popup, "m_pPlayerLoser", ChatPlayer("Loser", container));
            Set(popup, "m_togglePlayerIsWinner", Toggled(Go("Result", container), Go("YouWon", container, false)));
            NguiButton("ConfirmButton", container).onClick.Add(new EventDelegate(popup, "OnClickConfirm"));
        }

        // The find-match popup: a slot per equippable powerup and the list of every powerup, each a view that a touch
        // equips or takes off.
        static void FindMatchParts()
        {
            GameObject prefab = Resources.Load<UIFindMatch>(UIPopupManager.POPUP_PATH + typeof(UIFindMatch).Name).gameObject;
            GameObject container = prefab.transform.Find("Container").gameObject;
            UIFindMatch popup = prefab.GetComponent<UIFindMatch>();
            GameObject chosen = Go("Chosen", container);
            GameObject options = Go("Options", container);
            // The samples the grids are filled from sit beside them (a grid with children counts as filled).
            GameObject samples = Go("Samples", container, false);
            Set(popup, "m_gridChoosen", Add<UIRenrenorGrid>(chosen));
            Set(popup, "m_pSampleChoosen", PowerupView("ChosenSample", samples, true));
            Set(popup, "m_gridOptions", Add<UIRenrenorGrid>(options));
            Set(popup, "m_pSampleOptions", PowerupView("OptionSample", samples, false));
            UIButton battle = NguiButton("BattleButton", container);
            battle.onClick.Add(new EventDelegate(popup, "OnClickBattle"));
            // Beside the container (hidden until the popup has loaded): the loading part, and the retry after a failed
            // check of the settings or the server.
            Set(popup, "m_toggleLoading", Toggled(prefab, Go("Loading", prefab, false)));
            GameObject retry = Go("Retry", prefab, false);
            Set(popup, "m_toggleRetry", Toggled(prefab, retry));
            NguiButton("RetryButton", retry).onClick.Add(new EventDelegate(popup, "OnClickRetry"));
        }

        static UIViewPvpPowerup PowerupView(string name, GameObject parent, bool chosen)
        {
            GameObject go = Go(name, parent);
            Add<BoxCollider>(go);
            Add<UIWidget>(go);
            UIViewPvpPowerup view = Add<UIViewPvpPowerup>(go);
            Set(view, "m_bChoosen", chosen);
            GameObject icon = Go("Icon", go);
            Set(Add<PowerupSprite>(icon), "m_pSprite", Add<SpriteRenderer>(icon));
            Set(view, "m_pSprite", icon.GetComponent<PowerupSprite>());
            Set(view, "m_labelQuantity", Label("Quantity", go));
            Set(view, "m_labelPrice", Label("Price", go));
            Set(view, "m_goEquipped", Go("Equipped", go, false));
            Set(view, "m_goLocked", Go("Locked", go, false));
            return view;
        }
    }
}
