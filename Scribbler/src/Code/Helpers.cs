/*
 * Fixed root ids, an exception type that DocumentPage.LoadRichEdit throws for unsupported files, a
 * manual URL builder and a culture-independent float parser.
 */
using System;
using System.Globalization;

namespace Scribbler.Code
{
    public static class StaticHelper
    {
        public const int RootDocumentId = 1;
        public const int RootFragmentId = 2;
    }

    public class Doc97Exception : Exception
    {
        public Doc97Exception(string message) : base(message)
        {
        }
    }

    public static class KnowledgeBaseHelper
    {
        private static readonly string[] Pages = { "", "", "ScenesAndNotes", "Research", "Backups" };

        public static string GetKnowledgeBaseUrlForId(int id)
        {
            // Ids 2 to 4 select a page, e.g. 3 adds Page/Research/; ids 0 and 1 and out-of-range
            // ids give the manual's base URL.
            var page = id > 0 && id < Pages.Length ? Pages[id] : "";
            return "https://www.writingapp.example/Manual/" + (page.Length > 0 ? $"Page/{page}/" : "");
        }
    }

    public static class StringExtensions
    {
        public static float ToFloatDefault(this string text, float defaultValue)
        {
            // Parses with the invariant culture, so "1.5" parses everywhere and "1,5" returns the
            // default.
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }
    }
}
