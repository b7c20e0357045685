/*
 * Reads and writes a file named settings.dat for two scopes: application-wide settings in an OS
 * folder obtained from GeneralHelper, and project settings in the DatabaseFolder of the Book
 * instance. Each load starts from a new settings object and returns it even if reading throws, so
 * a missing or unreadable file yields that fresh object plus an error log entry. The save methods
 * have no catch, so write failures propagate to the caller.
 */
using AtomicBiz;
using AtomicService.Interface;
using Core.Common;
using System;


namespace AtomicService.Implementation
{
    public class SettingsService : ISettingsService
    {
        public AppSettings LoadAppSettings()
        {
            var settings = new AppSettings();
            try
            {
                var file = string.Format("{0}\\{1}", GeneralHelper.GetOsFolder(OsFolders.AppDataAs), "settings.dat");
                settings.ReadSettingsFile(file);
            }
            catch (Exception ex)
            {
                //No settings file
                Logger.Log(string.Format("Cannot read app settings file - {0}", ex.Message), Logtype.Error);
            }
            return settings;
        }

        public void SaveAppSettings(AppSettings settings)
        {
            var file = string.Format("{0}\\{1}", GeneralHelper.GetOsFolder(OsFolders.AppDataAs), "settings.dat");
            settings.WriteSettingsFile(file);
        }

        public ProjectSettings LoadProjectSettings()
        {
            var settings = new ProjectSettings();
            try
            {
                // The path follows whatever DatabaseFolder the Book instance holds at call time,
                // so it moves with the currently open book.
                var file = string.Format("{0}\\{1}", Book.GetInstance().DatabaseFolder, "settings.dat");
                settings.ReadSettingsFile(file);
            }
            catch (Exception ex)
            {
                //No settings file
                Logger.Log(string.Format("Cannot read project settings file - {0}", ex.Message), Logtype.Error);
            }
            return settings;
        }

        public void SaveProjectSettings(ProjectSettings settings)
        {
            var file = string.Format("{0}\\{1}", Book.GetInstance().DatabaseFolder, "settings.dat");
            settings.WriteSettingsFile(file);
        }

        public string GetDefaultDictionary()
        {
            // This returns an empty string on every call and does no lookup.
            return "";
        }
    }
}
