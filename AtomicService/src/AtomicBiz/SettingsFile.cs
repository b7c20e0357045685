/*
 * Saves the derived settings class's public read/write properties as "Name<delimiter>value" lines
 * found by reflection, and loads them back. Rectangle and List<int> get comma-separated forms.
 * Formattable values use the invariant culture, so a float is written as 1.5 in any locale;
 * everything else uses ToString.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using Core.Common;

namespace AtomicBiz
{
    public abstract class SettingsFile
    {
        public void ReadSettingsFile(string file)
        {
            foreach (var line in File.ReadAllLines(file))
            {
                var i = line.IndexOf(AtomicConst.Delim, StringComparison.Ordinal);
                // i > 0 requires a non-empty name. Unknown names and properties without a public
                // setter are skipped.
                var p = i > 0 ? GetType().GetProperty(line.Substring(0, i)) : null;
                if (p == null || p.GetSetMethod() == null)
                {
                    continue;
                }
                try
                {
                    // The value is everything after the first delimiter. A bad value is logged,
                    // and the property keeps its current value.
                    p.SetValue(this, FromText(line.Substring(i + 1), p.PropertyType));
                }
                catch (Exception ex)
                {
                    Logger.Log($"Setting {p.Name} not read: {ex.Message}", Logtype.Error);
                }
            }
        }

        public void WriteSettingsFile(string file)
        {
            var lines = GetType().GetProperties().Where(p => p.GetSetMethod() != null && p.GetGetMethod() != null)
                .Select(p => p.Name + AtomicConst.Delim + ToText(p.GetValue(this))).ToList();
            GeneralHelper.WriteFile(lines, file);
        }

        private static string ToText(object value)
        {
            switch (value)
            {
                case Rectangle r:
                    return $"{r.X},{r.Y},{r.Width},{r.Height}";
                case List<int> l:
                    return string.Join(",", l);
                case IFormattable f:
                    return f.ToString(null, CultureInfo.InvariantCulture);
            }
            return value?.ToString() ?? "";
        }

        private static object FromText(string text, Type type)
        {
            if (type == typeof(Rectangle) || type == typeof(List<int>))
            {
                // A Rectangle needs four numbers (x,y,width,height); fewer make the indexer throw,
                // and ReadSettingsFile logs that. An empty string gives an empty list.
                var n = text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                return type == typeof(Rectangle) ? (object)new Rectangle(n[0], n[1], n[2], n[3]) : n;
            }
            // Enums are parsed by name, which matches what ToText writes.
            return type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
