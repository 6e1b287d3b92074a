// The typed commands: a touch, a swipe or a key as the player's device would give them, a wait, and a look at what the
// screen shows (nothing renders: the state of the objects, and what the immediate-mode GUI drew last frame). Each command
// then runs a second of frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Pooks;
using UnityEngine;

namespace PooksHost
{
    public static class Commands
    {
        const float AfterCommand = 1f;
        const float SwipeLength = 300f;
        const int SwipeSteps = 6;

        public const string Help = "commands: tap <object path>, swipe left|right|up|down, key <KeyCode>, wait <seconds>, show, quit";

        // Runs one command line; the reply to print, or null on quit.
        public static string Run(string line)
        {
            string[] parts = (line ?? string.Empty).Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return string.Empty;
            string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            switch (parts[0].ToLowerInvariant())
            {
                case "quit":
                    // A phone's app is paused before it is closed, as the engine tells the game (which keeps its save then).
                    EngineHost.SetPaused(true);
                    Frames(AfterCommand);
                    return null;
                case "show":
                    return Show();
                case "wait":
                    float seconds;
                    if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0f) return "wait <seconds>";
                    Frames(seconds);
                    return string.Empty;
                case "tap":
                    return Tap(arg);
                case "swipe":
                    return Swipe(arg);
                case "key":
                    return Key(arg);
                case "type":
                    return Type(arg);
                default:
                    return "unknown command '" + parts[0] + "'; " + Help;
            }
        }

        static void Frames(float seconds)
        {
            EngineHost.RunSeconds(seconds, Program.FrameTime);
        }

        // A touch on the object: NGUI's camera hovers it and sends OnClick; other objects get what the engine sends to a
        // collider touched and released (OnMouseUpAsButton), which a collider switched off does not receive.
        static string Tap(string path)
        {
            GameObject go = FindActive(path);
            if (go == null)
            {
                // No object: a button of the immediate-mode GUI drawn with that label, if any.
                if (!EngineHost.PressGuiButton(path)) return "no active object '" + path + "'";
                Frames(AfterCommand);
                return string.Empty;
            }
            if (NGUITools.FindInParents<UIRect>(go) != null)
            {
                UICamera.hoveredObject = go;
                go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
                go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                UICamera.hoveredObject = null;
            }
            else
            {
                Collider collider = go.GetComponent<Collider>();
                Collider2D collider2D = go.GetComponent<Collider2D>();
                if ((collider != null && !collider.enabled) || (collider2D != null && !collider2D.enabled) || !Visible(go))
                {
                    Frames(AfterCommand);
                    return PathOf(go) + " takes no touch now (hidden, or its collider is off)";
                }
                UICamera.hoveredObject = null;
                go.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
            }
            Frames(AfterCommand);
            return string.Empty;
        }

        // A finger pressed in the middle of the screen, moved over a few frames and lifted.
        static string Swipe(string direction)
        {
            Vector2 step;
            switch (direction.ToLowerInvariant())
            {
                case "left": step = new Vector2(-1f, 0f); break;
                case "right": step = new Vector2(1f, 0f); break;
                case "up": step = new Vector2(0f, 1f); break;
                case "down": step = new Vector2(0f, -1f); break;
                default: return "swipe left|right|up|down";
            }
            UICamera.hoveredObject = null;
            Vector2 start = FreeSpot();
            Vector2 position = start;
            EngineHost.MouseDown(0, start);
            EngineHost.Step(Program.FrameTime);
            for (int i = 1; i <= SwipeSteps; i++)
            {
                position = start + step * (SwipeLength * i / SwipeSteps);
                EngineHost.MoveMouse(position);
                EngineHost.Step(Program.FrameTime);
            }
            EngineHost.MouseUp(0, position);
            Frames(AfterCommand);
            return string.Empty;
        }

