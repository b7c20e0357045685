/*
 * Declares loading and saving of application and project settings, plus a default-dictionary
 * string.
 */
using AtomicBiz;

namespace AtomicService.Interface
{
    public interface ISettingsService
    {
        AppSettings LoadAppSettings();
        void SaveAppSettings(AppSettings  settings);
        ProjectSettings LoadProjectSettings();
        void SaveProjectSettings(ProjectSettings settings);
        string GetDefaultDictionary();

    }
}
