// The scenes' service part: the Android build's first scene, whose only object checks the expansion file (OBB) with
// Google Play's downloader and opens the menu scene once the game's data is there. The push registration, the web
// checkout and the ads need no object of their own here: SessionManager, the store chooser with the checkout (Shop.cs)
// and the ad system with its networks are in the menu scene.
using UnityEngine;

namespace PooksHost
{
    public static partial class Scenes
    {
        // The first scene of the Android build (its name is not in the code, which only loads the menu scene from it).
        public const string Bootstrap = "00_Bootstrap";

        static void BuildBootstrap()
        {
            Add<AndroidObbDownloader>(Go("AndroidObbDownloader"));
        }
    }
}
