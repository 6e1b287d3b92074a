// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredBool (outside library, not available here): a bool kept in memory masked with a per-value key, used as a plain bool.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        private int m_key;
        private int m_hidden;

        private ObscuredBool(bool value)
        {
            m_key = ObscuredKey.Next();
            m_hidden = (value ? 1 : 0) ^ m_key;
        }

        public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
        public static implicit operator bool(ObscuredBool value) { return (value.m_hidden ^ value.m_key) != 0; }

        public bool Equals(ObscuredBool other) { return (bool)this == (bool)other; }
        public override bool Equals(object obj) { return obj is ObscuredBool && Equals((ObscuredBool)obj); }
        public override int GetHashCode() { return ((bool)this).GetHashCode(); }
        public override string ToString() { return ((bool)this).ToString(); }
    }
}
