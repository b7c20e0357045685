/*
 * Static helpers for folders, files, URLs and screen checks. GetOsFolder maps each OsFolders value
 * to a folder under My Documents, My Pictures or roaming application data. Its result always ends
 * in a separator, through WithSeparator, so callers such as Logger.LogFileName can append file
 * names directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Core.Common
{
    public static class GeneralHelper
    {
        public static string GetOsFolder(OsFolders folder)
        {
            var docs = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // Values with no case below fall through to the My Documents folder.
            switch (folder)
            {
                case OsFolders.MyDocs:
                    return WithSeparator(docs);
                case OsFolders.MyDocsAs:
                    return WithSeparator(Path.Combine(docs, AtomicConst.AtomicName));
                case OsFolders.MyDocsSew:
                    return WithSeparator(Path.Combine(docs, SmartEditConst.SmartEditName));
                case OsFolders.MyDocsSewPro:
                    return WithSeparator(Path.Combine(docs, SmartEditConst.SmartEditPro));
                case OsFolders.MyDocsSewProProjects:
                    return WithSeparator(Path.Combine(docs, SmartEditConst.SmartEditPro, SmartEditConst.SmartEditProjects));
                case OsFolders.MyPictures:
                    return WithSeparator(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
                case OsFolders.AppDataAs:
                    return WithSeparator(Path.Combine(appData, AtomicConst.AtomicProductName));
                case OsFolders.AppDataSew:
                    return WithSeparator(Path.Combine(appData, SmartEditConst.SEWProductName));
                case OsFolders.HiddenFolderAs:
                    return WithSeparator(Path.Combine(appData, AtomicConst.HiddenFolderAs));
                case OsFolders.HiddenFolderSew:
                    return WithSeparator(Path.Combine(appData, SmartEditConst.HiddenFolderSew));
                case OsFolders.HiddenMetaFolder:
                    return WithSeparator(Path.Combine(appData, AtomicConst.HiddenFolderAs, AtomicConst.DbFolder));
            }
            return WithSeparator(docs);
        }

        /// <summary>
        /// Appends the platform separator only when it is missing, so "C:\Docs" and "C:\Docs\" both
        /// give "C:\Docs\" on Windows.
        /// </summary>
        private static string WithSeparator(string folder)
        {
            return folder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? folder : folder + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Appends to the given list rather than replacing its contents; a missing file throws from
        /// File.ReadAllLines.
        /// </summary>
        public static void LoadFile(List<string> lines, string file)
        {
            lines.AddRange(File.ReadAllLines(file));
        }

        public static void WriteFile(List<string> lines, string file)
        {
            // Creates the target folder and any parents before writing. The file must include a
            // folder part, because CreateDirectory throws on the empty string that
            // GetDirectoryName returns for a bare name.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, lines);
        }

        public static void OpenUrl(string url, bool newWindow = true)
        {
            // On Unix the URL goes to xdg-open as one quoted argument, with embedded double quotes
            // backslash-escaped; elsewhere the URL itself is passed to Process.Start.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                Process.Start("xdg-open", "\"" + url.Replace("\"", "\\\"") + "\"");
            else
                Process.Start(url);
        }

        public enum EnglishLanguage { American, British }

        public static EnglishLanguage GetEnglishLanguageVariety(CultureInfo culture)
        {
            // Only the exact name "en-US" counts as American; "en", "en-CA" and non-English
            // cultures all give British.
            return culture.Name == "en-US" ? EnglishLanguage.American : EnglishLanguage.British;
        }

        public static bool FileIsDocument(string fileName)
        {
            // The extension is lower-cased before matching, so "Notes.DOCX" is compared as
            // ".docx".
            var ext = Path.GetExtension(fileName).ToLowerInvariant();
            return new[] { AtomicConst.FileDocx, AtomicConst.FileDoc, AtomicConst.FileRtf, AtomicConst.FileOdt, AtomicConst.FileTxt }.Contains(ext);
        }

        public static AddedFileTypes GetExternalFileType(string extension)
        {
            // Null becomes empty and leading dots are stripped before a case-insensitive match on
            // member names, so ".abc" is tried as "abc"; empty or unknown text gives Unhandled.
            return Enum.TryParse((extension ?? "").TrimStart('.'), true, out AddedFileTypes type) ? type : AddedFileTypes.Unhandled;
        }

        public static string MakeValidFileName(string name)
        {
            // Replaces each character the platform forbids in file names with an underscore, e.g.
            // "a:b?" becomes "a_b_" on Windows.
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
            // Tests against each screen's working area, so a point that lies only inside a taskbar
            // region counts as off screen.
            return Screen.AllScreens.Any(s => s.WorkingArea.Contains(point));
        }

        public static string PageFourDataFolder()
        {
            // Unlike the GetOsFolder results, this path has no trailing separator.
            return Path.Combine(GetOsFolder(OsFolders.MyDocs), "Page Four");
        }

        public static bool PageFourExists()
        {
            return Directory.Exists(PageFourDataFolder());
        }
    }
}

