// Stand-in for SimpleJSON's JSON.Parse: a plain JSON reader (objects, arrays, strings with escapes,
// numbers kept as their text, true/false/null). Empty or malformed text gives null.
using System;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON))
                return null;
            int pos = 0;
            try
            {
                JSONNode node = ReadValue(aJSON, ref pos);
                SkipSpace(aJSON, ref pos);
                return pos == aJSON.Length ? node : null;
            }
            catch (FormatException)
            {
                // SimpleJSON's own parser throws on some malformed text, such as too many closing
                // brackets; here every FormatException raised while reading ends as a null result
                // instead.
                return null;
            }
        }

        private static void SkipSpace(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos]))
                pos++;
        }

        private static char Next(string s, ref int pos)
        {
            SkipSpace(s, ref pos);
            if (pos >= s.Length)
                throw new FormatException("unexpected end of JSON");
            return s[pos];
        }

        private static void Expect(string s, ref int pos, char c)
        {
            if (Next(s, ref pos) != c)
                throw new FormatException("expected " + c);
            pos++;
        }

        private static JSONNode ReadValue(string s, ref int pos)
        {
            char c = Next(s, ref pos);
            if (c == '{')
            {
                JSONClass obj = new JSONClass();
                pos++;
                if (Next(s, ref pos) == '}')
                {
                    pos++;
                    return obj;
                }
                while (true)
                {
                    if (Next(s, ref pos) != '"')
                        throw new FormatException("expected a key");
                    string key = ReadString(s, ref pos);
                    Expect(s, ref pos, ':');
                    obj.Add(key, ReadValue(s, ref pos));
                    if (Next(s, ref pos) == '}')
                    {
                        pos++;
                        return obj;
                    }
                    Expect(s, ref pos, ',');
                }
            }
            if (c == '[')
            {
                JSONArray arr = new JSONArray();
                pos++;
                if (Next(s, ref pos) == ']')
                {
                    pos++;
                    return arr;
                }
                while (true)
                {
                    arr.Add(ReadValue(s, ref pos));
                    if (Next(s, ref pos) == ']')
                    {
                        pos++;
                        return arr;
                    }
                    Expect(s, ref pos, ',');
                }
            }
            if (c == '"')
                return new JSONData(ReadString(s, ref pos), JSONData.Kind.String);
            int start = pos;
            while (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || s[pos] == '-' || s[pos] == '+' || s[pos] == '.'))
                pos++;
            string word = s.Substring(start, pos - start);
            if (word == "true" || word == "false")
                return new JSONData(word, JSONData.Kind.Bool);
            if (word == "null")
                return new JSONData(null, JSONData.Kind.Null);
            double d;
            if (word.Length == 0 || !double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                throw new FormatException("bad JSON value at " + start);
            return new JSONData(word, JSONData.Kind.Number);
        }

        private static string ReadString(string s, ref int pos)
        {
            StringBuilder sb = new StringBuilder();
            pos++;
            while (true)
            {
                if (pos >= s.Length)
                    throw new FormatException("unterminated string");
                char c = s[pos++];
                if (c == '"')
                    return sb.ToString();
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                if (pos >= s.Length)
                    throw new FormatException("unterminated string");
                c = s[pos++];
                switch (c)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        int code;
                        if (pos + 4 > s.Length || !int.TryParse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                            throw new FormatException("bad \\u escape");
                        sb.Append((char)code);
                        pos += 4;
                        break;
                    default: sb.Append(c); break;
                }
            }
        }
    }
}
