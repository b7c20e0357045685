/*
 * Counts repeated words, phrases and sentence starters, plus adverbs, homonyms, proper nouns,
 * acronyms and matches against the project's word lists, across a set of paragraphs, and groups
 * sentences by length. Scan is the entry point: it builds case-insensitive counters in _counters
 * for the requested scans and walks each paragraph sentence by sentence. Every word and every run
 * of adjacent words goes through Add. The filtered, sorted counts are then copied into the
 * persistent DataLists exposed by the properties, and the counters exist only while Scan runs.
 * Punctuation checks go to the supplied validator, which is cleared before the walk and finished
 * after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Core.Common;

namespace Core.Engine
{
    public class DocScanner
    {
        /// <summary>
        /// Stop-words left out of the single-word repeat count; CheckWords already skips words of
        /// two letters or fewer, so only longer ones need listing.
        /// </summary>
        private static readonly HashSet<string> CommonWords = new HashSet<string>("the and but for with from was were are been has had have that this then than there what which who whom its his her him she they them their you your our not into onto out off all any".Split(' '));

        /// <summary>
        /// A word is a run of letters, optionally joined by straight or curly apostrophes, so don't
        /// and O’Brien are one match each while hyphens split words.
        /// </summary>
        private static readonly Regex WordRx = new Regex(@"\p{L}+(?:['’]\p{L}+)*");

        /// <summary>
        /// A sentence runs up to and including a run of terminators plus any closing quotes or
        /// brackets, or to the end of the paragraph; a period right after Mr, Mrs, Ms, Dr or St is
        /// absorbed, so "Dr. Lee left." stays one sentence.
        /// </summary>
        private static readonly Regex SentenceRx = new Regex(@"(?:[^.!?…]+|(?<=\b(?:Mr|Mrs|Ms|Dr|St))\.)+(?:[.!?…]+[""”’')]*|$)");

        /// <summary>
        /// One result list per scan kind, created once and refilled by every Scan; scan kinds not
        /// listed here, such as punctuation or sentence length, have no DataList.
        /// </summary>
        private readonly Dictionary<SmartEditScans, DataList> _lists = new[]
        {
            SmartEditScans.Words, SmartEditScans.Phrases, SmartEditScans.Adverbs, SmartEditScans.Monitered, SmartEditScans.Redundancies,
            SmartEditScans.Homonym, SmartEditScans.Cliches, SmartEditScans.SentenceStarter, SmartEditScans.Tags, SmartEditScans.ProperNouns,
            SmartEditScans.Acronyms, SmartEditScans.Profanity, SmartEditScans.Foreign
        }.ToDictionary(s => s, s => new DataList());

        /// <summary>
        /// Per-scan tallies keyed case-insensitively, so Then and then share one entry; only
        /// requested scans get a dictionary, and the field is set to null when Scan ends.
        /// </summary>
        private Dictionary<SmartEditScans, Dictionary<string, CountStruct>> _counters;

        private ProjectFiles _files;

        private HashSet<string> _notAdverbs;

        private HashSet<string> _ignoredNames;

        public DataList WordCounterList => _lists[SmartEditScans.Words];

        public DataList PhraseCounterList => _lists[SmartEditScans.Phrases];

        public DataList AdverbCounterList => _lists[SmartEditScans.Adverbs];

        public DataList MonitoredWordList => _lists[SmartEditScans.Monitered];

        public DataList RedundenciesCounterList => _lists[SmartEditScans.Redundancies];

        public DataList HomonymCounterList => _lists[SmartEditScans.Homonym];

        public DataList ClicheCounterList => _lists[SmartEditScans.Cliches];

        public DataList SentenceStarterCounterList => _lists[SmartEditScans.SentenceStarter];

        public DataList TagCounterList => _lists[SmartEditScans.Tags];

        public DataList ProperNounsList => _lists[SmartEditScans.ProperNouns];

        public DataList AcronymsList => _lists[SmartEditScans.Acronyms];

        public DataList ProfanityCounterList => _lists[SmartEditScans.Profanity];

        public DataList ForeignWordCounterList => _lists[SmartEditScans.Foreign];

        /// <summary>
        /// Filled only when the sentence-length check is requested, and cleared on every Scan.
        /// </summary>
        public List<SentenceLength> SentenceLengths { get; } = new List<SentenceLength>();

        public DataList GetDataList(SmartEditScans scan)
        {
            // Returns null for scan kinds that have no DataList.
            return _lists.TryGetValue(scan, out var list) ? list : null;
        }

        public void FlushFromResults(CountStruct cs, ref List<CountStruct> list)
        {
            list.Remove(cs);
        }

        internal void Scan(IEnumerable<ISmartParagraph> paragraphs, ICollection<SmartEditScans> checks, ProjectFiles files, PunctuationValidator punctuation)
        {
            _files = files;
            // Only requested checks that have a DataList get a counter; Add ignores every other
            // scan kind.
            _counters = checks.Where(_lists.ContainsKey).Distinct().ToDictionary(c => c, c => new Dictionary<string, CountStruct>(StringComparer.OrdinalIgnoreCase));
            var sentences = new List<Sentence>();
            // Each misused-words line may hold several comma-separated words, e.g. "their, there"
            // yields two lowercase entries.
            var homonyms = new HashSet<string>(files.MisusedWords.SelectMany(l => l.Split(',')).Select(w => w.Trim().ToLower()).Where(w => w.Length > 0));
            // List entries are normalised with Key so they compare equal to the lowercase,
            // space-joined keys built in the word-run loop below.
            var listScans = new Dictionary<SmartEditScans, List<string>>
            {
                { SmartEditScans.Monitered, files.MonitoredWords }, { SmartEditScans.Redundancies, files.Redundancies },
                { SmartEditScans.Cliches, files.Cliches }, { SmartEditScans.Tags, files.Tags },
                { SmartEditScans.Profanity, files.Profanity }, { SmartEditScans.Foreign, files.ForeignWords }
            }.Where(l => _counters.ContainsKey(l.Key)).ToDictionary(l => l.Key, l => new HashSet<string>(l.Value.Select(Key)));
            _notAdverbs = new HashSet<string>(files.NotAdverbs, StringComparer.OrdinalIgnoreCase);
            _ignoredNames = new HashSet<string>(files.IgnoredNames, StringComparer.OrdinalIgnoreCase);
            var checkPunctuation = checks.Contains(SmartEditScans.Punctuation);
            var phraseWords = _counters.ContainsKey(SmartEditScans.Phrases) ? files.Settings.MaxPhraseWords : 0;
            // The word-run window must reach both the longest phrase to count and the longest list
            // entry; e.g. MaxPhraseWords 5 and a six-word cliche give 6.
            var longest = Math.Max(phraseWords, listScans.Values.SelectMany(l => l).Select(e => e.Split(' ').Length).DefaultIfEmpty(0).Max());
            punctuation.Clear();

            foreach (var para in paragraphs)
            {
                var text = para.Text ?? string.Empty;
                // Mask keeps the text length, so match indices found in scanText also point into
                // the original text for sentences and fragments.
                var scanText = Mask(text);
                var words = WordRx.Matches(scanText).Cast<Match>().ToList();
                foreach (Match s in SentenceRx.Matches(scanText))
                {
                    // A word belongs to the sentence whose match contains its first character.
                    var sentenceWords = words.Where(w => w.Index >= s.Index && w.Index < s.Index + s.Length).ToList();
                    // Skips matches holding only terminators and sentences whose letters were all
                    // masked out.
                    if (sentenceWords.Count == 0)
                    {
                        continue;
                    }
                    var sentence = new Sentence { Paragraph = para, TheSentence = text.Substring(s.Index, s.Length).Trim(), Words = sentenceWords.Count };
                    sentences.Add(sentence);
                    if (checkPunctuation)
                    {
                        punctuation.Check(sentence, s.Value);
                    }
                    // The key is the lowercase first word, while the fragment keeps its spelling
                    // as written.
                    Add(SmartEditScans.SentenceStarter, sentenceWords[0].Value.ToLower(), para, sentenceWords[0].Value);
                    CheckWords(sentenceWords, scanText, para, homonyms);
                    for (var i = 0; i < sentenceWords.Count; i++)
                    {
                        // Curly apostrophes are straightened so keys match list entries normalised
                        // by Key.
                        var key = sentenceWords[i].Value.ToLower().Replace('’', '\'');
                        for (var n = 1; n <= longest && i + n <= sentenceWords.Count; n++)
                        {
                            var last = sentenceWords[i + n - 1];
                            if (n > 1)
                            {
                                // The text between two adjacent words must be only whitespace or a
                                // single hyphen, and anything else ends the run; so "end, of"
                                // never forms a phrase, while well-known yields the key "well
                                // known".
                                var gap = scanText.Substring(sentenceWords[i + n - 2].Index + sentenceWords[i + n - 2].Length, last.Index - sentenceWords[i + n - 2].Index - sentenceWords[i + n - 2].Length).Trim();
                                if (gap.Length > 0 && gap != "-")
                                {
                                    break;
                                }
                                key += " " + last.Value.ToLower().Replace('’', '\'');
                            }
                            // The fragment comes from the unmasked text and spans from the first
                            // to the last word of the run, keeping original case and punctuation.
                            var fragment = text.Substring(sentenceWords[i].Index, last.Index + last.Length - sentenceWords[i].Index);
                            // When phrase counting is off, phraseWords is 0 and this range is
                            // empty.
                            if (n >= files.Settings.MinPhraseWords && n <= phraseWords)
                            {
                                Add(SmartEditScans.Phrases, key, para, fragment);
                            }
                            foreach (var list in listScans)
                            {
                                if (list.Value.Contains(key))
                                {
                                    Add(list.Key, key, para, fragment);
                                }
                            }
                        }
                    }
                }
            }

            foreach (var list in _lists)
            {
                list.Value.Clear();
                if (_counters.TryGetValue(list.Key, out var counter))
                {
                    // Repeat-based scans need MinRepeats hits; list matches such as cliches or
                    // profanity are reported from their first hit.
                    var min = list.Key == SmartEditScans.Words || list.Key == SmartEditScans.Phrases || list.Key == SmartEditScans.SentenceStarter ? files.Settings.MinRepeats : 1;
                    // Highest count first, with ties ordered by key.
                    list.Value.AddRange(counter.Values.Where(c => c.Count >= min).OrderByDescending(c => c.Count).ThenBy(c => c.Word1));
                }
            }
            // Maps every shorter sub-phrase, at least MinPhraseWords long, of each reported phrase
            // to the highest count of any phrase containing it.
            var covered = new Dictionary<string, int>();
            foreach (var phrase in PhraseCounterList)
            {
                var words = phrase.Word1.Split(' ');
                for (var n = files.Settings.MinPhraseWords; n < words.Length; n++)
                {
                    for (var i = 0; i + n <= words.Length; i++)
                    {
                        var key = string.Join(" ", words, i, n);
                        covered[key] = Math.Max(phrase.Count, covered.TryGetValue(key, out var c) ? c : 0);
                    }
                }
            }
            // A phrase is dropped when a longer reported phrase containing it has at least the
            // same count; e.g. "at the end" three times removes "the end" three times but keeps
            // "the end" five times.
            PhraseCounterList.RemoveAll(p => covered.TryGetValue(p.Word1, out var c) && c >= p.Count);
            _counters = null;

            SentenceLengths.Clear();
            if (checks.Contains(SmartEditScans.SentenceLength))
            {
                // Buckets of ten words: (Words - 1) / 10 gives 0 for 1-10 words and 2 for 25
                // words, and anything over 40 is capped at 4; longest buckets come first and only
                // buckets holding sentences appear.
                foreach (var group in sentences.GroupBy(s => Math.Min((s.Words - 1) / 10, 4)).OrderByDescending(g => g.Key))
                {
                    var length = new SentenceLength { Length = group.Key == 4 ? "Over 40 words" : $"{group.Key * 10 + 1} - {group.Key * 10 + 10} words" };
                    length.Sentences.AddRange(group.OrderByDescending(s => s.Words));
                    SentenceLengths.Add(length);
                }
            }
            punctuation.Finish();
        }

        /// <summary>
        /// Applies the single-word scans to one sentence; k is the word's position, used to ignore
        /// capitals on the sentence's first word.
        /// </summary>
        private void CheckWords(List<Match> sentenceWords, string scanText, ISmartParagraph para, HashSet<string> homonyms)
        {
            for (var k = 0; k < sentenceWords.Count; k++)
            {
                var word = sentenceWords[k].Value;
                var lower = word.ToLower();
                if (lower.Length > 2 && !CommonWords.Contains(lower))
                {
                    Add(SmartEditScans.Words, lower, para, word);
                }
                // Words of five or more letters ending in ly count as adverbs unless listed in the
                // not-adverbs set, which matches case-insensitively.
                if (lower.Length > 4 && lower.EndsWith("ly") && !_notAdverbs.Contains(word))
                {
                    Add(SmartEditScans.Adverbs, lower, para, word);
                }
                if (homonyms.Contains(lower))
                {
                    Add(SmartEditScans.Homonym, lower, para, word);
                }
                // At least two characters, all upper case, counts as an acronym; an apostrophe
                // fails char.IsUpper, so DON'T is not one.
                if (word.Length > 1 && word.All(char.IsUpper))
                {
                    Add(SmartEditScans.Acronyms, word, para, word);
                }
                else if (k > 0 && char.IsUpper(word[0]) && word.Skip(1).Any(char.IsLower) && !word.StartsWith("I'") && !word.StartsWith("I’")
                         && "\"“‘(".IndexOf(scanText[sentenceWords[k].Index - 1]) < 0
                         && !_ignoredNames.Contains(word))
                {
                    // Reached for capitalised words with a lowercase letter after the first that
                    // are not first in the sentence, not an I' contraction, not ignored and not
                    // right after an opening quote or bracket; k > 0 guarantees a character
                    // precedes the word.
                    Add(SmartEditScans.ProperNouns, word, para, word);
                }
            }
        }

        /// <summary>
        /// Records one occurrence with its paragraph and fragment, and does nothing for unrequested
        /// scans or keys the project files exclude; the first key seen becomes Word1, so a
        /// case-insensitive entry keeps its first spelling.
        /// </summary>
        private void Add(SmartEditScans scan, string key, ISmartParagraph para, string fragment)
        {
            if (!_counters.TryGetValue(scan, out var counter) || _files.IsExcluded(scan, key))
            {
                return;
            }
            if (!counter.TryGetValue(key, out var cs))
            {
                counter[key] = cs = new CountStruct { Word1 = key };
            }
            cs.ParagraphList.Add(new ParagraphInfo { Paragraph = para, Fragment = fragment });
        }

        /// <summary>
        /// Normalises a list entry the same way as scanned keys: lowercase, straight apostrophes,
        /// words joined by single spaces and punctuation dropped; e.g. "At the end, of" becomes "at
        /// the end of".
        /// </summary>
        private static string Key(string entry)
        {
            return string.Join(" ", WordRx.Matches(entry.ToLower().Replace('’', '\'')).Cast<Match>().Select(m => m.Value));
        }

        /// <summary>
        /// Returns the text unchanged when prose and dialog are both included; otherwise replaces
        /// characters of the excluded kind with '\0', which WordRx never matches, keeping the
        /// length the same.
        /// </summary>
        private static string Mask(string text)
        {
            if (Config.IncludeProse && Config.IncludeDialog)
            {
                return text;
            }
            var chars = text.ToCharArray();
            var inQuote = false;
            for (var i = 0; i < chars.Length; i++)
            {
                if (chars[i] == '"' || chars[i] == '“' || chars[i] == '”')
                {
                    // A “ opens and a ” closes a quote, while a straight quote toggles, e.g. in He
                    // said "go" now only go is dialog; quote marks themselves are never masked.
                    inQuote = chars[i] == '“' || (chars[i] == '"' && !inQuote);
                }
                else if (inQuote ? !Config.IncludeDialog : !Config.IncludeProse)
                {
                    chars[i] = '\0';
                }
            }
            return new string(chars);
        }
    }
}
