/*
 * Native wrapper constants; being const, their values are copied into each compiled caller, so
 * changing one means rebuilding the callers.
 */
namespace Solmevio.Wrappers
{
    public static class RenrenorWrapperDefs
    {
        public const string ANDROID_CLASS_PATH = "com.solmeviogames.Solmevio";

        public const string CONNECTOR_OBJ_NAME = "Connector";

        public const string RENRENOR_DEBUG_TAG = "UniDroidActivity";

        public const string RENRENOR_DEBUG_MESSAGE_TAG = "Message";

        public const bool DEBUG_ENABLED = false;

        public const int RENRENOR_GAMECENTER_TIMEOUT_TIME = 300;
    }
}
