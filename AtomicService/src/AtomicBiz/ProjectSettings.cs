/*
 * Per-book preferences saved and loaded through SettingsFile: open items and notes, the active
 * item, panel layout and spell-checking options. OpenItems and OpenNotes are written as
 * comma-separated IDs and OpenLeftSection by its enum name. The initializers are the values kept
 * when a line is absent.
 */
using System.Collections.Generic;
using Core.Common;

namespace AtomicBiz
{
    public class ProjectSettings : SettingsFile
    {
        /// <summary>
        /// Holds item IDs; an empty saved line reads back as an empty list.
        /// </summary>
        public List<int> OpenItems { get; set; } = new List<int>();

        public List<int> OpenNotes { get; set; } = new List<int>();

        public int ActiveItemId { get; set; }

        public int ExpandedNote { get; set; }

        public ItemSection OpenLeftSection { get; set; } = ItemSection.Book;

        public bool LeftSectionOpen { get; set; } = true;

        public bool RightSectionOpen { get; set; }

        public int LeftSectionWidth { get; set; }

        public int RightSectionWidth { get; set; }

        public bool SpellingAsYouType { get; set; } = true;

        public string SpellingDictionary { get; set; } = "en-GB";

        public bool IgnoreEmails { get; set; } = true;

        public bool IgnoreMixedCaseWords { get; set; } = true;

        public bool IgnoreRepeatedWords { get; set; }

        public bool IgnoreUpperCaseWords { get; set; } = true;

        public bool IgnoreUris { get; set; } = true;

        public bool IgnoreWordsWithNumbers { get; set; } = true;

        public bool AutoCorrect { get; set; } = true;

        public bool CapitaliseFirstLetter { get; set; } = true;
    }
}
