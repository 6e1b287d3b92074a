using System;

namespace Solmevio.Utils.Extensions
{
    /// <summary>
    /// Flag operations on enums whose members are bit values, and parsing of enum names.
    /// </summary>
    public static class EnumerationExtensions
    {
        /// <summary>
        /// Whether every bit of eFlag is set in eValue.
        /// </summary>
        public static bool Has<T>(this T eValue, T eFlag) where T : struct, Enum
        {
            long lFlag = Convert.ToInt64(eFlag);
            return (Convert.ToInt64(eValue) & lFlag) == lFlag;
        }

        /// <summary>
        /// The value with the bits of eFlag set.
        /// </summary>
        public static T Add<T>(this T eValue, T eFlag) where T : struct, Enum
        {
            return (T)Enum.ToObject(typeof(T), Convert.ToInt64(eValue) | Convert.ToInt64(eFlag));
        }

        /// <summary>
        /// The value with the bits of eFlag cleared.
        /// </summary>
        public static T Remove<T>(this T eValue, T eFlag) where T : struct, Enum
        {
            return (T)Enum.ToObject(typeof(T), Convert.ToInt64(eValue) & ~Convert.ToInt64(eFlag));
        }

        /// <summary>
        /// The member named by the text; throws when T has no such member.
        /// </summary>
        public static T ParseEnum<T>(this string sValue, bool bIgnoreCase = true) where T : struct
        {
            return (T)Enum.Parse(typeof(T), sValue.Trim(), bIgnoreCase);
        }

        public static bool TryParseEnum<T>(string sValue, out T eResult, bool bIgnoreCase) where T : struct
        {
            eResult = default(T);
            return sValue != null && Enum.TryParse(sValue.Trim(), bIgnoreCase, out eResult);
        }
    }
}
