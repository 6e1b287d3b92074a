// Stand-in only (no such class in the engine): the host's and tests' handle on the engine stand-in: folders, scenes, frames, input, reset.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        private static string s_DataFolder = Path.Combine(Path.GetTempPath(), "engine-data");

        // The folder that Resources.Load reads (Application.dataPath).
        public static string ResourcesFolder { get; set; }

        // The folder of Application.persistentDataPath and of the PlayerPrefs file.
        public static string DataFolder
        {
            get { return s_DataFolder; }
            set { s_DataFolder = value; PlayerPrefs.Forget(); }
        }

        // The folder where the UNET matchmaker stand-in keeps the matches of every game on this machine.
        public static string MatchmakerFolder { get; set; } = Path.Combine(Path.GetTempPath(), "unet-matches");

        public static RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;
        public static bool LogToConsole = true;

        // Every exception logged (thrown by a script message or coroutine, or passed to Debug.LogException).
        public static readonly List<Exception> Exceptions = new List<Exception>();
        // Addresses passed to Application.OpenURL.
        public static readonly List<string> OpenedUrls = new List<string>();
        public static bool QuitRequested { get; internal set; }

        // The code that builds a scene's objects when SceneManager loads it by name (its build index is the order of registration).
        public static void RegisterScene(string name, Action builder)
        {
            if (!Engine.SceneBuilders.ContainsKey(name)) Engine.SceneOrder.Add(name);
            Engine.SceneBuilders[name] = builder;
        }

        // A prefab: an object outside every scene (never found, woken or updated) that Instantiate copies into the scene.
        // Objects parented under it become part of it; parent them before adding components.
        public static GameObject CreatePrefab(string name) { return new GameObject(name, true); }

        // Makes Resources.Load(path) return this asset (a prefab built by the host), until the next Reset.
        public static void RegisterResource(string path, Object asset) { Resources.Register(path, asset); }

        // Packs this asset (a prefab built by the host) in the asset bundle of that name, as an engine build does: a bundle
        // of that name, once loaded, holds it if its bytes name it; until the next Reset.
        public static void PackAsset(string bundleName, Object asset) { AssetBundle.Pack(bundleName, asset); }

        // Loads a scene now (not at the next frame), as the player does with the first scene.
        public static void LoadScene(string name)
        {
            if (!Engine.SceneBuilders.ContainsKey(name)) throw new ArgumentException("No scene registered as " + name);
            Engine.LoadNow(name, LoadSceneMode.Single);
        }

        // One frame: scene loads, Start, FixedUpdate, mouse messages, Update, Invoke, coroutines, LateUpdate, end of frame, Destroy.
        public static void Step(float deltaTime) { Engine.Step(deltaTime); }

        // The helpers below run frames as fast as they can, except while a WWW request is in flight or the game is on
        // the network: then each frame also takes its time in real time, so that the game's timeouts mean what they say.
        private static void PacedStep(float deltaTime)
        {
            if (WWW.InFlight > 0 || Networking.Link.Open > 0 || Networking.NetworkServer.active)
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(deltaTime));
            Engine.Step(deltaTime);
        }

        public static void RunFrames(int frames, float deltaTime)
        {
            for (int i = 0; i < frames; i++) PacedStep(deltaTime);
        }

        public static void RunSeconds(float seconds, float deltaTime)
        {
            double end = Time.s_UnscaledTime + seconds - deltaTime * 0.5;
            while (Time.s_UnscaledTime < end) PacedStep(deltaTime);
        }

        // Steps frames until the condition holds; false if it still does not after maxFrames.
        public static bool RunUntil(Func<bool> condition, int maxFrames, float deltaTime)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                PacedStep(deltaTime);
            }
            return condition();
        }

        // The app going to the background (true) or coming back (false).
        public static void SetPaused(bool paused)
        {
            Engine.SendToAll("OnApplicationPause", paused);
            Engine.SendToAll("OnApplicationFocus", !paused);
        }

        // ---- input (presses and releases are seen during the next frame) ----
        public static void KeyDown(KeyCode key) { Input.Press(key); }
        public static void KeyUp(KeyCode key) { Input.Release(key); }

        public static void MouseDown(int button, Vector2 position)
        {
            Input.s_MousePosition = position;
            Input.Press(KeyCode.Mouse0 + button);
        }

        public static void MouseUp(int button, Vector2 position)
        {
            Input.s_MousePosition = position;
            Input.Release(KeyCode.Mouse0 + button);
        }

        public static void MoveMouse(Vector2 position) { Input.s_MousePosition = position; }

        // The immediate-mode GUI's buttons and labels drawn in the last frame (a line break shown as " / ").
        public static IList<string> GuiButtons { get { return GUI.s_Buttons.AsReadOnly(); } }
        public static IList<string> GuiLabels { get { return GUI.s_Labels.AsReadOnly(); } }

        // A click on the immediate-mode button drawn last frame with this label: it answers true in the next frame's pass.
        // False if no such button was drawn.
        public static bool PressGuiButton(string label)
        {
            if (!GUI.s_Buttons.Contains(label)) return false;
            GUI.s_Pressed = label;
            return true;
        }

        // Text typed on the keyboard: the first text area of the next frame's pass takes it. False if none was drawn last frame.
        public static bool TypeGuiText(string text)
        {
            if (GUI.s_TextAreas == 0) return false;
            GUI.s_Typed = text;
            return true;
        }

        // Forgets every object, scene, clock, input and cached asset, and the Social sign-in (scene builders and folders stay).
        public static void Reset()
        {
            Engine.Reset();
            Resources.Forget();
            AssetBundle.Forget();
            PlayerPrefs.Forget();
            Application.ResetCallbacks();
            Exceptions.Clear();
            OpenedUrls.Clear();
            Social.Forget();
            QuitRequested = false;
        }
    }
}
