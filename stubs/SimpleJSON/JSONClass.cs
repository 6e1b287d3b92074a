// Stand-in for SimpleJSON's JSONClass (outside JSON library, not available here): a JSON object, its keys kept in order.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    public class JSONClass : JSONNode
    {
        private readonly List<string> m_keys = new List<string>();
        private readonly Dictionary<string, JSONNode> m_items = new Dictionary<string, JSONNode>();

        /// <summary>
        /// The value under key, a null node when there is none; setting adds or replaces it.
        /// </summary>
        public override JSONNode this[string key]
        {
            get
            {
                JSONNode item;
                return m_items.TryGetValue(key, out item) ? item : Null;
            }
            set { Add(key, value); }
        }

        /// <summary>
        /// The value at this position in key order.
        /// </summary>
        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < m_keys.Count ? m_items[m_keys[index]] : Null; }
            set
            {
                if (index >= 0 && index < m_keys.Count)
                {
                    m_items[m_keys[index]] = ReferenceEquals(value, null) ? Null : value;
                }
            }
        }

        public override int Count
        {
            get { return m_keys.Count; }
        }

        public override IEnumerable<JSONNode> Children
        {
            get
            {
                foreach (string key in m_keys)
                {
                    yield return m_items[key];
                }
            }
        }

        public void Add(string key, JSONNode item)
        {
            if (!m_items.ContainsKey(key))
            {
                m_keys.Add(key);
            }
            m_items[key] = ReferenceEquals(item, null) ? Null : item;
        }

        internal override void Write(StringBuilder text)
        {
            text.Append('{');
            for (int i = 0; i < m_keys.Count; i++)
            {
                if (i > 0)
                {
                    text.Append(',');
                }
                WriteString(text, m_keys[i]);
                text.Append(':');
                m_items[m_keys[i]].Write(text);
            }
            text.Append('}');
        }
    }
}
