using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core.Common;
using Core.Common.Settings;

namespace Core.Engine
{
    public class ProjectFiles
    {
        public const string ListsFolder = "Lists";

        public static readonly Dictionary<SmartEditScans, string> ExclusionFiles = new Dictionary<SmartEditScans, string>
        {
            { SmartEditScans.Words, SmartEditConst.IgWordsFile },
            { SmartEditScans.Phrases, SmartEditConst.IgPhrasessFile },
            { SmartEditScans.Adverbs, SmartEditConst.IgAdverbssFile },
            { SmartEditScans.Redundancies, SmartEditConst.IgRedundanciesFile },
            { SmartEditScans.Homonym, SmartEditConst.IgMisusedWordsFile },
            { SmartEditScans.Cliches, SmartEditConst.IgClichesFile },
            { SmartEditScans.SentenceStarter, SmartEditConst.IgSentenceStartersFile },
            { SmartEditScans.Tags, SmartEditConst.IgTagsFile },
            { SmartEditScans.ProperNouns, SmartEditConst.IgProperNounsFile },
            { SmartEditScans.Acronyms, SmartEditConst.IgAcronymsFile },
            { SmartEditScans.Profanity, SmartEditConst.IgProfanityFile },
            { SmartEditScans.Foreign, SmartEditConst.IgForeignWordsFile }
        };

        public EngineSettings Settings { get; private set; }

        public Dictionary<SmartEditScans, HashSet<string>> Exclusions { get; } = new Dictionary<SmartEditScans, HashSet<string>>();

        public List<string> MonitoredWords { get; private set; } = new List<string>();

        public List<string> NotAdverbs { get; private set; } = new List<string>();

        public List<string> Cliches { get; private set; } = new List<string>();

        public List<string> Tags { get; private set; } = new List<string>();

        public List<string> IgnoredNames { get; private set; } = new List<string>();

        public List<string> Profanity { get; private set; } = new List<string>();

        public List<string> ForeignWords { get; private set; } = new List<string>();

        public List<string> MisusedWords { get; private set; } = new List<string>();

        public List<string> Redundancies { get; private set; } = new List<string>();

        private StringComparer Comparer => Settings.CaseSensitiveExclusions ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase;

        public void Setup(EngineSettings settings)
        {
            Settings = settings;
        }

        public void LoadFiles(bool shippedLists)
        {
            try
            {
                if (shippedLists)
                {
                    NotAdverbs = Shipped(SmartEditConst.AdverbsFile);
                    Cliches = Shipped(SmartEditConst.ClichesFile);
                    Tags = Shipped(SmartEditConst.TagsFile);
                    IgnoredNames = Shipped(SmartEditConst.IgnoredNames);
                    Profanity = Shipped(SmartEditConst.ProfanityFile);
                    ForeignWords = Shipped(SmartEditConst.ForeignWordsFile);
                    MisusedWords = Shipped(SmartEditConst.MisspellingsFile);
                    Redundancies = Shipped(SmartEditConst.RedundenciesFile);
                }
                MonitoredWords = Read(Path.Combine(Settings.DataFolder, SmartEditConst.MonitoredWordsFile));
                foreach (var list in ExclusionFiles)
                {
                    try
                    {
                        Exclusions[list.Key] = new HashSet<string>(Read(Path.Combine(Settings.DataFolder, list.Value)), Comparer);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private List<string> Shipped(string file)
        {
            return Read(Path.Combine(Settings.ExeFolder, ListsFolder, file));
        }

        private static List<string> Read(string file)
        {
            return File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0).ToList() : new List<string>();
        }

        public bool IsExcluded(SmartEditScans scan, string word)
        {
            return Exclusions.TryGetValue(scan, out var list) && list.Contains(word);
        }

        public void AddToExclusionList(string word, SmartEditScans scan, Project project)
        {
            if (scan == SmartEditScans.Monitered)
            {
                MonitoredWords.RemoveAll(w => w.Equals(word, StringComparison.OrdinalIgnoreCase));
                SaveMonitoredWords();
            }
            else if (Exclusions.ContainsKey(scan))
            {
                Exclusions[scan].Add(word);
                SaveExclusions(scan);
            }
        }

        public void SaveExclusions(SmartEditScans scan)
        {
            GeneralHelper.WriteFile(Exclusions[scan].OrderBy(w => w).ToList(), Path.Combine(Settings.DataFolder, ExclusionFiles[scan]));
        }

        public void SaveMonitoredWords()
        {
            GeneralHelper.WriteFile(MonitoredWords, Path.Combine(Settings.DataFolder, SmartEditConst.MonitoredWordsFile));
        }

        public void SetCaseForNecessaryLists()
        {
            foreach (var scan in Exclusions.Keys.ToList())
            {
                Exclusions[scan] = new HashSet<string>(Exclusions[scan], Comparer);
            }
        }
    }
}