        // A point of the screen with no collider under it (the board's area), or else one whose collider takes no touch (the
        // shelf's), so that the finger touches no button.
        static Vector2 FreeSpot()
        {
            Camera camera = Camera.main;
            RaycastHit hit;
            for (int i = 0; i < 32; i++)
            {
                Vector2 spot = new Vector2(Screen.width * (0.5f + 0.05f * (i % 4)), Screen.height * (0.5f - 0.05f * (i % 16 / 4)));
                if (camera == null || !Physics.Raycast(camera.ScreenPointToRay(spot), out hit)) return spot;
                if (i >= 16 && !Array.Exists(hit.collider.GetComponents<MonoBehaviour>(), Touchable)) return spot;
            }
            return new Vector2(Screen.width / 2f, Screen.height / 2f);
        }

        static string Key(string name)
        {
            KeyCode key;
            if (!Enum.TryParse(name, true, out key)) return "no key '" + name + "'";
            EngineHost.KeyDown(key);
            EngineHost.Step(Program.FrameTime);
            EngineHost.KeyUp(key);
            Frames(AfterCommand);
            return string.Empty;
        }

        // Text typed on the keyboard: the immediate-mode GUI's text box takes it.
        static string Type(string text)
        {
            if (!EngineHost.TypeGuiText(text)) return "no text box to type in";
            Frames(AfterCommand);
            return string.Empty;
        }

        // ---- show ----
        static string Show()
        {
            StringBuilder sb = new StringBuilder();
            List<string> screens = new List<string>();
            GameObject root = GameObject.Find("/Screens");
            if (root != null)
            {
                foreach (Transform child in root.transform)
                    if (child != null && child.gameObject.activeSelf) screens.Add(child.name);
            }
            foreach (PopUp popUp in UnityEngine.Object.FindObjectsOfType<PopUp>()) screens.Add("popup " + PathOf(popUp.gameObject));
            if (UnityEngine.SocialPlatforms.LocalPlatform.AchievementsShown > 0) screens.Add("the platform's achievements");
            sb.AppendLine("screens: " + (screens.Count > 0 ? string.Join(", ", screens) : "(none)"));

            List<string> buttons = new List<string>();
            foreach (MonoBehaviour b in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            {
                string path = PathOf(b.gameObject);
                if (b.isActiveAndEnabled && Touchable(b) && !buttons.Contains(path)) buttons.Add(path);
            }
            buttons.Sort(StringComparer.Ordinal);
            sb.AppendLine("buttons: " + (buttons.Count > 0 ? string.Join(", ", buttons) : "(none)"));
            if (EngineHost.GuiButtons.Count > 0) sb.AppendLine("gui buttons: " + string.Join(", ", EngineHost.GuiButtons));

            List<string> labels = new List<string>();
            foreach (tk2dTextMesh t in UnityEngine.Object.FindObjectsOfType<tk2dTextMesh>()) AddLabel(labels, t, t.text);
            foreach (UILabel t in UnityEngine.Object.FindObjectsOfType<UILabel>()) AddLabel(labels, t, t.text);
            foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType<TextMesh>()) AddLabel(labels, t, t.text);
            foreach (GUIText t in UnityEngine.Object.FindObjectsOfType<GUIText>()) AddLabel(labels, t, t.text);
            foreach (UnityEngine.UI.Text t in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>()) AddLabel(labels, t, t.text);
            labels.Sort(StringComparer.Ordinal);
            sb.AppendLine("labels:");
            foreach (string label in labels) sb.AppendLine("  " + label);
            foreach (string label in EngineHost.GuiLabels) sb.AppendLine("  gui: " + label);

            // The results' stars: those whose lit part shows.
            foreach (StarsManager stars in UnityEngine.Object.FindObjectsOfType<StarsManager>())
            {
                List<string> lit = new List<string>();
                foreach (Star star in stars.GetComponentsInChildren<Star>(true))
                {
                    foreach (Transform part in star.transform)
                        if (part.gameObject.activeInHierarchy) { lit.Add(star.name); break; }
                }
                sb.AppendLine("stars lit: " + (lit.Count > 0 ? string.Join(", ", lit) : "none") + " (" + PathOf(stars.gameObject) + ")");
            }

            // The board's background: the one of the game's backgrounds that shows.
            GameObject backgrounds = GameObject.Find("GameScreen/Backgrounds");
            if (backgrounds != null)
            {
                foreach (Transform background in backgrounds.transform)
                    if (background.gameObject.activeSelf) sb.AppendLine("background: " + background.name);
            }

            GameBoard board = GameBoard.Instance;
            if (board != null && board.isActiveAndEnabled && HasTiles(board.LogicalTilesPosition))
            {
                sb.AppendLine("board: score " + board.CurrentScore + ", moves " + board.CurrentMoves
                    + (board.MovesObject != null && board.MovesObject.MovesTarget > 0 ? " (" + board.MovesObject.Moves + " left)" : string.Empty)
                    + (board.GameIsAlreadyWon ? ", won" : string.Empty));
                PotionTile[,] tiles = board.LogicalTilesPosition;
                for (int line = 0; line < tiles.GetLength(0); line++)
                {
                    StringBuilder row = new StringBuilder("  ");
                    for (int col = 0; col < tiles.GetLength(1); col++)
                    {
                        PotionTile tile = tiles[line, col];
                        string cell = tile == null ? "." : tile.GetTileScore() < 0 ? "#" : tile.GetTileScore().ToString();
                        row.Append(cell.PadLeft(6));
                    }
                    sb.AppendLine(row.ToString());
                }
            }
            return sb.ToString().TrimEnd();
        }

