// Stand-in for SimpleJSON's JSONNode (outside JSON library, not available here): a node of a parsed JSON tree; a missing key or index, or a JSON null, reads as a node equal to null with an empty Value.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public class JSONNode
    {
        internal static readonly JSONNode Null = new JSONNode();

        public virtual JSONNode this[int index]
        {
            get { return Null; }
            set { }
        }

        /// <summary>
        /// A missing key gives the shared Null node here, and a value set through it is dropped;
        /// SimpleJSON hands out a placeholder that adds itself to its parent when set.
        /// </summary>
        public virtual JSONNode this[string key]
        {
            get { return Null; }
            set { }
        }

        /// <summary>
        /// The text of a string, number or boolean; empty for the other nodes.
        /// </summary>
        public virtual string Value
        {
            get { return string.Empty; }
            set { }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual IEnumerable<JSONNode> Children
        {
            get { yield break; }
        }

        public int AsInt
        {
            // A fraction is truncated here, so "1.5" gives 1; SimpleJSON parses an int and gives 0
            // for it.
            get { return (int)AsDouble; }
        }

        public double AsDouble
        {
            get
            {
                double value;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0.0;
            }
        }

        public bool AsBool
        {
            get
            {
                bool value;
                // Text that is not a boolean counts as true here only if it is a nonzero number,
                // so "0" is false; SimpleJSON counts any nonempty text as true.
                return bool.TryParse(Value, out value) ? value : AsDouble != 0.0;
            }
        }

        public JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        public JSONClass AsObject
        {
            get { return this as JSONClass; }
        }

        /// <summary>
        /// The node written as JSON text.
        /// </summary>
        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            Write(text);
            return text.ToString();
        }

        internal virtual void Write(StringBuilder text)
        {
            text.Append("null");
        }

        public static implicit operator JSONNode(string value)
        {
            return value == null ? Null : new JSONData(value, true);
        }

        public static implicit operator string(JSONNode node)
        {
            return node == null ? null : node.Value;
        }

        // Nodes are equal only to themselves, except that every null node equals null.
        public static bool operator ==(JSONNode node, object other)
        {
            if (ReferenceEquals(node, other))
            {
                return true;
            }
            bool nodeIsNull = ReferenceEquals(node, null) || ReferenceEquals(node, Null);
            bool otherIsNull = ReferenceEquals(other, null) || ReferenceEquals(other, Null);
            return nodeIsNull && otherIsNull;
        }

        public static bool operator !=(JSONNode node, object other)
        {
            return !(node == other);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal static void WriteString(StringBuilder text, string value)
        {
            text.Append('"');
            foreach (char c in value)
            {
                switch (c)
                {
                    case '"':  text.Append("\\\""); break;
                    case '\\': text.Append("\\\\"); break;
                    case '\n': text.Append("\\n"); break;
                    case '\r': text.Append("\\r"); break;
                    case '\t': text.Append("\\t"); break;
                    case '\b': text.Append("\\b"); break;
                    case '\f': text.Append("\\f"); break;
                    default:
                        if (c < ' ')
                        {
                            text.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            text.Append(c);
                        }
                        break;
                }
            }
            text.Append('"');
        }
    }
}
