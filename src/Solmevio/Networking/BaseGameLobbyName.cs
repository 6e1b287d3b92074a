namespace Solmevio.Networking
{
    /// <summary>
    /// Describes the lobby to look for; its match name is what matches are listed and created by.
    /// </summary>
    public abstract class BaseGameLobbyName
    {
        public const string PARAM_SEPARATOR = "_";

        public abstract string ToMatchName();

        /// <summary>
        /// Joins the parts of a match name, e.g. "Free" and "12" give "Free_12".
        /// </summary>
        protected string FormatParams(params string[] vParams)
        {
            return string.Join(PARAM_SEPARATOR, vParams);
        }
    }
}
