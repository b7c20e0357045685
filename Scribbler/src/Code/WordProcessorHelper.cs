/*
 * Holds shared typing and zoom settings for rich-text editors and rewrites characters as they are
 * typed. AttachAutoCorrect hooks an editor's KeyPress and passes up to 80 characters before the
 * caret, plus the typed key, to Correct. When Correct returns a string, that string replaces the
 * text. The autocorrect map is loaded from a per-user copy of a file kept beside the executable.
 * ForceAutoCorrectFileCopy copies the file and reloads the map, SetAutoCorrect loads the map only
 * when it is empty, and SwitchAutoCorrectOff empties it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Core.Common;
using DevExpress.XtraRichEdit;

namespace Scribbler.Code
{
    public static class WordProcessorHelper
    {
        public enum ZoomType
        {
            Increment,
            Decrement
        }

        private static readonly Dictionary<string, string> AutoCorrectList = new Dictionary<string, string>();

        public static bool SmartQuotes { get; set; }

        public static bool EmDashes { get; set; }

        public static bool Ellipses { get; set; }

        public static bool CapitaliseFirstLetter { get; set; }

        public static bool UseAutoCorrect { get; set; }

        public static float ZoomFactor { get; set; } = 1f;

        public static RichEditBarController RichEditBarController { get; set; }

        public static string AutoCorrectFile => Path.Combine(GeneralHelper.GetOsFolder(OsFolders.AppDataAs), AtomicConst.AutoCorrectFile);

        public static void UpdateZoom(ZoomType type)
        {
            var zoom = ZoomFactor + (type == ZoomType.Increment ? 0.1f : -0.1f);
            // The zoom is clamped to 0.5–3 and rounded to one decimal so that repeated float steps
            // do not drift. For example, Increment at 3.0 gives 3.1, which clamps back to 3.0, and
            // Decrement at 0.5 gives 0.4, which clamps back to 0.5.
            ZoomFactor = (float)Math.Round(Math.Max(0.5f, Math.Min(3f, zoom)), 1);
        }

        public static void ForceAutoCorrectFileCopy(bool force)
        {
            try
            {
                var source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AtomicConst.AutoCorrectFile);
                if (File.Exists(source) && (force || !File.Exists(AutoCorrectFile)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(AutoCorrectFile));
                    File.Copy(source, AutoCorrectFile, true);
                }
                LoadAutoCorrectList();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        public static void LoadAutoCorrectList()
        {
            AutoCorrectList.Clear();
            if (File.Exists(AutoCorrectFile))
            {
                foreach (var line in File.ReadAllLines(AutoCorrectFile))
                {
                    // Each line is a key, the delimiter, then a value. A line with no delimiter,
                    // or with the delimiter at index 0, is skipped. Keys are trimmed and
                    // lowercased so lookups ignore case, and a later duplicate key overwrites an
                    // earlier one.
                    var i = line.IndexOf(AtomicConst.Delim, StringComparison.Ordinal);
                    if (i > 0)
                    {
                        AutoCorrectList[line.Substring(0, i).Trim().ToLowerInvariant()] = line.Substring(i + 1).Trim();
                    }
                }
            }
        }

        public static void SwitchAutoCorrectOff()
        {
            AutoCorrectList.Clear();
        }

        public static void SetAutoCorrect()
        {
            // The map loads only when it is empty, so calling SwitchAutoCorrectOff and then
            // SetAutoCorrect reloads it from the file.
            if (UseAutoCorrect && AutoCorrectList.Count == 0)
            {
                LoadAutoCorrectList();
            }
        }

        /// <summary>
        /// Returns the text to insert in place of the typed key, or null to let the key through.
        /// The out value remove is the number of characters before the caret that are replaced.
        /// </summary>
        public static string Correct(string before, char typed, out int remove)
        {
            remove = 0;
            // Start of text counts as a newline. A quote typed there therefore opens, and the
            // first word counts as the start of a sentence.
            var last = before.Length > 0 ? before[before.Length - 1] : '\n';
            if (SmartQuotes && (typed == '"' || typed == '\''))
            {
                // A quote opens after whitespace, an opening bracket or quote, or a dash. For
                // example, typing '"' after "said " gives “, and typing it after "end" gives ”.
                var open = char.IsWhiteSpace(last) || "([{“‘—–-".IndexOf(last) >= 0;
                return typed == '"' ? (open ? "“" : "”") : (open ? "‘" : "’");
            }
            if (EmDashes && typed == '-' && last == '-')
            {
                // A second hyphen replaces the hyphen before it, so "-" followed by "-" becomes
                // "—".
                remove = 1;
                return "—";
            }
            if (Ellipses && typed == '.' && before.EndsWith(".."))
            {
                remove = 2;
                return "…";
            }
            // Word-level corrections run only when a space or a punctuation mark ends a word.
            if (" .,;:!?".IndexOf(typed) < 0)
            {
                return null;
            }
            var match = Regex.Match(before, @"\w[\w'’]*$");
            if (!match.Success)
            {
                return null;
            }
            var word = match.Value;
            var result = word;
            if (UseAutoCorrect && AutoCorrectList.TryGetValue(word.ToLowerInvariant(), out var fixedWord))
            {
                // If the typed word started with a capital, the replacement's first letter is
                // uppercased. With the entry teh→the, "Teh" becomes "The".
                result = char.IsUpper(word[0]) && fixedWord.Length > 0 ? char.ToUpper(fixedWord[0]) + fixedWord.Substring(1) : fixedWord;
            }
            if (CapitaliseFirstLetter && result.Length > 0 && char.IsLower(result[0]))
            {
                // Opening quotes and brackets just before the word are removed, along with
                // trailing spaces and tabs. For example, "He said. “" reduces to "He said.", so
                // its final '.' makes "hello" capitalised.
                var start = Regex.Replace(before.Substring(0, match.Index), @"(^|[\s.!?])[""“‘'(]+$", "$1").TrimEnd(' ', '\t');
                if (start.Length == 0 || ".!?\n\r".IndexOf(start[start.Length - 1]) >= 0)
                {
                    result = char.ToUpper(result[0]) + result.Substring(1);
                }
            }
            if (result == word)
            {
                return null;
            }
            // The whole word is replaced and the typed separator is appended, because the handler
            // marks the key as handled.
            remove = word.Length;
            return result + typed;
        }

        public static void AttachAutoCorrect(RichEditControl richEdit)
        {
            richEdit.KeyPress += (sender, e) =>
            {
                try
                {
                    var doc = richEdit.Document;
                    var selection = doc.Selection;
                    var start = selection.Start.ToInt();
                    // Only the last 80 characters before the caret are examined.
                    var from = Math.Max(0, start - 80);
                    var replace = Correct(doc.GetText(doc.CreateRange(from, start - from)), e.KeyChar, out var remove);
                    if (replace != null)
                    {
                        // The range also covers any selection, so the result replaces selected
                        // text the way a normal keypress would.
                        doc.Replace(doc.CreateRange(start - remove, remove + selection.Length), replace);
                        e.Handled = true;
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
            };
        }
    }
}
