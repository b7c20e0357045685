/*
 * Runs the SmartEdit scans over a two-scene manuscript written as RTF files in a temporary folder
 * and checks what each scan finds and where. The constructor writes a monitored-words list, saves
 * any existing trial file and starts a new trial, because ScanObject.Scan refuses to run once the
 * trial is over. Dispose restores the trial file, resets the prose and dialogue switches and
 * deletes the folder. Each Scan builds a fresh ProjectFiles, so exclusions are seen by later
 * scans. Results are traced to a scene name and paragraph index through DevExpressParagraph.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core.Common;
using Core.Common.Settings;
using Core.Engine;
using DevExpress.XtraRichEdit;
using Xunit;

namespace Scribbler.Tests
{
    public class SmartEditTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own folder and data
        /// files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "smartedit-" + Guid.NewGuid().ToString("N"));
        private readonly string _savedTrial;
        private readonly List<ISmartParagraph> _paragraphs;

        public SmartEditTests()
        {
            Directory.CreateDirectory(_folder);
            // The list holds only wombat, which the monitored-words case expects in Scene 2,
            // paragraph 1.
            File.WriteAllText(Path.Combine(_folder, SmartEditConst.MonitoredWordsFile), "wombat\n");
            // The real trial file contents, or null if there is none, are kept for Dispose.
            // Deleting the file lets SetupNewTrial start clean; File.Delete does not throw when
            // the file is absent.
            _savedTrial = File.Exists(UserHelper.TrialFile) ? File.ReadAllText(UserHelper.TrialFile) : null;
            File.Delete(UserHelper.TrialFile);
            UserHelper.SetupNewTrial();
            // Scene 1 paragraphs are indices 0 to 3 and Scene 2 paragraphs are 0 to 2. The last
            // Scene 2 paragraph is a single 46-word sentence for the length check.
            _paragraphs = Scene("Scene 1",
                    "Mary walked slowly to the old harbour. Mary walked slowly past the boats.",
                    "She gave Tom a free gift at the market in Lisbon.",
                    "“Their boat is over there,” he said.",
                    "The NASA report was, at the end of the day, a piece of cake.")
                .Concat(Scene("Scene 2",
                    "\"Damn it,\" Tom whispered, \"this is déjà vu.\"",
                    "The weather was bad. The rain was cold. He saw a strange animal: a wombat.",
                    "It was a long and winding road that went on and on through the hills and valleys and forests and fields and towns and villages until at last it came to the sea where the waves rolled in and out all day and all night long."))
                .ToList();
        }

        public void Dispose()
        {
            // Both switches are static and one test clears them, so both are turned back on for
            // the next test.
            Config.IncludeProse = Config.IncludeDialog = true;
            if (_savedTrial == null)
            {
                File.Delete(UserHelper.TrialFile);
            }
            else
            {
                File.WriteAllText(UserHelper.TrialFile, _savedTrial);
            }
            Directory.Delete(_folder, true);
        }

        private List<ISmartParagraph> Scene(string name, params string[] paragraphs)
        {
            var file = Path.Combine(_folder, name + ".rtf");
            var body = string.Join(@"\par ", paragraphs.Select(p => string.Concat(p.Select(c => c > 127 ? $@"\u{(int)c}?" : c.ToString()))));
            File.WriteAllText(file, @"{\rtf1\ansi " + body + "}");
            var server = new RichEditDocumentServer();
            server.LoadDocument(file);
            // The scene name passed here becomes each paragraph's DataItem, which AssertAt
            // compares against.
            return DevExpressParagraph.FromDocument(server.Document, name);
        }

        private ProjectFiles Files()
        {
            var files = new ProjectFiles();
            // DataFolder points at the temp folder, so the monitored words and any exclusions come
            // from this test's own files.
            files.Setup(new EngineSettings { ExeFolder = AppDomain.CurrentDomain.BaseDirectory, DataFolder = _folder });
            files.LoadFiles(true);
            return files;
        }

        private ScanObject Scan(params SmartEditScans[] checks)
        {
            var scan = new ScanObject();
            // Scan returns false when SmartEdit may not run, so asserting true also confirms the
            // trial started in the constructor.
            Assert.True(scan.Scan(_paragraphs, checks, Files()));
            return scan;
        }

        private static void AssertAt(ISmartParagraph paragraph, string scene, int index)
        {
            var para = Assert.IsType<DevExpressParagraph>(paragraph);
            Assert.Equal(scene, para.DataItem);
            Assert.Equal(index, para.Paragraph.Index);
        }

        [Theory]
        [InlineData(SmartEditScans.Words, "walked", "walked", "Scene 1", 0)]
        [InlineData(SmartEditScans.Phrases, "mary walked slowly", "Mary walked slowly", "Scene 1", 0)]
        [InlineData(SmartEditScans.Adverbs, "slowly", "slowly", "Scene 1", 0)]
        [InlineData(SmartEditScans.Monitered, "wombat", "wombat", "Scene 2", 1)]
        [InlineData(SmartEditScans.Homonym, "their", "Their", "Scene 1", 2)]
        [InlineData(SmartEditScans.SentenceStarter, "mary", "Mary", "Scene 1", 0)]
        [InlineData(SmartEditScans.ProperNouns, "Lisbon", "Lisbon", "Scene 1", 1)]
        [InlineData(SmartEditScans.Acronyms, "NASA", "NASA", "Scene 1", 3)]
        public void WordCheckFindsItsWordInTheRightParagraph(SmartEditScans check, string word, string fragment, string scene, int index)
        {
            var found = Scan(check).DocScanner.GetDataList(check).SingleOrDefault(c => c.Word1 == word);
            Assert.NotNull(found);
            Assert.Equal(fragment, found.ParagraphList[0].Fragment);
            AssertAt(found.ParagraphList[0].Paragraph, scene, index);
        }

        [Fact]
        public void SentenceLengthAndPunctuationPointAtTheirSentences()
        {
            var scan = Scan(SmartEditScans.SentenceLength, SmartEditScans.Punctuation);
            // The first SentenceLengths bucket is the longest, and only the 46-word Scene 2
            // sentence falls in it.
            var longest = scan.DocScanner.SentenceLengths[0];
            Assert.Equal("Over 40 words", longest.Length);
            AssertAt(Assert.Single(longest.Sentences).Paragraph, "Scene 2", 2);
            var results = scan.PuncValidator.PunctuationResultsList;
            AssertAt(results.Single(r => r.Property == DocumentProperties.CurlyQuotes).GetResultsList().Single().Paragraph, "Scene 1", 2);
            var straight = results.Single(r => r.Property == DocumentProperties.StraightQuotes).GetResultsList();
            // The first Scene 2 paragraph holds the only straight quotes, so every straight-quote
            // hit must point there.
            Assert.All(straight, p => AssertAt(p.Paragraph, "Scene 2", 0));
            Assert.Contains("wombat", results.Single(r => r.Property == DocumentProperties.Colon).GetResultsList().Single().Sentence.TheSentence);
        }

        [Fact]
        public void ProseAndDialogueOnlyScansSplitTheText()
        {
            // With dialogue off, the tag whispered is found but the profanity and their, both
            // inside quotes, are not. With prose off this reverses, and their and there both come
            // from the quoted line in Scene 1.
            Config.IncludeDialog = false;
            var prose = Scan(SmartEditScans.Tags, SmartEditScans.Profanity, SmartEditScans.Homonym).DocScanner;
            Config.IncludeDialog = true;
            Config.IncludeProse = false;
            var dialogue = Scan(SmartEditScans.Tags, SmartEditScans.Profanity, SmartEditScans.Homonym).DocScanner;
            Assert.Contains(prose.TagCounterList, c => c.Word1 == "whispered");
            Assert.Empty(prose.ProfanityCounterList);
            Assert.DoesNotContain(prose.HomonymCounterList, c => c.Word1 == "their");
            Assert.Empty(dialogue.TagCounterList);
            Assert.Contains(dialogue.ProfanityCounterList, c => c.Word1 == "damn");
            Assert.Equal(new[] { "their", "there" }, dialogue.HomonymCounterList.Select(c => c.Word1).OrderBy(w => w));
        }

        [Fact]
        public void ExcludedWordIsGoneFromResultsAndNextScan()
        {
            var files = Files();
            var scan = new ScanObject();
            scan.Scan(_paragraphs, new[] { SmartEditScans.Adverbs }, files);
            List<CountStruct> list = scan.DocScanner.AdverbCounterList;
            var slowly = list.Single(c => c.Word1 == "slowly");
            // The exclusion must outlast this ProjectFiles instance, since the follow-up Scan
            // builds and loads a new one. FlushFromResults removes the entry from the current
            // results through the ref list.
            files.AddToExclusionList(slowly.Word1, SmartEditScans.Adverbs, null);
            scan.DocScanner.FlushFromResults(slowly, ref list);
            Assert.DoesNotContain(scan.DocScanner.AdverbCounterList, c => c.Word1 == "slowly");
            Assert.DoesNotContain(Scan(SmartEditScans.Adverbs).DocScanner.AdverbCounterList, c => c.Word1 == "slowly");
        }

        [Fact]
        public void LicenceKeyIsNotAcceptedWithoutTheService()
        {
            // Here the key is refused with a non-empty message, and the parameterless overload
            // then leaves ValidLicense false.
            Assert.False(UserHelper.ValidateLicense(SmartEditConst.SewExtensionKey1, out var message));
            Assert.False(string.IsNullOrEmpty(message));
            UserHelper.ValidateLicense();
            Assert.False(UserHelper.ValidLicense);
        }

        [Fact]
        public void TrialGateRefusesAfterTheTrialHasPassed()
        {
            Assert.True(UserHelper.TrialStarted);
            Assert.True(UserHelper.CanRunSmartEdit(out _));
            // Writes a round-trip timestamp one day past the trial length, so TrialOver is true
            // and the same gate makes Scan return false.
            File.WriteAllText(UserHelper.TrialFile, DateTime.UtcNow.AddDays(-SmartEditConst.SewTrialDays - 1).ToString("o"));
            Assert.True(UserHelper.TrialOver);
            Assert.False(UserHelper.CanRunSmartEdit(out var message));
            Assert.Contains("trial has ended", message);
            Assert.False(new ScanObject().Scan(_paragraphs, new[] { SmartEditScans.Words }, Files()));
        }
    }
}
