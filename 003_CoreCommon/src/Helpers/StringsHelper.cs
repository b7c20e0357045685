using System;

namespace Core.Common
{
    public static partial class StringsHelper
    {
        public static string GetAfter(string text, string find, bool caseSensitive)
        {
            var i = text.IndexOf(find, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
            return i < 0 ? "" : text.Substring(i + find.Length);
        }
    }
}
