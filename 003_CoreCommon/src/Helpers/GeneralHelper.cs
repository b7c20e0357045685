using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Core.Common
{
    public static partial class GeneralHelper
    {
        public static string GetOsFolder(OsFolders folder)
        {
            var docs = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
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

        private static string WithSeparator(string folder)
        {
            return folder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? folder : folder + Path.DirectorySeparatorChar;
        }

        public static void LoadFile(List<string> lines, string file)
        {
            lines.AddRange(File.ReadAllLines(file));
        }

        public static void WriteFile(List<string> lines, string file)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, lines);
        }

        public static void OpenUrl(string url, bool newWindow = true)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                Process.Start("xdg-open", "\"" + url.Replace("\"", "\\\"") + "\"");
            else
                Process.Start(url);
        }
    }
}

