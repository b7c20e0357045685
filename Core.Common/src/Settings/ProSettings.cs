/*
 * Reads name, delimiter, value lines from a settings file into Values, emptying it first.
 */
using System.Collections.Generic;
using System.IO;

namespace Core.Common.Settings
{
    public class ProSettings
    {
        public Dictionary<string, string> Values { get; } = new Dictionary<string, string>();

        public void ReadSettings(string file)
        {
            Values.Clear();
            if (!File.Exists(file))
            {
                return;
            }
            foreach (var line in File.ReadAllLines(file))
            {
                // Splits at the first delimiter, so values may contain it; lines with no name
                // before the delimiter are skipped, and later duplicates win.
                var i = line.IndexOf(AtomicConst.Delim);
                if (i > 0)
                {
                    Values[line.Substring(0, i)] = line.Substring(i + 1);
                }
            }
        }
    }
}
