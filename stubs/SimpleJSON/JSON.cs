// Stand-in for SimpleJSON's JSON class (outside JSON library, not available here): parses JSON text into JSONNode trees.
using System;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>
        /// The tree of the JSON text; throws FormatException on text that is not JSON.
        /// </summary>
        public static JSONNode Parse(string text)
        {
            int index = 0;
            JSONNode node = ReadValue(text, ref index);
            SkipSpace(text, ref index);
            if (index < text.Length)
            {
                throw Error(text, index);
            }
            return node;
        }

        private static JSONNode ReadValue(string text, ref int index)
        {
            SkipSpace(text, ref index);
            if (index >= text.Length)
            {
                // Empty or all-blank text throws FormatException in this stub, while SimpleJSON's
                // parser returns null for it.
                throw Error(text, index);
            }
            switch (text[index])
            {
                case '{':
                    return ReadObject(text, ref index);
                case '[':
                    return ReadArray(text, ref index);
                case '"':
                    return new JSONData(ReadString(text, ref index), true);
                default:
                    return ReadLiteral(text, ref index);
            }
        }

        private static JSONClass ReadObject(string text, ref int index)
        {
            JSONClass node = new JSONClass();
            index++;
            SkipSpace(text, ref index);
            if (index < text.Length && text[index] == '}')
            {
                index++;
                return node;
            }
            while (true)
            {
                SkipSpace(text, ref index);
                if (index >= text.Length || text[index] != '"')
                {
                    throw Error(text, index);
                }
                string key = ReadString(text, ref index);
                SkipSpace(text, ref index);
                Expect(text, ref index, ':');
                node.Add(key, ReadValue(text, ref index));
                SkipSpace(text, ref index);
                if (index < text.Length && text[index] == ',')
                {
                    index++;
                    continue;
                }
                Expect(text, ref index, '}');
                return node;
            }
        }

        private static JSONArray ReadArray(string text, ref int index)
        {
            JSONArray node = new JSONArray();
            index++;
            SkipSpace(text, ref index);
            if (index < text.Length && text[index] == ']')
            {
                index++;
                return node;
            }
            while (true)
            {
                node.Add(ReadValue(text, ref index));
                SkipSpace(text, ref index);
                if (index < text.Length && text[index] == ',')
                {
                    index++;
                    continue;
                }
                Expect(text, ref index, ']');
                return node;
            }
        }

        private static string ReadString(string text, ref int index)
        {
            StringBuilder value = new StringBuilder();
            index++;
            while (index < text.Length)
            {
                char c = text[index++];
                if (c == '"')
                {
                    return value.ToString();
                }
                if (c != '\\')
                {
                    value.Append(c);
                    continue;
                }
                if (index >= text.Length)
                {
                    break;
                }
                char escaped = text[index++];
                switch (escaped)
                {
                    case 'n': value.Append('\n'); break;
                    case 'r': value.Append('\r'); break;
                    case 't': value.Append('\t'); break;
                    case 'b': value.Append('\b'); break;
                    case 'f': value.Append('\f'); break;
                    case 'u':
                        int code;
                        if (index + 4 > text.Length || !int.TryParse(text.Substring(index, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                        {
                            throw Error(text, index);
                        }
                        value.Append((char)code);
                        index += 4;
                        break;
                    default: value.Append(escaped); break;
                }
            }
            throw Error(text, index);
        }

        // true, false, null or a number, kept as its text.
        private static JSONNode ReadLiteral(string text, ref int index)
        {
            int start = index;
            while (index < text.Length && text[index] != ',' && text[index] != '}' && text[index] != ']' && !char.IsWhiteSpace(text[index]))
            {
                index++;
            }
            string literal = text.Substring(start, index - start);
            double number;
            if (literal == "null")
            {
                return JSONNode.Null;
            }
            if (literal == "true" || literal == "false" ||
                double.TryParse(literal, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return new JSONData(literal, false);
            }
            // Any other unquoted token, such as a bare word, throws FormatException in this stub,
            // while SimpleJSON keeps such a token as a plain string value.
            throw Error(text, start);
        }

        private static void SkipSpace(string text, ref int index)
        {
            while (index < text.Length && char.IsWhiteSpace(text[index]))
            {
                index++;
            }
        }

        private static void Expect(string text, ref int index, char expected)
        {
            if (index >= text.Length || text[index] != expected)
            {
                throw Error(text, index);
            }
            index++;
        }

        private static FormatException Error(string text, int index)
        {
            return new FormatException("JSON: unexpected " + (index < text.Length ? "'" + text[index] + "'" : "end") + " at " + index);
        }
    }
}
