/*
 * Formats numbers and Unix times, trims text to its first word, swaps values, plays an object's
 * default Animation clip, and checks values against a small validation language. In that language,
 * IsValueInValidation splits the text into alternatives and handles negation, while MeetsCondition
 * goes into collections and picks an ordering operator, a range or plain equality. Both rely on
 * IsEqual, TryCompare and TryNumber. TryNumber turns strings (read in the invariant culture),
 * enums and numeric primitives into doubles, so ordering and ranges work across these kinds.
 */
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

namespace Solmevio.Utils
{
    /// <summary>
    /// Small general helpers: number and date formats, value validation, default animations.
    /// </summary>
    public static class RenrenorGeneralUtility
    {
        private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The number with thousands separators ("12,345"). With bShort, values from a thousand up
        /// are shortened to K, M or B with one decimal at most ("12.3K").
        /// </summary>
        public static string ThousandFormat(long lValue, bool bShort = true)
        {
            if (bShort)
            {
                // The scales run from largest to smallest, so the first one reached wins:
                // 12,345,678 is below 1e9 but at least 1e6, so it gets "M".
                string[] vSuffixes = { "B", "M", "K" };
                double[] vScales = { 1e9, 1e6, 1e3 };
                for (int i = 0; i < vScales.Length; i++)
                {
                    if (Math.Abs(lValue) >= vScales[i])
                    {
                        // Math.Floor truncates to one decimal: 12,345 gives 123.45, floored to
                        // 123, so 12.3. A negative value is floored away from zero, so -12,345
                        // gives -12.4.
                        double dShort = Math.Floor(lValue / vScales[i] * 10) / 10;
                        // The "0.#" format drops a zero decimal, so 2,000 gives "2K".
                        return dShort.ToString("0.#", CultureInfo.InvariantCulture) + vSuffixes[i];
                    }
                }
            }
            // This line handles values below a thousand in short mode and every value otherwise.
            // The invariant culture keeps the comma separator whatever the device locale.
            return lValue.ToString("#,0", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The UTC date of a Unix time in seconds.
        /// </summary>
        public static DateTime GetUnixDate(long lUnixSeconds)
        {
            // The epoch is UTC, so the result is UTC. Negative seconds give dates before 1970.
            return UNIX_EPOCH.AddSeconds(lUnixSeconds);
        }

        /// <summary>
        /// The text up to its first whitespace: "Intro Step1" gives "Intro".
        /// </summary>
        public static string GetFirstWord(string sText)
        {
            if (string.IsNullOrEmpty(sText))
            {
                // Null and empty text are returned unchanged.
                return sText;
            }
            // Trimming first keeps leading whitespace from producing an empty word.
            string sTrimmed = sText.Trim();
            for (int i = 0; i < sTrimmed.Length; i++)
            {
                if (char.IsWhiteSpace(sTrimmed[i]))
                {
                    return sTrimmed.Substring(0, i);
                }
            }
            return sTrimmed;
        }

        public static void Swap<T>(ref T pFirst, ref T pSecond)
        {
            T pTemp = pFirst;
            pFirst = pSecond;
            pSecond = pTemp;
        }

        /// <summary>
        /// Plays the default clip of the object's Animation, forwards after activating the object,
        /// or backwards (bReverse) and then deactivates it. Returns null, doing nothing, when the
        /// object has no default clip.
        /// </summary>
        public static Animation PlayDefaultAnimation(GameObject pObject, bool bReverse)
        {
            Animation pAnimation = pObject != null ? pObject.GetComponent<Animation>() : null;
            if (pAnimation == null || pAnimation.clip == null)
            {
                return null;
            }

            AnimationClip pClip = pAnimation.clip;
            pObject.SetActive(true);
            // Stopping first lets the state below restart the clip from the chosen time.
            pAnimation.Stop();
            AnimationState pState = pAnimation[pClip.name];
            if (pState != null)
            {
                pState.speed = bReverse ? -1f : 1f;
                // In reverse, the clip starts at its end with speed -1 and runs back toward 0.
                pState.time = bReverse ? pClip.length : 0f;
            }
            pAnimation.Play(pClip.name);

            if (bReverse)
            {
                // Only a reverse play passes the object to Scheduler.ActiveObject, with false and
                // the clip length; a forward play leaves the object active.
                Scheduler.ActiveObject(pObject, false, pClip.length);
            }
            return pAnimation;
        }

        #region Validation
        /// <summary>
        /// Whether the value meets the validation text. The text holds alternatives separated by
        /// '|' (any one may match), each optionally negated with a leading '!':
        ///   "5", "Undo", "true", "null"  equal to the value (enum members by name, any case);
        ///   "&gt;5", "&gt;=5", "&lt;5", "&lt;=5", "=5", "==5", "!=5"  compared with the value;
        ///   "2-10"  the value lies in the range, ends included.
        /// A collection meets the text when any of its items does.
        /// </summary>
        public static bool IsValueInValidation(object pValue, string sValidation)
        {
            if (sValidation == null)
            {
                return false;
            }

            string[] vAlternatives = sValidation.Split('|');
            for (int i = 0; i < vAlternatives.Length; i++)
            {
                string sCondition = vAlternatives[i].Trim();
                // "!=" is an operator, not a negation, so only a lone '!' negates: "!5" negates
                // "5".
                bool bNegate = sCondition.StartsWith("!") && !sCondition.StartsWith("!=");
                if (bNegate)
                {
                    sCondition = sCondition.Substring(1).Trim();
                }

                // Comparing with bNegate flips the result. For value 3 and "!5", MeetsCondition
                // gives false, which differs from true, so the alternative matches.
                if (MeetsCondition(pValue, sCondition) != bNegate)
                {
                    return true;
                }
            }
            return false;
        }

        private static bool MeetsCondition(object pValue, string sCondition)
        {
            // A string is IEnumerable of chars, so it is excluded and compared whole. An empty
            // collection meets nothing, so it does meet a negated condition.
            if (pValue is IEnumerable && !(pValue is string))
            {
                foreach (object pItem in (IEnumerable)pValue)
                {
                    if (MeetsCondition(pItem, sCondition))
                    {
                        return true;
                    }
                }
                return false;
            }

            // Two-character operators come first, so ">=5" is not read as ">" with the operand
            // "=5".
            string[] vOperators = { ">=", "<=", "!=", "==", ">", "<", "=" };
            for (int i = 0; i < vOperators.Length; i++)
            {
                if (sCondition.StartsWith(vOperators[i]))
                {
                    string sOperand = sCondition.Substring(vOperators[i].Length).Trim();
                    int iCompare;
                    switch (vOperators[i])
                    {
                        case "==":
                        case "=": return IsEqual(pValue, sOperand);
                        case "!=": return !IsEqual(pValue, sOperand);
                    }
                    // If the value or the operand is not a number, every ordering comparison is
                    // false.
                    if (!TryCompare(pValue, sOperand, out iCompare))
                    {
                        return false;
                    }
                    switch (vOperators[i])
                    {
                        case ">=": return iCompare >= 0;
                        case "<=": return iCompare <= 0;
                        case ">": return iCompare > 0;
                        // Only "<" can reach this default, because the equality operators returned
                        // above.
                        default: return iCompare < 0;
                    }
                }
            }

            double dMin, dMax, dValue;
            // Starting at index 1 lets a leading minus belong to the lower bound, so "-5-10" gives
            // the range -5 to 10. Stopping before the last character keeps the upper bound
            // non-empty.
            for (int i = 1; i < sCondition.Length - 1; i++)
            {
                if (sCondition[i] == '-' && TryNumber(sCondition.Substring(0, i), out dMin) && TryNumber(sCondition.Substring(i + 1), out dMax))
                {
                    return TryNumber(pValue, out dValue) && dValue >= dMin && dValue <= dMax;
                }
            }

            // Text with no operator and no range is compared for equality.
            return IsEqual(pValue, sCondition);
        }

        private static bool IsEqual(object pValue, string sOperand)
        {
            if (pValue == null)
            {
                return sOperand == "null";
            }
            // A numeric operand skips the name check and falls through to TryCompare, which
            // compares an enum by its underlying value.
            if (pValue is Enum && !IsNumberText(sOperand))
            {
                return string.Equals(pValue.ToString(), sOperand, StringComparison.OrdinalIgnoreCase);
            }
            if (pValue is bool)
            {
                bool bOperand;
                // An operand that is not "true" or "false" in any case never equals a bool.
                return bool.TryParse(sOperand, out bOperand) && bOperand == (bool)pValue;
            }
            int iCompare;
            // Strings are never compared numerically: the value "05" does not equal "5".
            if (!(pValue is string) && TryCompare(pValue, sOperand, out iCompare))
            {
                return iCompare == 0;
            }
            return pValue.ToString() == sOperand;
        }

        private static bool TryCompare(object pValue, string sOperand, out int iCompare)
        {
            double dValue, dOperand;
            iCompare = 0;
            if (!TryNumber(pValue, out dValue) || !TryNumber(sOperand, out dOperand))
            {
                return false;
            }
            iCompare = dValue.CompareTo(dOperand);
            return true;
        }

        private static bool IsNumberText(string sText)
        {
            double dNumber;
            return TryNumber(sText, out dNumber);
        }

        private static bool TryNumber(object pValue, out double dNumber)
        {
            dNumber = 0;
            if (pValue is string)
            {
                // The invariant culture accepts "1.5" but not "1,5".
                return double.TryParse((string)pValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dNumber);
            }
            if (pValue is Enum)
            {
                dNumber = Convert.ToInt64(pValue);
                return true;
            }
            // Bool and char are excluded so that true or 'A' never count as numbers. The TypeCode
            // range from SByte to Decimal covers the numeric primitives only.
            if (pValue is IConvertible && !(pValue is bool) && !(pValue is char))
            {
                TypeCode eCode = ((IConvertible)pValue).GetTypeCode();
                if (eCode >= TypeCode.SByte && eCode <= TypeCode.Decimal)
                {
                    dNumber = Convert.ToDouble(pValue, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
