using System;
using System.Linq;

namespace Core.Common
{
    public static class StringsHelper
    {
        public static string GetAfter(string text, string find, bool caseSensitive)
        {
            var i = text.IndexOf(find, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
            return i < 0 ? "" : text.Substring(i + find.Length);
        }

        public static string GetFirstWords(string text, int count)
        {
            return string.Join(" ", (text ?? "").Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Take(count));
        }
    }
}
