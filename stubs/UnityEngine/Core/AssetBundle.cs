// Stand-in for the engine's AssetBundle (engine not available here): a loaded bundle and the names of the assets it holds.
namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly string[] m_AssetNames;

        internal AssetBundle(string[] assetNames) { m_AssetNames = assetNames ?? new string[0]; }

        public string[] GetAllAssetNames() { return (string[])m_AssetNames.Clone(); }
    }
}
