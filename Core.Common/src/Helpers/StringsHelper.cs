/*
 * Small string utilities for substring extraction, word counting and taking the leading words of a
 * text.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Core.Common
{
    public static class StringsHelper
    {
        public static string GetAfter(string text, string find, bool caseSensitive)
        {
            // Uses the first match only, so "a=b=c" after "=" gives "b=c", and no match gives an
            // empty string.
            var i = text.IndexOf(find, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
            return i < 0 ? "" : text.Substring(i + find.Length);
        }

        public static int WordCount(this string text)
        {
            // A word starts with a letter, digit or underscore and runs on through apostrophes and
            // hyphens, so "don't re-use it" counts 3.
            return string.IsNullOrEmpty(text) ? 0 : Regex.Matches(text, @"\w[\w'’-]*").Count;
        }

        public static string GetFirstWords(string text, int count)
        {
            return string.Join(" ", (text ?? "").Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Take(count));
        }
    }
}
