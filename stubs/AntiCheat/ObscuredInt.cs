// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredInt (outside library, not available here): an int kept in memory masked with a per-value key, used as a plain int.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        private int m_key;
        private int m_hidden;

        private ObscuredInt(int value)
        {
            m_key = ObscuredKey.Next();
            m_hidden = value ^ m_key;
        }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.m_hidden ^ value.m_key; }

        public static ObscuredInt operator ++(ObscuredInt value) { return (int)value + 1; }
        public static ObscuredInt operator --(ObscuredInt value) { return (int)value - 1; }

        public bool Equals(ObscuredInt other) { return (int)this == (int)other; }
        public override bool Equals(object obj) { return obj is ObscuredInt && Equals((ObscuredInt)obj); }
        public override int GetHashCode() { return ((int)this).GetHashCode(); }
        public override string ToString() { return ((int)this).ToString(); }
    }

    // Keys for masking obscured values in memory.
    internal static class ObscuredKey
    {
        private static readonly Random s_random = new Random();

        internal static int Next()
        {
            lock (s_random)
            {
                return s_random.Next(int.MinValue, int.MaxValue);
            }
        }
    }
}
