using System;
using System.Globalization;

namespace Atomic.Api
{
    /// <summary>
    /// Method to compare two versions of product SmartEdit
    /// </summary>
    public static class VersionHelper
    {
        /// <summary>
        /// Check if there are any changes between the current version and a version passed as paramenter
        /// </summary>
        /// <returns>Major, Minor, Lower or None if there aren't any changes, if there is an invalid value None is returned.</returns>
        public static VersionChange SmartEditVersionChanged(String currentVersion)
        {
            // Stays None when the versions match or when parsing throws, for example on null or a
            // non-numeric string.
            VersionChange changed = VersionChange.None;
            try
            {
                if (!ConstantValues.SmartEditCurrentVersion.Equals(currentVersion))
                {
                    // A bare number gets ".0" appended because System.Version needs at least major
                    // and minor parts, so "3" becomes 3.0.
                    Version givenVersion = new Version(currentVersion.Contains(".") ? currentVersion : currentVersion + ".0");
                    Version latestVersion = new Version(ConstantValues.SmartEditCurrentVersion);

                    //Check if the value is still the same for the first part of the version number
                    if (givenVersion.Major < latestVersion.Major)
                    {
                        changed = VersionChange.Major;
                    }
                    else if (givenVersion < latestVersion)
                    {
                        changed = VersionChange.Minor;
                    }

                    // A given version newer than the current one reports Lower.
                    if (givenVersion > latestVersion)
                    {
                        changed = VersionChange.Lower;
                    }
                }
                
            }
            catch (Exception) {
            }

            return changed;
        }

    }
}
