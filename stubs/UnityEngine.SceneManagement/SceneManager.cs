// Stand-in for the engine's SceneManager, Scene and LoadSceneMode (engine not available here): a scene is built by the code the host registered for its name.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        private readonly int m_Handle;

        internal Scene(int handle) { m_Handle = handle; }

        private Engine.SceneData Data
        {
            get
            {
                Engine.SceneData d;
                return Engine.Scenes.TryGetValue(m_Handle, out d) ? d : null;
            }
        }

        public string name { get { return Data != null ? Data.Name : null; } }

        public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
        public override bool Equals(object other) { return other is Scene && ((Scene)other).m_Handle == m_Handle; }
        public override int GetHashCode() { return m_Handle; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene(Engine.ActiveScene); }

        // Like the engine, the load completes at the start of the next frame.
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.RequestLoad(sceneName, mode, false); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Engine.RequestLoad(sceneName, mode, true); }

        /// <summary>
        /// Unloads the first loaded scene of that name at once and skips the DontDestroyOnLoad
        /// scene, but does not check whether it is the last loaded scene, which Unity refuses to
        /// unload.
        /// </summary>
        public static bool UnloadScene(string sceneName)
        {
            foreach (KeyValuePair<int, Engine.SceneData> s in new List<KeyValuePair<int, Engine.SceneData>>(Engine.Scenes))
            {
                if (s.Key == Engine.DontDestroyOnLoadScene || s.Value.Name != sceneName) continue;
                Engine.UnloadNow(s.Key);
                return true;
            }
            return false;
        }
    }
}
