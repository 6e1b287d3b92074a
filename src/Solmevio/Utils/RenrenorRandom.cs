using System.Collections.Generic;

namespace Solmevio.Utils
{
    /// <summary>
    /// Random picks from a fixed set of values, either freely or without repeats (every value once
    /// before any comes again).
    /// </summary>
    public class RenrenorRandom<T>
    {
        protected T[] m_vValues;
        protected List<int> m_lRemaining = new List<int>();

        public RenrenorRandom(IEnumerable<T> vValues)
        {
            m_vValues = new List<T>(vValues).ToArray();
        }

        public int Length
        {
            get { return m_vValues.Length; }
        }

        /// <summary>
        /// With bNoRepeat, picks among the values not drawn since the set was last used up; the set
        /// refills once every value was drawn. Gives default(T) for an empty set.
        /// </summary>
        public T Next(bool bNoRepeat = false)
        {
            if (m_vValues.Length == 0)
            {
                return default(T);
            }

            if (!bNoRepeat)
            {
                return m_vValues[UnityEngine.Random.Range(0, m_vValues.Length)];
            }

            if (m_lRemaining.Count == 0)
            {
                for (int i = 0; i < m_vValues.Length; i++)
                {
                    m_lRemaining.Add(i);
                }
            }
            int iPick = UnityEngine.Random.Range(0, m_lRemaining.Count);
            int iIndex = m_lRemaining[iPick];
            m_lRemaining.RemoveAt(iPick);
            return m_vValues[iIndex];
        }
    }
}
