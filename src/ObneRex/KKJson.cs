/*
 * Parses a JSON string by recursive descent: Parse starts Deger at index 0, and every helper moves
 * the same index forward through ref. Deger picks the kind of value from its first non-space
 * character; objects and arrays loop on Deger, and Son decides between a comma and the closing
 * mark. Numbers always come back as double, and Num reads them back from a parsed object.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace ObneRex
{
    /// <summary>Reads JSON into dictionaries, lists, doubles, strings, bools and nulls; bad input throws a FormatException.</summary>
    public static class KKJson
    {
        public static object Parse(string s)
        {
            // Only trailing whitespace may follow the value; an empty string throws at position 0.
            int i = 0;
            object v = Deger(s, ref i);
            Bosluk(s, ref i);
            if (i < s.Length) throw Hata(i);
            return v;
        }

        /// <summary>The number at key, or vars when the key is missing or holds no number.</summary>
        public static double Num(Dictionary<string, object> d, string key, double vars)
        {
            // Every number is parsed as a double, so integer values count too; a "3" held as a
            // string gives vars.
            return d.TryGetValue(key, out var o) && o is double v ? v : vars;
        }

        static object Deger(string s, ref int i)
        {
            Bosluk(s, ref i);
            if (i >= s.Length) throw Hata(i);
            char c = s[i];
            if (c == '{')
            {
                var d = new Dictionary<string, object>();
                i++;
                Bosluk(s, ref i);
                if (i < s.Length && s[i] == '}') { i++; return d; }
                while (true)
                {
                    Bosluk(s, ref i);
                    // A trailing comma before the closing brace lands here and throws, because a
                    // key must start with a quote.
                    if (i >= s.Length || s[i] != '"') throw Hata(i);
                    string k = Metin(s, ref i);
                    Bosluk(s, ref i);
                    if (i >= s.Length || s[i] != ':') throw Hata(i);
                    i++;
                    // A repeated key keeps its last value.
                    d[k] = Deger(s, ref i);
                    if (Son(s, ref i, '}')) return d;
                }
            }
            if (c == '[')
            {
                var l = new List<object>();
                i++;
                Bosluk(s, ref i);
                if (i < s.Length && s[i] == ']') { i++; return l; }
                while (true)
                {
                    // A trailing comma before ] throws inside Deger, since ] starts no value.
                    l.Add(Deger(s, ref i));
                    if (Son(s, ref i, ']')) return l;
                }
            }
            if (c == '"') return Metin(s, ref i);
            if (Kelime(s, ref i, "true")) return true;
            if (Kelime(s, ref i, "false")) return false;
            if (Kelime(s, ref i, "null")) return null;
            // Only a minus sign or a digit starts a number, so a leading plus is rejected.
            if (c != '-' && (c < '0' || c > '9')) throw Hata(i);
            int bas = i;
            while (i < s.Length && "+-.eE0123456789".IndexOf(s[i]) >= 0) i++;
            // The scan above takes any run of these characters and leaves the checking to
            // TryParse: "1-2" is scanned whole and then throws at its start.
            if (!double.TryParse(s.Substring(bas, i - bas), NumberStyles.Float, CultureInfo.InvariantCulture, out double n)) throw Hata(bas);
            return n;
        }

        // After an item: a comma means another follows (false), the closing mark ends the list (true).
        static bool Son(string s, ref int i, char kapa)
        {
            Bosluk(s, ref i);
            if (i < s.Length && s[i] == ',') { i++; return false; }
            if (i < s.Length && s[i] == kapa) { i++; return true; }
            throw Hata(i);
        }

        /// <summary>
        /// Entered on the opening quote; it returns with i just past the closing quote, and raw
        /// control characters are copied unchanged.
        /// </summary>
        static string Metin(string s, ref int i)
        {
            var sb = new StringBuilder();
            i++;
            while (true)
            {
                if (i >= s.Length) throw Hata(i);
                char c = s[i++];
                if (c == '"') return sb.ToString();
                if (c != '\\') { sb.Append(c); continue; }
                if (i >= s.Length) throw Hata(i);
                c = s[i++];
                switch (c)
                {
                    case '"': case '\\': case '/': sb.Append(c); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    // Each \uXXXX is one UTF-16 unit, so a surrogate pair written as two escapes joins up.
                    case 'u':
                        if (i + 4 > s.Length || !int.TryParse(s.Substring(i, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out int u)) throw Hata(i);
                        sb.Append((char)u);
                        i += 4;
                        break;
                    // Any other escape letter throws, with the position of that letter.
                    default: throw Hata(i - 1);
                }
            }
        }

        static bool Kelime(string s, ref int i, string k)
        {
            // Near the end of s the compared part is shorter than k, so the comparison is nonzero
            // and "tru" is not read as true.
            if (string.CompareOrdinal(s, i, k, 0, k.Length) != 0) return false;
            i += k.Length;
            return true;
        }

        /// <summary>
        /// Only space, tab, newline and carriage return are skipped.
        /// </summary>
        static void Bosluk(string s, ref int i)
        {
            while (i < s.Length && (s[i] == ' ' || s[i] == '\t' || s[i] == '\n' || s[i] == '\r')) i++;
        }

        /// <summary>
        /// The number in the message is the zero-based character index.
        /// </summary>
        static FormatException Hata(int i) => new FormatException("KKJson: bad JSON at " + i);
    }
}
