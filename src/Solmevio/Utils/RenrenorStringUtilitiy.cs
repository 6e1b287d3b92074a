namespace Solmevio.Utils
{
    /// <summary>
    /// String building helpers.
    /// </summary>
    public static class RenrenorStringUtilitiy
    {
        /// <summary>
        /// The items as text joined by sDelimiter: {1,2,3} with "," gives "1,2,3".
        /// </summary>
        public static string ArrayToStringDelimited<T>(T[] vItems, string sDelimiter)
        {
            string[] vTexts = new string[vItems.Length];
            for (int i = 0; i < vItems.Length; i++)
            {
                vTexts[i] = vItems[i] != null ? vItems[i].ToString() : string.Empty;
            }
            return string.Join(sDelimiter, vTexts);
        }
    }
}
