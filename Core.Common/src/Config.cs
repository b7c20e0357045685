/*
 * Process-wide static settings; DocScanner.Mask reads IncludeProse and IncludeDialog to blank out
 * prose or quoted dialog.
 */
namespace Core.Common
{
    public static class Config
    {
        public static AppType AppplicationType { get; set; }

        public static bool FreeApp { get; set; }

        public static bool IncludeProse { get; set; } = true;

        public static bool IncludeDialog { get; set; } = true;
    }
}
