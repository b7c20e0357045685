using System;

namespace Atomic.Api
{
    /// <summary>
    /// Class with static values used by any part in the software that may be nedded
    /// </summary>
    public class ConstantValues
    {
        #region Constructor

        public ConstantValues() { }
        #endregion

        /// <summary>
        /// Versions are held as strings, so a value like "6.4" keeps its exact text rather than
        /// being parsed as a number.
        /// </summary>
        public static String AtomicSribblerCurrentVersion = "4";
        public static String SmartEditCurrentVersion = "6.4";

        public static String DownloadURL = "https://www.writer-app.example/Home/DownloadRelease/";
        public static String DownloadChangeLogURL = "https://www.writer-app.example/Home/ChangeLog/";
    }
}
