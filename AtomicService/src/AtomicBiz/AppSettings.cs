/*
 * Holds application-wide preferences. SettingsFile saves and loads them by reflection, one line
 * per public read/write property. The initializers are the values kept when a line is missing or
 * fails to parse.
 */
using System.Drawing;
using Core.Common;

namespace AtomicBiz
{
    public class AppSettings : SettingsFile
    {
        /// <summary>
        /// This property has no public setter, so SettingsFile neither writes nor reads it. It only
        /// tells whether a file was loaded.
        /// </summary>
        public bool SettingsFileRead { get; private set; }

        public Rectangle Size { get; set; }

        public bool Maximised { get; set; }

        public bool DarkTheme { get; set; }

        public bool SmartQuotes { get; set; } = true;

        public bool EmDashes { get; set; } = true;

        public bool Ellipses { get; set; } = true;

        public bool SingleClickOpen { get; set; }

        public bool DailyWordCount { get; set; } = true;

        public bool CheckForUpdates { get; set; } = true;

        public string LastUpdatedDate { get; set; } = "";

        public float DocumentZoomFactor { get; set; } = 1f;

        public bool PrintLayout { get; set; } = true;

        public string DefaultFont { get; set; } = AtomicConst.DefaultFontName;

        public float DefaultFontSize { get; set; } = AtomicConst.DefaultFontSize;

        public string DefaultFontNotes { get; set; } = AtomicConst.DefaultFontName;

        public float DefaultFontSizeNotes { get; set; } = AtomicConst.DefaultFontSize;

        public bool AutoBackup { get; set; }

        public string AutoBackupLocation { get; set; } = "";

        public string BackupFolder { get; set; } = "";

        public string BrowseBookFolder { get; set; } = "";

        public string ExportFolder { get; set; } = "";

        public int ExportExtension { get; set; } = 1;

        public string ImportFolder { get; set; } = "";

        public string AddFileFolder { get; set; } = "";

        public string AddImageFolder { get; set; } = "";

        /// <summary>
        /// Hides the base method rather than overriding it. The flag is therefore set only when the
        /// call goes through an AppSettings reference, and it stays false if reading throws.
        /// </summary>
        public new void ReadSettingsFile(string file)
        {
            base.ReadSettingsFile(file);
            SettingsFileRead = true;
        }
    }
}
