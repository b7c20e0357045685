/*
 * Drives BookService end to end against real project folders on disk. Each test builds a project
 * in a fresh temp folder, then checks it two ways: through the service, and by reading the files
 * back with a DevExpress RichEditDocumentServer. The tests reach the current project's folders and
 * connection string through the shared Book.GetInstance(), after NewProject, OpenBook or SetBook
 * has pointed it at a book. Per-user files are changed while a test runs and must be put back
 * afterwards. The recent-books list is saved in the constructor and restored in Dispose; other
 * per-user files and folders are moved aside with Preserve.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using AtomicBiz;
using AtomicBiz.View_Models;
using AtomicDb;
using AtomicDb.Data_Models;
using AtomicService.Implementation;
using AtomicService.Interface;
using AtomicService.Packages;
using Core.Common;
using DevExpress.XtraRichEdit;
using DevExpress.XtraSpellChecker;
using Scribbler.Code.Interfaces;
using Xunit;

namespace Scribbler.Tests
{
    using DocumentFormat = DevExpress.XtraRichEdit.DocumentFormat;

    /// <summary>
    /// Guards AutoMapperConfiguration.Initialise so that it runs once per process, even when xunit
    /// builds several test classes in parallel. The lock makes the check of _mapped and the set of
    /// _mapped one step.
    /// </summary>
    public static class ServiceTestSetup
    {
        private static readonly object Lock = new object();
        private static bool _mapped;

        public static void Mapping()
        {
            lock (Lock)
            {
                if (!_mapped)
                {
                    AutoMapperConfiguration.Initialise();
                    _mapped = true;
                }
            }
        }
    }

    /// <summary>
    /// xunit creates a new instance for every test, so each test gets its own BookService and
    /// folder list, and Dispose runs after each test.
    /// </summary>
    public class BookServiceTests : IDisposable
    {
        private readonly List<string> _folders = new List<string>();
        private readonly BookService _service = new BookService();
        /// <summary>
        /// The per-user list that the service's recent-book calls write. Its bytes are kept so that
        /// Dispose can undo whatever a test did to it.
        /// </summary>
        private readonly string _recentFile = Path.Combine(GeneralHelper.GetOsFolder(OsFolders.AppDataAs), AtomicConst.RecentBooksList);
        private readonly byte[] _recent;

        public BookServiceTests()
        {
            ServiceTestSetup.Mapping();
            // A null here means no list existed before the test, so Dispose deletes any list the
            // test created instead of writing one back.
            _recent = File.Exists(_recentFile) ? File.ReadAllBytes(_recentFile) : null;
        }

        public void Dispose()
        {
            // The lock is removed before the folders are deleted, so the project is released
            // first.
            _service.DeleteLockFile();
            // Deletes, recursively, every folder handed out by Temp: project folders as well as
            // source, backup and restore folders.
            _folders.ForEach(f => Directory.Delete(f, true));
            if (_recent != null)
            {
                File.WriteAllBytes(_recentFile, _recent);
            }
            else
            {
                File.Delete(_recentFile);
            }
        }

        private string Temp()
        {
            // The folder name is "bst" plus the first 8 hex digits of a new GUID, giving something
            // like bst1a2b3c4d under the temp path. FullName returns the absolute path.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "bst" + Guid.NewGuid().ToString("N").Substring(0, 8))).FullName;
            _folders.Add(folder);
            return folder;
        }

        /// <summary>
        /// Creates a book in a fresh folder and requires that no messages come back. It then opens
        /// the book through the atomic file inside that folder and returns the loaded view model.
        /// From then on, Book.GetInstance() refers to this project.
        /// </summary>
        private ScribblerViewModel NewProject(string name = "Test Book")
        {
            var folder = Temp();
            Assert.Empty(_service.CreateBook(folder, name).Messages);
            Assert.True(_service.OpenBook(Path.Combine(folder, AtomicConst.AtomicFolderFile)));
            return _service.GetProjectData();
        }

        private static string Load(string file, DocumentFormat format = DocumentFormat.Rtf)
        {
            using (var server = new RichEditDocumentServer())
            {
                server.LoadDocument(file, format);
                return server.Text;
            }
        }

        /// <summary>
        /// Writes plain text as a new document, RTF unless another format is given, overwriting any
        /// file already at that path (such as the empty scene file the service created).
        /// </summary>
        private static void Save(string file, string text, DocumentFormat format = DocumentFormat.Rtf)
        {
            using (var server = new RichEditDocumentServer())
            {
                server.CreateNewDocument();
                server.Text = text;
                server.SaveDocument(file, format);
            }
        }

        /// <summary>
        /// The root is the item with ParentId 0. The new item's position is the current tree count,
        /// which puts it after the existing items: with only the root present, it gets position 1.
        /// The item is added to the caller's list so that later calls and asserts see it, and then
        /// its text is written into the file the service names for it.
        /// </summary>
        private TreeItemViewModel Scene(List<TreeItemViewModel> tree, string name, string text, ItemType type = ItemType.Scene)
        {
            var root = tree.First(i => i.ParentId == 0);
            var item = type == ItemType.Scene ? _service.CreateDocument(root.ItemSection, name, root.ID, tree.Count) : _service.CreateNote(root.ItemSection, name, root.ID, tree.Count);
            tree.Add(item);
            Save(_service.GetFileName(item), text);
            return item;
        }

        private static void Move(bool isFile, string from, string to)
        {
            if (isFile)
            {
                File.Move(from, to);
            }
            else
            {
                Directory.Move(from, to);
            }
        }

        /// <summary>
        /// Moves an existing file or folder to path + ".testsave" and runs the action. Afterwards
        /// it clears whatever the action left at the path and moves the original back. If nothing
        /// existed before, the path simply ends up cleared. Because cleanup is in finally, the
        /// original comes back even when an assertion in the action fails.
        /// </summary>
        private static void Preserve(string file, System.Action action)
        {
            var saved = file + ".testsave";
            var isFile = File.Exists(file);
            var existed = isFile || Directory.Exists(file);
            if (existed)
            {
                Move(isFile, file, saved);
            }
            try
            {
                action();
            }
            finally
            {
                // Both kinds of leftover are removed, because the action may have created a folder
                // or a file at the path. File.Delete does not throw when the file is absent.
                if (Directory.Exists(file))
                {
                    Directory.Delete(file, true);
                }
                File.Delete(file);
                if (existed)
                {
                    Move(isFile, saved, file);
                }
            }
        }

        /// <summary>
        /// Checks the following: the lock is seen by this service and by a second instance given
        /// the atomic file path; section names come from each tree's Book-typed root; defaults add
        /// a scene with a real file; deleting the lock file unlocks the book.
        /// </summary>
        [Fact]
        public void CreateOpenLockAndSectionRoots()
        {
            var data = NewProject("My Novel");
            var folder = Book.GetInstance().BookFolder;
            Assert.True(_service.IsBookLocked(folder));
            Assert.True(new BookService().IsBookLocked(Path.Combine(folder, AtomicConst.AtomicFolderFile), true));
            Assert.Equal("My Novel", data.BookName);
            // Single throws unless each tree has exactly one root of type Book. The joined
            // sections must read Book, Fragments, Research in that order.
            Assert.Equal("Book Fragments Research",
                string.Join(" ", new[] { data.ContentTree, data.FragmentsTree, data.ResearchTree }.Select(t => t.Single(i => i.ParentId == 0 && i.ItemType == ItemType.Book).ItemSection)));
            _service.CreateDefaultsForNewBook();
            Assert.Contains(_service.GetProjectData().ContentTree, i => i.ItemType == ItemType.Scene && File.Exists(_service.GetFileName(i)));
            _service.DeleteLockFile();
            Assert.False(_service.IsBookLocked(folder));
        }

        /// <summary>
        /// Builds a version 1.0 project by hand: SetBook points the shared Book at an empty temp
        /// folder, CreateDb makes the database, and the atomic file is given only a book name. The
        /// first check must upgrade it to 4.3, a second check must report no change, and raising
        /// the stored version to 5.0 must be refused.
        /// </summary>
        [Fact]
        public void VersionOneIsUpgradedNewerRefusedCurrentUnchanged()
        {
            var folder = Temp();
            Book.GetInstance().SetBook(folder);
            new CreateDb { ConnectionString = Book.GetInstance().ConnectionString }.Create("Old");
            File.WriteAllText(Book.GetInstance().AtomicFile, "BookName=Old");
            Assert.Equal(1.0, _service.GetDbBookVersion());
            Assert.Equal(VersionStatus.MajorVersionUpdated, _service.DoBookVersionCheckAndUpdate(folder));
            Assert.Equal(4.3, _service.GetDbBookVersion());
            var tables = new BookDb { ConnectionString = Book.GetInstance().ConnectionString }.Query("SELECT name FROM sqlite_master WHERE type = 'table'", r => r.GetString(0));
            // Subset takes the expected superset first, so all three names must be among the
            // database's tables; other tables are allowed.
            Assert.Subset(new HashSet<string>(tables), new HashSet<string> { "ResearchTree", "Bookmarks", "WorkStats" });
            // After the upgrade, the research section holds exactly one item.
            Assert.Single(_service.GetAllItems(ItemSection.Research));
            Assert.Equal(VersionStatus.NoChange, _service.DoBookVersionCheckAndUpdate(folder));
            new BookDb { ConnectionString = Book.GetInstance().ConnectionString }.SetMeta(MetaValues.CurrentAtomicVersion, "5.0");
            Assert.Equal(VersionStatus.DbMajorVersionHigherThanSoftware, _service.DoBookVersionCheckAndUpdate(folder));
        }

        [Fact]
        public void TreeItemsCreateRenameMoveDeleteAndKeepPositions()
        {
            var data = NewProject();
            var root = data.ContentTree[0];
            var folder = _service.CreateFolder(ItemSection.Book, "Part", root.ID, 0);
            var scene = _service.CreateDocument(ItemSection.Book, "New scene", folder.ID, 0);
            var note = _service.CreateNote(ItemSection.Book, "New note", folder.ID, 1);
            data.ContentTree.AddRange(new[] { folder, scene, note });
            Assert.True(_service.RenameItem(scene.ID, "Opening"));
            Assert.True(_service.ChangeParent(note.ID, root.ID, ItemSection.Book));
            var reloaded = _service.GetAllItems(ItemSection.Book);
            Assert.Equal("Opening", reloaded.Single(i => i.ID == scene.ID).Caption);
            Assert.Equal(root.ID, reloaded.Single(i => i.ID == note.ID).ParentId);
            // ChangeParent is only checked against the database here. The in-memory note is
            // updated by hand so that the list passed to later calls agrees with the database.
            note.ParentId = root.ID;

            var fragRoot = data.FragmentsTree[0];
            // Moving the folder carries its child scene along: Fragments then holds the folder and
            // the scene besides its root, and Book keeps only the root and the note. IDs are
            // sorted because the order of returned items is not asserted.
            Assert.True(_service.MoveToNewSection(folder.ID, fragRoot.ID, data.ContentTree, data.FragmentsTree, ItemSection.Fragments));
            Assert.Equal(new[] { folder.ID, scene.ID }, _service.GetAllItems(ItemSection.Fragments).Where(i => i.ParentId != 0).Select(i => i.ID).OrderBy(i => i));
            Assert.Equal(new[] { root.ID, note.ID }, _service.GetAllItems(ItemSection.Book).Select(i => i.ID));
            // Moving back must also update the ItemSection of the scene object in the passed
            // lists, and Book again holds four items: root, note, folder and scene.
            Assert.True(_service.MoveToNewSection(folder.ID, root.ID, data.FragmentsTree, data.ContentTree, ItemSection.Book));
            Assert.Equal(ItemSection.Book, scene.ItemSection);
            Assert.Equal(4, _service.GetAllItems(ItemSection.Book).Count);

            // Positions and the open flag are changed only in memory. UpdateDisplayTreeData has to
            // write them, and the reload then lists the root's children by position: note at 0,
            // folder at 1.
            folder.TreePosition = 1;
            note.TreePosition = 0;
            folder.TreeOpen = false;
            _service.UpdateDisplayTreeData(data.ContentTree, ItemSection.Book);
            var saved = _service.GetAllItems(ItemSection.Book);
            Assert.Equal(new[] { note.ID, folder.ID }, saved.Where(i => i.ParentId == root.ID).Select(i => i.ID));
            Assert.False(saved.Single(i => i.ID == folder.ID).TreeOpen);

            // Deleting the folder removes it and its child scene from the in-memory list and from
            // the database, and both show up among the trashed items.
            Assert.Equal(new[] { scene.ID }, _service.GetChildItems(folder, data.ContentTree).Select(i => i.ID));
            Assert.True(_service.DeleteItem(folder, data.ContentTree));
            Assert.Equal(new[] { root.ID, note.ID }, data.ContentTree.Select(i => i.ID));
            Assert.Equal(new[] { root.ID, note.ID }, _service.GetAllItems(ItemSection.Book).Select(i => i.ID));
            Assert.Equal(new[] { folder.ID, scene.ID }, _service.GetTrashedItems().Select(i => i.ID).OrderBy(i => i));
        }

        /// <summary>
        /// A new scene's file starts out holding no text. After Save, the item reloaded from the
        /// database must resolve to the same file. Scene files must lie under DocumentsFolder and
        /// note files under NotesFolder.
        /// </summary>
        [Fact]
        public void SceneContentsLoadAndSaveThroughItsFile()
        {
            var data = NewProject();
            var scene = _service.CreateDocument(ItemSection.Book, "Scene", data.ContentTree[0].ID, 0);
            var file = _service.GetFileName(scene);
            Assert.Equal("", Load(file).Trim());
            Save(file, "It was a dark night.");
            Assert.Equal("It was a dark night.", Load(_service.GetFileName(_service.GetAllItems(ItemSection.Book).Single(i => i.ID == scene.ID))).Trim());
            Assert.StartsWith(Book.GetInstance().DocumentsFolder, file);
            Assert.True(_service.UpdateFileModifiedDate(scene.ID));
            Assert.StartsWith(Book.GetInstance().NotesFolder, _service.GetFileName(_service.CreateNote(ItemSection.Book, "Note", data.ContentTree[0].ID, 1)));
        }

        [Fact]
        public void ResearchFilesAndBookmarksOpenOutside()
        {
            var data = NewProject();
            var root = data.ResearchTree[0];
            var source = Temp();
            File.WriteAllBytes(Path.Combine(source, "map.png"), new byte[] { 137, 80, 78, 71 });
            File.WriteAllText(Path.Combine(source, "notes.pdf"), "%PDF-1.4");
            // The expected item types differ per file: Image for the .png and File for the .pdf,
            // whose extension is stored. The file's content must be copied into the project.
            var image = _service.AddFile(ItemSection.Research, root.ID, 0, Path.Combine(source, "map.png"));
            var pdf = _service.AddFile(ItemSection.Research, root.ID, 1, Path.Combine(source, "notes.pdf"));
            Assert.Equal(ItemType.Image, image.ItemType);
            Assert.Equal(ItemType.File, pdf.ItemType);
            Assert.Equal(".pdf", _service.GetAllItems(ItemSection.Research).Single(i => i.ID == pdf.ID).FileExtension);
            Assert.Equal("%PDF-1.4", File.ReadAllText(_service.GetFileName(pdf)));
            // A source file that does not exist gives null and must leave no item behind.
            Assert.Null(_service.AddFile(ItemSection.Research, root.ID, 2, Path.Combine(source, "missing.pdf")));
            Assert.DoesNotContain(_service.GetAllItems(ItemSection.Research), i => i.Caption == "missing");

            var mark = _service.AddBookMark(ItemSection.Research, "Site", root.ID, 2, "https://one.example/");
            Assert.Equal(ItemType.BookmarkExt, mark.ItemType);
            Assert.Equal("https://one.example/", _service.GetBookmark(mark.ID));
            Assert.True(_service.ChangeBookmarkUrl(mark.ID, "https://two.example/"));
            Assert.Equal("https://two.example/", _service.GetBookmark(mark.ID));

            // The test expects the service to launch xdg-open found through PATH. This fake
            // script, put first on PATH and made executable with chmod, appends each argument it
            // gets to opened.txt, so no real viewer starts.
            var bin = Temp();
            var output = Path.Combine(bin, "opened.txt");
            File.WriteAllText(Path.Combine(bin, "xdg-open"), $"#!/bin/sh\necho \"$1\" >> {output}\n");
            System.Diagnostics.Process.Start("chmod", $"+x {bin}/xdg-open").WaitForExit();
            var path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            try
            {
                Assert.True(_service.OpenExternalFile(pdf));
                Assert.True(_service.OpenExternalBookmark(mark));
                // Launching returns before the script has run, so the test polls up to 50 times at
                // 100 ms, about 5 s, until both lines are present.
                for (var i = 0; i < 50 && (!File.Exists(output) || File.ReadAllLines(output).Length < 2); i++)
                {
                    Thread.Sleep(100);
                }
                // The two lines can arrive in either order. Sorting by length puts the short URL
                // before the longer file path under the temp folder.
                Assert.Equal(new[] { "https://two.example/", _service.GetFileName(pdf) }, File.ReadAllLines(output).OrderBy(l => l.Length));
            }
            finally
            {
                // PATH is restored in finally, so a failed assertion cannot leave the fake script
                // in front for later tests.
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void ImportExportAndSaveAsInEachFormat()
        {
            var data = NewProject();
            var source = Temp();
            // Only .docx is listed, so both loops run once. The second argument is the format used
            // to write and read the file.
            var formats = new Dictionary<string, DocumentFormat> { { ".docx", DocumentFormat.OpenXml } };
            foreach (var format in formats)
            {
                var file = Path.Combine(source, "chapter" + format.Key);
                Save(file, "Imported from " + format.Key, format.Value);
                var item = _service.ImportDocument(ItemSection.Book, file, data.ContentTree[0].ID);
                Assert.Equal(ItemType.Scene, item.ItemType);
                Assert.Equal("Imported from " + format.Key, Load(_service.GetFileName(item)).Trim());
            }
            Assert.Null(_service.ImportDocument(ItemSection.Book, Path.Combine(source, "missing.docx"), data.ContentTree[0].ID));

            // The text doubles as the scene name. The three scenes follow the root at positions 1,
            // 2 and 3.
            var scenes = new[] { "First scene.", "Second scene.", "Third scene." }.Select(t => Scene(data.ContentTree, t, t)).ToList();
            foreach (var format in formats)
            {
                var export = Path.Combine(source, "book" + format.Key);
                Assert.True(_service.SingleDocumentExport(export, scenes));
                var text = Load(export, format.Value);
                // The export must keep the list's order: First before Second before Third. On
                // failure, the message shows the whole exported text.
                Assert.True(text.IndexOf("First") < text.IndexOf("Second") && text.IndexOf("Second") < text.IndexOf("Third"), format.Key + ": " + text);

                var single = Path.Combine(source, "one" + format.Key);
                Assert.True(_service.SaveAs(single, scenes[1]));
                Assert.Equal("Second scene.", Load(single, format.Value).Trim());
            }
        }

        [Fact]
        public void BackupRestoresFilesAndDatabase()
        {
            var data = NewProject();
            Scene(data.ContentTree, "Kept", "Words worth keeping.");
            var backups = Temp();
            var zip = _service.BackupTo(backups, false);
            Assert.True(File.Exists(zip));
            // Passing true must produce a file whose name contains " auto ", and database copies
            // named DbName.* must appear in the project's BackupsFolder.
            var auto = _service.BackupTo(backups, true);
            Assert.Contains(" auto ", Path.GetFileName(auto));
            Assert.NotEmpty(Directory.GetFiles(Book.GetInstance().BackupsFolder, AtomicConst.DbName + ".*"));

            // Extracting the zip into an empty folder and opening it with a second service shows
            // that the zip alone is enough to reopen the project with the scene's text.
            var restored = Temp();
            ZipFile.ExtractToDirectory(zip, restored);
            var other = new BookService();
            Assert.True(other.OpenBook(restored));
            var scene = other.GetProjectData().ContentTree.Single(i => i.Caption == "Kept");
            Assert.Equal("Words worth keeping.", Load(other.GetFileName(scene)).Trim());
            // The second service holds its own lock, which Dispose would not release, since
            // Dispose only calls DeleteLockFile on _service.
            other.DeleteLockFile();
        }

        /// <summary>
        /// Collects search results. Stop is passed to PerformSearch by ref, so a change made here
        /// is seen through that reference. Setting StopAtFirst makes the first result set Stop to
        /// true.
        /// </summary>
        private class SearchView : IProgressView
        {
            public readonly List<SearchItemViewModel> Results = new List<SearchItemViewModel>();
            public bool Stop;
            public bool StopAtFirst;

            public void SearchProgress()
            {
            }

            public void SearchResult(SearchItemViewModel result)
            {
                Results.Add(result);
                Stop = StopAtFirst;
            }
        }

        /// <summary>
        /// The scene holds two hits, and the fragment and the research note one each. Results must
        /// come in section order: Book, Book, Fragments, Research. The research text "Lantern" is
        /// matched by the lower-case term, so the match ignores case.
        /// </summary>
        [Fact]
        public void SearchFindsHitsInEachSectionStopsAndKeepsHistory()
        {
            var data = NewProject();
            var scene = Scene(data.ContentTree, "Scene", "Nothing here.\nThe lantern swung. A lantern fell.");
            Scene(data.FragmentsTree, "Fragment", "An old lantern.");
            Scene(data.ResearchTree, "Research note", "Lantern oil prices.", ItemType.Note);

            var view = new SearchView();
            // The hit must refer to the very object the test holds, not to a copy of it.
            _service.PerformSearch("lantern", false, view, ref view.Stop);
            Assert.Equal("Book Book Fragments Research", string.Join(" ", view.Results.Select(r => r.TreeItem.ItemSection)));
            var hit = view.Results[0];
            Assert.Same(scene, hit.TreeItem);
            // The "\n" gives a second paragraph, "The lantern swung. A lantern fell.", whose index
            // is 1. The hit starts 4 characters in, right after "The ".
            Assert.Equal(1, hit.ParagraphId);
            Assert.Equal(4, hit.StartInParagraph);
            using (var server = new RichEditDocumentServer())
            {
                server.LoadDocument(_service.GetFileName(scene), DocumentFormat.Rtf);
                var start = server.Document.Paragraphs[hit.ParagraphId].Range.Start.ToInt() + hit.StartInParagraph;
                Assert.Equal("lantern", server.Document.GetText(server.Document.CreateRange(start, hit.SearchValue.Length)));
            }

            view = new SearchView();
            // With the second argument true, only two hits come back.
            _service.PerformSearch("lantern", true, view, ref view.Stop);
            Assert.Equal(2, view.Results.Count);
            view = new SearchView { StopAtFirst = true };
            _service.PerformSearch("lantern", false, view, ref view.Stop);
            Assert.Single(view.Results);
            view = new SearchView();
            // An empty search term must produce no results.
            _service.PerformSearch("", false, view, ref view.Stop);
            Assert.Empty(view.Results);

            // The history file is moved aside, so it starts out empty. The saved list must read
            // back in the same order.
            Preserve(Path.Combine(GeneralHelper.GetOsFolder(OsFolders.AppDataAs), AtomicConst.FindInFilesList), () =>
            {
                Assert.Empty(_service.GetFindInFilesHistory());
                _service.SaveFindInFilesHistory(new List<string> { "lantern", "oil" });
                Assert.Equal(new[] { "lantern", "oil" }, _service.GetFindInFilesHistory());
            });
        }

        [Fact]
        public void WordCountsAndDailyStatistics()
        {
            var data = NewProject();
            Scene(data.ContentTree, "One", "one two three");
            Scene(data.ContentTree, "Two", "four — five...");
            Scene(data.ContentTree, "Note", "not counted at all", ItemType.Note);
            Scene(data.FragmentsTree, "Frag", "six");
            var total = _service.GetTotalWordCount(data.ContentTree);
            // "four — five..." counts as 2 words, so the scenes give 3 + 2 = 5. The note and the
            // fragment are not counted.
            Assert.Equal(5, total.WordCount);
            // 13 characters for "one two three" plus 14 for "four — five...", spaces included,
            // gives 27.
            Assert.Equal(27, total.CharacterCount);

            // Adds a row for yesterday with 2 document words and 60 seconds worked, for today's
            // figures to be compared against.
            new BookDb { ConnectionString = Book.GetInstance().ConnectionString }.SetStats(new StatsDataModel { Date = DateTime.Today.AddDays(-1), DocWordCount = 2, SecondsWorked = 60 });
            // The first call also renames the book in the atomic file. The second passes "", after
            // which the name must still be "Renamed".
            Assert.True(_service.SetDailyWordCounts(data.ContentTree, data.FragmentsTree, "Renamed"));
            Assert.True(_service.SetDailyWordCounts(data.ContentTree, data.FragmentsTree, ""));
            var stats = _service.GetDailyStats();
            Assert.Equal(new[] { DateTime.Today, DateTime.Today.AddDays(-1) }, stats.Select(s => s.Date));
            Assert.Equal(5, stats[0].DocWordCount);
            Assert.Equal(1, stats[0].FragmentsWordCount);
            Assert.Equal(6, stats[0].TotalWordCount);
            // Stats come newest first. Today has 5 book words and 1 fragment word, so the total is
            // 6. WordsWritten of 4 equals that 6 minus yesterday's 2.
            Assert.Equal(4, stats[0].WordsWritten);
            DailyStatsViewModel.Type = StatsType.Cumulative;
            Assert.Equal("6", stats[0].DisplayTotalWordCount);
            DailyStatsViewModel.Type = StatsType.Duration;
            Assert.Equal("0:01:00", stats[1].DisplayTotalWordCount);
            // DailyStatsViewModel.Type is static. It is set back to Daily so that other tests see
            // the default, and Duration shows yesterday's 60 seconds as 0:01:00.
            DailyStatsViewModel.Type = StatsType.Daily;
            Assert.Equal(5, AtomicFile.Read(Book.GetInstance().AtomicFile).WordCount);
            Assert.Equal("Renamed", AtomicFile.Read(Book.GetInstance().AtomicFile).BookName);
        }

        [Fact]
        public void RecentItemsAndRecentBooks()
        {
            var data = NewProject();
            var a = Scene(data.ContentTree, "A", "a");
            var b = Scene(data.ContentTree, "B", "b");
            _service.UpdateRecentlyOpened(data.RecentTree, a, AtomicAction.Open);
            _service.UpdateRecentlyOpened(data.RecentTree, b, AtomicAction.Open);
            // Opening A again must move it back to the front without adding a duplicate, so the
            // list reads A, B.
            _service.UpdateRecentlyOpened(data.RecentTree, a, AtomicAction.Open);
            Assert.Equal(new[] { a, b }, data.RecentTree);
            _service.UpdateRecentlyOpened(data.RecentTree, b, AtomicAction.Delete);
            // The one-argument call must store the list: after B is removed, the reloaded
            // project's recent list holds only A.
            Assert.True(_service.UpdateRecentlyOpened(data.RecentTree));
            Assert.Equal(new[] { a.ID }, _service.GetProjectData().RecentTree.Select(i => i.ID));

            Preserve(Path.Combine(GeneralHelper.GetOsFolder(OsFolders.AppDataAs), AtomicConst.RecentBooksList), () =>
            {
                Assert.True(_service.OpenBook(Book.GetInstance().AtomicFile));
                // Opening a book must not by itself add it to the freshly cleared recent-books
                // list.
                Assert.Empty(_service.GetRecentBooks());
                // The path that does not exist must not appear. Afterwards the list must hold only
                // the open project, with its name read back.
                _service.UpdateRecentBooks("/nonexistent/atomic.scribbler");
                _service.UpdateRecentBooks();
                var recent = _service.GetRecentBooks();
                Assert.Equal(Book.GetInstance().AtomicFile, recent.Single().FileName);
                Assert.Equal("Test Book", recent[0].BookName);
                _service.RemoveBookFromRecent(recent[0]);
                Assert.Empty(_service.GetRecentBooks());
            });
        }

        [Fact]
        public void DictionariesLoadHunspellAndProjectWords()
        {
            NewProject();
            File.WriteAllLines(Path.Combine(Book.GetInstance().DatabaseFolder, "custom.dic"), new[] { "Zorblax" });
            var storage = new SharedDictionaryStorage();
            _service.PreLoadDictionary(storage, "en-GB");
            // Loading the same culture twice must still leave exactly one dictionary in the shared
            // storage, one that knows "colour".
            _service.PreLoadDictionary(storage, "en-GB");
            Assert.True(storage.Dictionaries.Single().Contains("colour"));
            var checker = new SpellChecker { Culture = new CultureInfo("en-GB") };
            _service.LoadCustomDictionary(storage, "en-GB", checker);
            // The checker must get the shared dictionary first, as the same object, and the
            // project's custom.dic second.
            Assert.Equal(2, checker.Dictionaries.Count);
            Assert.Same(storage.Dictionaries[0], checker.Dictionaries[0]);
            Assert.Equal(Path.Combine(Book.GetInstance().DatabaseFolder, "custom.dic"), ((SpellCheckerCustomDictionary)checker.Dictionaries[1]).DictionaryPath);
        }

        /// <summary>
        /// The three nested Preserve calls start the test with no first-run signal file, no sample
        /// folder in My Documents and no recent list, and they restore all three afterwards.
        /// </summary>
        [Fact]
        public void SampleProjectOnFirstRunAndFoldersInsideProject()
        {
            var appData = GeneralHelper.GetOsFolder(OsFolders.AppDataAs);
            var sample = Path.Combine(GeneralHelper.GetOsFolder(OsFolders.MyDocsAs), AtomicConst.SampleProjectFolder);
            Preserve(Path.Combine(appData, AtomicConst.FirstOpenedSignalFile), () => Preserve(sample, () => Preserve(Path.Combine(appData, AtomicConst.RecentBooksList), () =>
            {
                Assert.True(_service.IsFirstTimeAppOpened());
                _service.SetUpSampleBook();
                Assert.False(_service.IsFirstTimeAppOpened());
                Assert.Equal(Path.Combine(sample, AtomicConst.AtomicFolderFile), _service.GetRecentBooks().First().FileName);
                Assert.True(_service.OpenBook(sample));
                var data = _service.GetProjectData();
                Assert.True(data.ContentTree.Count(i => i.ItemType == ItemType.Scene) >= 2);
                Assert.Contains("letter", Load(_service.GetFileName(data.ContentTree.First(i => i.ItemType == ItemType.Scene && i.Caption == "The letter"))));
                Assert.True(_service.FolderInsideBook(Path.Combine(sample, AtomicConst.Documents)));
                Assert.False(_service.FolderInsideBook(Path.GetTempPath()));
                // A folder that already holds a project, and a folder inside one, must both be
                // refused with a message. A new folder under an empty temp folder must be
                // accepted.
                Assert.False(_service.CanCreateBook(sample, out var message));
                Assert.NotEmpty(message);
                Assert.False(_service.CanCreateBook(Path.Combine(sample, "Inner"), out message));
                Assert.True(_service.CanCreateBook(Path.Combine(Temp(), "New"), out message));
                // The lock is removed inside the innermost action, so the sample folder is
                // released before Preserve deletes it.
                _service.DeleteLockFile();
            })));
        }
    }
}
