using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Core.Common
{
    public static partial class GeneralHelper
    {
        public enum EnglishLanguage { American, British }

        public static EnglishLanguage GetEnglishLanguageVariety(CultureInfo culture)
        {
            return culture.Name == "en-US" ? EnglishLanguage.American : EnglishLanguage.British;
        }

        public static bool FileIsDocument(string fileName)
        {
            var ext = Path.GetExtension(fileName).ToLowerInvariant();
            return new[] { AtomicConst.FileDocx, AtomicConst.FileDoc, AtomicConst.FileRtf, AtomicConst.FileOdt, AtomicConst.FileTxt }.Contains(ext);
        }

        public static AddedFileTypes GetExternalFileType(string extension)
        {
            return Enum.TryParse((extension ?? "").TrimStart('.'), true, out AddedFileTypes type) ? type : AddedFileTypes.Unhandled;
        }

        public static string MakeValidFileName(string name)
        {
            return Path.GetInvalidFileNameChars().Aggregate(name, (current, c) => current.Replace(c, '_'));
        }

        public static string MakeFullUrl(string url)
        {
            url = url.Trim();
            return url.Contains("://") ? url : "http://" + url;
        }

        public static string GetExeFolder()
        {
            return WithSeparator(AppDomain.CurrentDomain.BaseDirectory);
        }

        public static bool IsOnScreen(Point point)
        {
            return Screen.AllScreens.Any(s => s.WorkingArea.Contains(point));
        }

        public static string PageFourDataFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Page Four");
        }

        public static bool PageFourExists()
        {
            return Directory.Exists(PageFourDataFolder());
        }
    }

    public static partial class StringsHelper
    {
        public static string GetFirstWords(string text, int count)
        {
            return string.Join(" ", (text ?? "").Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Take(count));
        }
    }
}
