// Stand-in for the engine's Caching (engine not available here): the downloaded asset bundle cache, kept in the data
// folder's UnityCache, a folder per version the game asked for (WWW.LoadFromCacheOrDownload), a file per bundle.
using System.IO;

namespace UnityEngine
{
    public static class Caching
    {
        static string Folder { get { return Path.Combine(EngineHost.DataFolder, "UnityCache"); } }

        // The file that keeps the bundle of this address (its last part) downloaded for that version.
        internal static string FileOf(string url, int version)
        {
            return Path.Combine(Folder, version.ToString(), Path.GetFileName(new System.Uri(url).AbsolutePath));
        }

        public static long spaceOccupied
        {
            get
            {
                long bytes = 0L;
                if (Directory.Exists(Folder))
                    foreach (string file in Directory.GetFiles(Folder, "*", SearchOption.AllDirectories)) bytes += new FileInfo(file).Length;
                return bytes;
            }
        }

        public static bool CleanCache()
        {
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
            return true;
        }
    }
}
