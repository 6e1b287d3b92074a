// Stand-in for SimpleJSON's JSONData (outside JSON library, not available here): a string, number or boolean value.
using System.Text;

namespace SimpleJSON
{
    public class JSONData : JSONNode
    {
        private string m_value;
        // Strings are written quoted; numbers and booleans as their text.
        private bool m_quoted;

        internal JSONData(string value, bool quoted)
        {
            m_value = value;
            m_quoted = quoted;
        }

        public override string Value
        {
            get { return m_value; }
            set
            {
                m_value = value;
                m_quoted = true;
            }
        }

        internal override void Write(StringBuilder text)
        {
            if (m_quoted)
            {
                WriteString(text, m_value);
            }
            else
            {
                text.Append(m_value);
            }
        }
    }
}
