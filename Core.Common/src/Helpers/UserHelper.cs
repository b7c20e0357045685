/*
 * Decides whether the licensed checks may run, either from a validated licence key or from an
 * unexpired trial. The trial start is stored as a round-trip UTC timestamp in a file under
 * application data. SetupNewTrial writes it once and TrialDaysLeft reads it. A key is validated by
 * posting it as JSON to the service URL in the application config, and a valid key is saved to a
 * second file. The parameterless ValidateLicense re-checks that saved key online. CanRunSmartEdit
 * combines both states.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Core.Common
{
    public static class UserHelper
    {
        public static bool ValidLicense { get; private set; }

        public static string TrialFile => Path.Combine(GeneralHelper.GetOsFolder(OsFolders.HiddenFolderAs), SmartEditConst.SewTrialStartDate);

        private static string LicenseFile => Path.Combine(GeneralHelper.GetOsFolder(OsFolders.HiddenFolderAs), SmartEditConst.SewLicenseFile);

        public static bool TrialStarted => File.Exists(TrialFile);

        public static bool TrialOver => TrialDaysLeft <= 0;

        public static int TrialDaysLeft
        {
            get
            {
                try
                {
                    // A missing or unreadable file throws into the catch below, so before a trial
                    // starts the result is 0 and TrialOver is true.
                    var start = DateTime.Parse(File.ReadAllText(TrialFile).Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
                    var days = (DateTime.UtcNow - start).TotalDays;
                    // A start more than one day in the future gives 0. Otherwise the remaining
                    // days round up, never below 0: with a 14-day length and 2.5 days gone,
                    // ceil(11.5) = 12.
                    return days < -1 ? 0 : Math.Max(0, (int)Math.Ceiling(SmartEditConst.SewTrialDays - days));
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex, false);
                }
                return 0;
            }
        }

        public static void SetupNewTrial()
        {
            try
            {
                // The date is written only when no file exists, so later calls never restart the
                // trial.
                if (!TrialStarted)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(TrialFile));
                    File.WriteAllText(TrialFile, DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture));
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        public static bool CanRunSmartEdit(out string message)
        {
            message = string.Empty;
            // A valid licence wins before the trial state is checked; message is left empty
            // whenever true is returned.
            if (ValidLicense)
            {
                return true;
            }
            if (!TrialStarted)
            {
                message = "SmartEdit is not installed. Install the SmartEdit trial or enter a licence key to run its checks.";
            }
            else if (TrialOver)
            {
                message = "Your SmartEdit trial has ended. Please buy a licence to keep using the SmartEdit checks.";
            }
            else
            {
                return true;
            }
            return false;
        }

        public static void ValidateLicense()
        {
            // Without a stored key the online check is skipped and ValidLicense becomes false;
            // with one, this call blocks on the network request.
            ValidLicense = File.Exists(LicenseFile) && ValidateLicense(File.ReadAllText(LicenseFile).Trim(), out _);
        }

        public static bool ValidateLicense(string key, out string message)
        {
            // This default stays when the config URL is missing or the request throws, e.g. on the
            // 15-second timeout.
            message = "Unable to reach the licence service. Please check your internet connection and try again.";
            try
            {
                var url = ConfigurationManager.AppSettings["LicenseServiceUrl"];
                if (string.IsNullOrWhiteSpace(key) || string.IsNullOrWhiteSpace(url))
                {
                    message = string.IsNullOrWhiteSpace(key) ? "Please enter your licence key." : message;
                    return false;
                }
                var json = string.Format("{{\"LicenseKey\": \"{0}\", \"Product\": \"{1}\"}}",
                    key.Trim().Replace("\\", "\\\\").Replace("\"", "\\\""), AtomicConst.AtomicProductName);
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) })
                {
                    // Task.Run moves the async calls onto the thread pool, so the blocking .Result
                    // waits do not depend on the caller's synchronization context.
                    var response = Task.Run(() => client.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json"))).Result;
                    var body = Task.Run(() => response.Content.ReadAsStringAsync()).Result;
                    var valid = response.IsSuccessStatusCode && Regex.IsMatch(body, "\"Valid\"\\s*:\\s*true", RegexOptions.IgnoreCase);
                    var m = Regex.Match(body, "\"Message\"\\s*:\\s*\"((?:[^\"\\\\]|\\\\.)*)\"", RegexOptions.IgnoreCase);
                    // A server message is unescaped and shown even for a valid key. Without one,
                    // the message is empty for a valid key and a fixed refusal otherwise.
                    message = m.Success ? Regex.Unescape(m.Groups[1].Value) : valid ? string.Empty : "This licence key is not valid.";
                    if (valid)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(LicenseFile));
                        File.WriteAllText(LicenseFile, key.Trim());
                        ValidLicense = true;
                    }
                    return valid;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, false);
            }
            return false;
        }
    }
}
