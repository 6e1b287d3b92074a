using System.Collections.Generic;

namespace Solmevio.Utils
{
    /// <summary>
    /// Array helpers: joining, and random picks by weight.
    /// </summary>
    public static class RenrenorArrayUtility
    {
        /// <summary>
        /// A new array with the items of vFirst followed by those of vSecond; a null array counts as
        /// empty.
        /// </summary>
        public static T[] Merge<T>(T[] vFirst, T[] vSecond)
        {
            int iFirst = vFirst != null ? vFirst.Length : 0;
            int iSecond = vSecond != null ? vSecond.Length : 0;
            T[] vResult = new T[iFirst + iSecond];
            if (iFirst > 0)
            {
                System.Array.Copy(vFirst, vResult, iFirst);
            }
            if (iSecond > 0)
            {
                System.Array.Copy(vSecond, 0, vResult, iFirst, iSecond);
            }
            return vResult;
        }

        /// <summary>
        /// Scales the weights in place so they add up to 1. All-zero weights are left as they are.
        /// </summary>
        public static void NormalizeProbabilityArray(float[] vProbabilities)
        {
            float fTotal = 0f;
            for (int i = 0; i < vProbabilities.Length; i++)
            {
                fTotal += vProbabilities[i];
            }
            if (fTotal <= 0f)
            {
                return;
            }
            for (int i = 0; i < vProbabilities.Length; i++)
            {
                vProbabilities[i] /= fTotal;
            }
        }

        /// <summary>
        /// Picks one value, each with the probability at its index (normalized weights). Falls back
        /// to the last value when the weights add up to less than the draw.
        /// </summary>
        public static T GetRandomValue<T>(T[] vValues, float[] vProbabilities)
        {
            if (vValues == null || vValues.Length == 0)
            {
                return default(T);
            }

            float fDraw = UnityEngine.Random.value;
            float fAccumulated = 0f;
            for (int i = 0; i < vValues.Length && i < vProbabilities.Length; i++)
            {
                fAccumulated += vProbabilities[i];
                if (fDraw < fAccumulated)
                {
                    return vValues[i];
                }
            }
            return vValues[vValues.Length - 1];
        }

        /// <summary>
        /// One element of the list, picked at random; default(T) for an empty list.
        /// </summary>
        public static T GetRandomValue<T>(this List<T> lValues)
        {
            if (lValues == null || lValues.Count == 0)
            {
                return default(T);
            }
            return lValues[UnityEngine.Random.Range(0, lValues.Count)];
        }
    }
}
