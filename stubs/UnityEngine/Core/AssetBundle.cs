// Stand-in for the engine's AssetBundle (engine not available here): a loaded bundle and the names of the assets it holds.
// A bundle's bytes are text: its name on the first line, then the name of each asset it holds, one a line. Its assets are
// the objects the host packed under that bundle's name (EngineHost.PackAsset), as an engine build packs prefabs.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        // Bundle name -> asset name -> the object packed in it.
        private static readonly Dictionary<string, Dictionary<string, Object>> s_Packed = new Dictionary<string, Dictionary<string, Object>>(StringComparer.OrdinalIgnoreCase);

        private readonly string[] m_AssetNames;

        private AssetBundle(string[] assetNames) { m_AssetNames = assetNames ?? new string[0]; }

        internal static void Pack(string bundleName, Object asset)
        {
            Dictionary<string, Object> assets;
            if (!s_Packed.TryGetValue(bundleName, out assets))
            {
                assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
                s_Packed[bundleName] = assets;
            }
            assets[asset.name] = asset;
        }

        internal static void Forget() { s_Packed.Clear(); }

        // Null when the bytes name no bundle.
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            List<string> lines = new List<string>();
            foreach (string line in Encoding.UTF8.GetString(binary ?? new byte[0]).Split('\n'))
                if (line.Trim().Length > 0) lines.Add(line.Trim());
            if (lines.Count == 0) return null;
            AssetBundle bundle = new AssetBundle(lines.GetRange(1, lines.Count - 1).ToArray());
            bundle.name = lines[0];
            return bundle;
        }

        public string[] GetAllAssetNames() { return (string[])m_AssetNames.Clone(); }

        // The asset of that name that the bundle holds (a component of it for a component type); null if it holds none.
        public Object LoadAsset(string name, Type type)
        {
            Dictionary<string, Object> assets;
            Object asset;
            if (Array.FindIndex(m_AssetNames, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase)) < 0
                || !s_Packed.TryGetValue(this.name, out assets) || !assets.TryGetValue(name, out asset) || !asset) return null;
            GameObject go = asset as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return type.IsInstanceOfType(asset) ? asset : null;
        }
    }
}
