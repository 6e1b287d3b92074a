// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredLong (outside library, not available here): a long kept in memory masked with a per-value key, used as a plain long.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredLong : IEquatable<ObscuredLong>
    {
        private long m_key;
        private long m_hidden;

        private ObscuredLong(long value)
        {
            m_key = ((long)ObscuredKey.Next() << 32) ^ (uint)ObscuredKey.Next();
            m_hidden = value ^ m_key;
        }

        public static implicit operator ObscuredLong(long value) { return new ObscuredLong(value); }
        public static implicit operator long(ObscuredLong value) { return value.m_hidden ^ value.m_key; }

        public static ObscuredLong operator ++(ObscuredLong value) { return (long)value + 1; }
        public static ObscuredLong operator --(ObscuredLong value) { return (long)value - 1; }

        public bool Equals(ObscuredLong other) { return (long)this == (long)other; }
        public override bool Equals(object obj) { return obj is ObscuredLong && Equals((ObscuredLong)obj); }
        public override int GetHashCode() { return ((long)this).GetHashCode(); }
        public override string ToString() { return ((long)this).ToString(); }
    }
}
