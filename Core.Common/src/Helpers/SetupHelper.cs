/*
 * Creates the folder behind OsFolders.MyDocsSewPro and its projects folder, gives settings a new
 * ProSettings read from settings.dat there, and copies sample-logo.png from ExeFolder as logo.png
 * when the folder is first created. Exceptions are logged, not thrown.
 */
using System;
using System.IO;
using Core.Common;
using Core.Common.Settings; 

namespace Core.Common.Helpers
{
    public static class SetupHelper
    {
        public static void SetupSmartEditPro(EngineSettings settings)
        {
            try
            {
                var sewProDataFolder = GeneralHelper.GetOsFolder(OsFolders.MyDocsSewPro);
                // This is checked before CreateDirectory, which would make it true, so only a
                // folder that did not already exist gets the sample logo.
                var isNew = !Directory.Exists(sewProDataFolder);
                Directory.CreateDirectory(sewProDataFolder);
                Directory.CreateDirectory(GeneralHelper.GetOsFolder(OsFolders.MyDocsSewProProjects));
                settings.SmartEditProSettings = new ProSettings();
                settings.SmartEditProSettings.ReadSettings(string.Format("{0}{1}", sewProDataFolder, "settings.dat"));
                if (isNew)
                {
                    var logoFile = string.Format("{0}{1}", GeneralHelper.GetOsFolder(OsFolders.MyDocsSewPro), "logo.png");
                    var sSample = settings.ExeFolder + "sample-logo.png";
                    if (File.Exists(sSample))
                    {
                        File.Copy(sSample, logoFile);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, true);
            }
        }
    }

}
