// Stand-in for SimpleJSON's JSONArray (outside JSON library, not available here): a JSON array, indexed and enumerated in order.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        private readonly List<JSONNode> m_items = new List<JSONNode>();

        /// <summary>
        /// The item at index; past the end a null node, and setting there appends.
        /// </summary>
        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < m_items.Count ? m_items[index] : Null; }
            set
            {
                if (index >= 0 && index < m_items.Count)
                {
                    m_items[index] = value ?? Null;
                }
                else
                {
                    Add(value);
                }
            }
        }

        public override int Count
        {
            get { return m_items.Count; }
        }

        public override IEnumerable<JSONNode> Children
        {
            get { return m_items; }
        }

        public void Add(JSONNode item)
        {
            m_items.Add(ReferenceEquals(item, null) ? Null : item);
        }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            return m_items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal override void Write(StringBuilder text)
        {
            text.Append('[');
            for (int i = 0; i < m_items.Count; i++)
            {
                if (i > 0)
                {
                    text.Append(',');
                }
                m_items[i].Write(text);
            }
            text.Append(']');
        }
    }
}
