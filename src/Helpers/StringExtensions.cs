/*
 * String helpers for display and parsing: capitalization, safe int parsing, joining lookup names,
 * truncation and basic HTML-to-text conversion.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace OrbiterApp.Helpers
{
    public static class StringExtensions
    {
        public static string ToFirstUpper(this string s)
        {
            if (string.IsNullOrEmpty(s)) return s;
            char[] a = s.ToCharArray();
            // Only the first character changes, and it uses the current culture's casing rules.
            a[0] = System.Char.ToUpper(a[0]);
            return new string(a);
        }

        public static int? ToNullableInt(this string s)
        {
            // Parsed as decimal so "3.7" gives 3 by truncation; values outside int range give null
            // like any other text that is no number.
            if (decimal.TryParse(s, out decimal i) && i >= int.MinValue && i <= int.MaxValue) return (int)i;
            return null;
        }

        public static string ToTextFromEnum(this int[] array, Dictionary<int, string> dict)
        {
            // An empty array or dictionary yields null, not an empty string.
            if (!array.Any() || !dict.Any()) return null;

            // Codes missing from the dictionary map to null, so [1, 3] with {1: "A"} gives "A, ".
            return array.Select(s => dict.FirstOrDefault(e => e.Key == s).Value)
                        .Aggregate((i, j) => i + ", " + j);
        }

        public static string Truncate(this string value, int maxChars)
        {
            if (value == null) return null;

            // "abcdef" with maxChars 3 gives "abc...", so the result can be three characters
            // longer than maxChars.
            return value.Length <= maxChars ? value : value.Substring(0, maxChars) + "...";
        }

        public static string FromHtmlToText(this string s)
        {
            if (s == null) return s;

            // Entities are decoded first, and only the exact "</p><p>" and "<br/>" tags become
            // line breaks.
            return WebUtility.HtmlDecode(s)
                            .Replace("</p><p>", "\n\n")
                            .Replace("<br/>", "\n");
        }
    }
}
