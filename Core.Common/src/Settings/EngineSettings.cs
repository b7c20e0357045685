/*
 * Holds the checking options and their file locations. Load fills in the paths, then overlays
 * saved values, read through ProSettings, onto properties chosen by reflection. SaveSettings
 * writes the same chosen set back as name, delimiter, value lines, so a newly added bool or int
 * property is saved and loaded with no further code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Core.Common.Settings
{
    public class EngineSettings
    {
        public ProSettings SmartEditProSettings { get; set; }

        public string ExeFolder { get; set; }

        public string DataFolder { get; set; }

        public string SettingsFile { get; set; }

        public string Scope { get; set; } = SmartEditScope.Scene.ToString();

        public bool TrackScene { get; set; } = true;

        public bool ShowWordParagraphPosition { get; set; }

        public bool ShowPhraseParagraphPosition { get; set; }

        public bool CheckForUpdatesNow { get; set; }

        public bool CaseSensitiveExclusions { get; set; }

        public int MinPhraseWords { get; set; } = 3;

        public int MaxPhraseWords { get; set; } = 6;

        public int MinRepeats { get; set; } = 2;

        /// <summary>
        /// The persisted set is every writable bool or int property plus Scope; the folder and file
        /// paths are rebuilt on load, and SmartEditProSettings is not stored.
        /// </summary>
        private IEnumerable<System.Reflection.PropertyInfo> Stored =>
            GetType().GetProperties().Where(p => p.CanWrite && (p.PropertyType == typeof(bool) || p.PropertyType == typeof(int) || p.Name == nameof(Scope)));

        public static EngineSettings Load()
        {
            var settings = new EngineSettings
            {
                ExeFolder = AppDomain.CurrentDomain.BaseDirectory,
                DataFolder = GeneralHelper.GetOsFolder(OsFolders.AppDataSew),
                SettingsFile = Path.Combine(GeneralHelper.GetOsFolder(OsFolders.AppDataAs), SmartEditConst.SeAtomicSettingsFile)
            };
            try
            {
                var values = new ProSettings();
                values.ReadSettings(settings.SettingsFile);
                foreach (var p in settings.Stored.Where(p => values.Values.ContainsKey(p.Name)))
                {
                    // Values arrive as text, e.g. "True" or "4", and are converted to the property
                    // type. A bad value throws and leaves any properties not yet set at their
                    // defaults.
                    p.SetValue(settings, Convert.ChangeType(values.Values[p.Name], p.PropertyType));
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return settings;
        }

        public void SaveSettings()
        {
            try
            {
                // Bools are written as "True" or "False", which Load converts back.
                GeneralHelper.WriteFile(Stored.Select(p => p.Name + AtomicConst.Delim + p.GetValue(this)).ToList(), SettingsFile);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
    }
}
