/*
 * Appends timestamped, typed lines to a log file in the application data folder. A lock serialises
 * writers, and every failure is swallowed, so logging never throws to the caller.
 */
using System;
using System.IO;

namespace Core.Common
{
    public static class Logger
    {
        private static readonly object Lock = new object();
        private static bool _rotated;

        public static string LogFileName(int index = 0)
        {
            // Index 0 has no suffix; any other index is appended to the base name before ".txt".
            return string.Format("{0}{1}{2}.txt", GeneralHelper.GetOsFolder(OsFolders.AppDataAs), AtomicConst.LogFile, index == 0 ? "" : index.ToString());
        }

        public static void Log(string message, Logtype type = Logtype.LogStandard)
        {
            try
            {
                lock (Lock)
                {
                    Directory.CreateDirectory(GeneralHelper.GetOsFolder(OsFolders.AppDataAs));
                    // The first write in each process rotates the files once. With MaxLogFiles of
                    // 3, index 2 is deleted, 1 moves to 2 and 0 moves to 1, which leaves index 0
                    // free.
                    if (!_rotated)
                    {
                        // The flag is set before rotating, so a failed move is not retried on
                        // later writes.
                        _rotated = true;
                        File.Delete(LogFileName(AtomicConst.MaxLogFiles - 1));
                        for (var i = AtomicConst.MaxLogFiles - 2; i >= 0; i--)
                        {
                            if (File.Exists(LogFileName(i)))
                            {
                                File.Move(LogFileName(i), LogFileName(i + 1));
                            }
                        }
                    }
                    File.AppendAllText(LogFileName(), string.Format("{0:u} {1}: {2}{3}", DateTime.UtcNow, type, message, Environment.NewLine));
                }
            }
            catch (Exception)
            {
            }
        }

        public static void LogException(Exception ex, bool stackTrace = true)
        {
            Log(stackTrace ? ex.ToString() : ex.Message, Logtype.Error);
        }
    }
}