        // What a touch reaches now: an NGUI widget that takes clicks, or a switched-on collider whose object takes
        // OnMouseUpAsButton.
        static bool Touchable(MonoBehaviour b)
        {
            bool ngui = NGUITools.FindInParents<UIRect>(b.gameObject) != null;
            if (!HasMethod(b.GetType(), ngui ? "OnClick" : "OnMouseUpAsButton")) return false;
            if (!Visible(b.gameObject)) return false;
            if (ngui) return true;
            Collider collider = b.GetComponent<Collider>();
            Collider2D collider2D = b.GetComponent<Collider2D>();
            return (collider != null && collider.enabled) || (collider2D != null && collider2D.enabled);
        }

        static readonly Dictionary<string, bool> s_Methods = new Dictionary<string, bool>();

        static bool HasMethod(Type type, string name)
        {
            string key = type.FullName + "." + name;
            bool found;
            if (s_Methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && !found; t = t.BaseType)
                found = t.GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                    | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly) != null;
            s_Methods[key] = found;
            return found;
        }

        static bool HasTiles(PotionTile[,] tiles)
        {
            if (tiles == null) return false;
            foreach (PotionTile tile in tiles)
                if (tile != null) return true;
            return false;
        }

        // Drawn: active, not scaled to nothing, and its renderer (if it has one) on.
        static bool Visible(GameObject go)
        {
            Vector3 scale = go.transform.lossyScale;
            Renderer renderer = go.GetComponent<Renderer>();
            return go.activeInHierarchy && scale.x != 0f && scale.y != 0f && (renderer == null || renderer.enabled);
        }

        static void AddLabel(List<string> labels, Component label, string text)
        {
            // The potions' own values are shown as the board.
            if (!string.IsNullOrEmpty(text) && Visible(label.gameObject) && label.GetComponentInParent<PotionTile>() == null)
                labels.Add(PathOf(label.gameObject) + ": " + text.Replace("\n", " / "));
        }

        static string PathOf(GameObject go)
        {
            string path = go.name;
            for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
            return path;
        }

        // The object at the path (as GameObject.Find takes it), or else the active object whose path ends so, with the
        // "(Clone)" that the engine adds to copies left out.
        static GameObject FindActive(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            GameObject go = GameObject.Find(path);
            if (go != null) return go;
            string wanted = "/" + path.Trim('/');
            foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
            {
                string full = "/" + PathOf(t.gameObject).Replace("(Clone)", string.Empty);
                if (full.EndsWith(wanted, StringComparison.Ordinal)) return t.gameObject;
            }
            return null;
        }
    }
}
