// Stand-in for the engine's Resources (engine not available here): loads from the Resources folder the host sets;
// text files become TextAssets, other files (art, prefabs, sound) blank placeholder objects of the asked type.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly HashSet<string> TextExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".txt", ".json", ".xml", ".bytes", ".csv", ".html", ".htm", ".yaml", ".fnt"
        };

        private static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
        // Assets the host made for a path (prefabs built in code: the project's own prefab files are not here).
        private static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        internal static void Forget() { s_Loaded.Clear(); s_Registered.Clear(); }

        internal static void Register(string path, Object asset) { s_Registered[path] = asset; }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            Object registered;
            if (s_Registered.TryGetValue(path, out registered) && registered)
            {
                GameObject go = registered as GameObject;
                if (go != null && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
                if (systemTypeInstance.IsInstanceOfType(registered)) return registered;
            }
            if (EngineHost.ResourcesFolder == null) return null;
            string key = path.ToLowerInvariant() + "|" + systemTypeInstance.FullName;
            Object asset;
            if (s_Loaded.TryGetValue(key, out asset) && asset) return asset;
            string file = FindFile(path, systemTypeInstance);
            if (file == null) return null;
            asset = MakeAsset(file, systemTypeInstance);
            if (asset != null) s_Loaded[key] = asset;
            return asset;
        }

        private static bool IsText(string file) { return TextExtensions.Contains(Path.GetExtension(file)); }

        private static string FindFile(string path, Type type)
        {
            string dir = Path.Combine(EngineHost.ResourcesFolder, Path.GetDirectoryName(path) ?? "");
            string name = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            bool wantText = type == typeof(TextAsset) || type == typeof(Object);
            string best = null;
            foreach (string f in Directory.GetFiles(dir))
            {
                if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                // A name given with its extension also matches here, whereas Unity needs the path
                // without the extension and finds nothing with one.
                if (!string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(Path.GetFileName(f), name, StringComparison.OrdinalIgnoreCase)) continue;
                if (best == null || (IsText(f) == wantText && IsText(best) != wantText)) best = f;
            }
            return best;
        }

        private static Object MakeAsset(string file, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            Object asset;
            if (type == typeof(TextAsset) || (type == typeof(Object) && IsText(file)))
                asset = new TextAsset(File.ReadAllBytes(file));
            else if (type == typeof(Object) || type == typeof(GameObject))
                asset = new GameObject(name, true);
            else if (typeof(Component).IsAssignableFrom(type))
                asset = new GameObject(name, true).AddComponent(type);
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
                asset = ScriptableObject.CreateInstance(type);
            else if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract)
                asset = (Object)Activator.CreateInstance(type, true);
            else
                return null;
            Texture2D texture = asset as Texture2D;
            if (texture != null) texture.LoadImage(File.ReadAllBytes(file));
            asset.name = name;
            return asset;
        }
    }
}
