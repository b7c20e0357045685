/*
 * Carries out the application's book operations over a book folder, its SQLite database and the
 * RTF files named by item ID. The current book is the shared Book instance, so CreateBook,
 * OpenBook or DoBookVersionCheckAndUpdate must set it before any path or database call. Db builds
 * a new BookDb each time from that book's connection string, and AutoMapper converts between data
 * models and view models. Two fields carry state between calls: _viewModel, the last
 * GetProjectData result, which PerformSearch reuses, and _statsTime, the start of the work
 * interval that SetDailyWordCounts measures.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using AtomicBiz;
using AtomicBiz.View_Models;
using AtomicDb;
using AtomicDb.Data_Models;
using AtomicDb.Migrations;
using AtomicService.Interface;
using AutoMapper;
using Core.Common;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraSpellChecker;
using Scribbler.Code.Interfaces;

namespace AtomicService.Implementation
{
    public class BookService : IBookService
    {
        /// <summary>
        /// BookMeta key under which the recent items are stored as comma-separated IDs.
        /// </summary>
        private const string RecentItems = "RecentItems";
        /// <summary>
        /// Most entries the in-memory recent list keeps.
        /// </summary>
        private const int MaxRecent = 10;
        /// <summary>
        /// Compared after the extension is lowered, so ".JPG" also counts as an image.
        /// </summary>
        private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".gif", ".png", ".tif", ".tiff", ".bmp" };
        /// <summary>
        /// Set only by GetProjectData; PerformSearch loads data itself only while this is null.
        /// </summary>
        private ScribblerViewModel _viewModel;
        /// <summary>
        /// Start of the interval that SetDailyWordCounts records as seconds worked. It is reset by
        /// OpenBook and after each saved count.
        /// </summary>
        private DateTime _statsTime = DateTime.UtcNow;

        private static Book CurrentBook => Book.GetInstance();

        /// <summary>
        /// A new BookDb on each use, so it always targets whichever book is current at that moment.
        /// </summary>
        private static BookDb Db => new BookDb { ConnectionString = CurrentBook.ConnectionString };

        private static string AppDataFile(string name) => Path.Combine(GeneralHelper.GetOsFolder(OsFolders.AppDataAs), name);

        /// <summary>
        /// The returned item keeps ID 0 and carries a type 1 message; callers test for either.
        /// </summary>
        private static TreeItemViewModel Failed(string message)
        {
            return new TreeItemViewModel { Messages = { new ItemMessage { Type = 1, Text = message } } };
        }

        public ScribblerViewModel GetProjectData()
        {
            try
            {
                var data = new ScribblerViewModel { ContentTree = GetAllItems(ItemSection.Book), FragmentsTree = GetAllItems(ItemSection.Fragments), ResearchTree = GetAllItems(ItemSection.Research) };
                var all = data.ContentTree.Concat(data.FragmentsTree).Concat(data.ResearchTree).ToList();
                // The stored IDs become items in stored order. IDs no longer in any tree are
                // dropped, as is the "" that an empty value splits into. E.g. "12,7,40" with item
                // 40 trashed gives items 12 and 7.
                data.RecentTree = (Db.GetMeta(RecentItems) ?? "").Split(',').Select(id => all.FirstOrDefault(i => i.ID.ToString() == id)).Where(i => i != null).ToList();
                return _viewModel = data;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                // On failure the cached view model is left as it was.
                return null;
            }
        }

        public TreeItemViewModel CreateBook(string folder, string bookName)
        {
            try
            {
                // Setting the book first makes every path and connection below point at the new
                // folder.
                CurrentBook.SetBook(folder);
                foreach (var f in new[] { CurrentBook.DocumentsFolder, CurrentBook.NotesFolder, CurrentBook.FilesFolder, CurrentBook.BackupsFolder })
                {
                    Directory.CreateDirectory(f);
                }
                new CreateDb { ConnectionString = CurrentBook.ConnectionString }.Create(bookName);
                // The AtomicFile starts with a word count of 0.
                UpdateAtomicFile(0, bookName);
                // The fresh database holds the version seeded by CreateDb, so this step runs the
                // migrations. Creation counts as successful only when they report a major update.
                var status = DoBookVersionCheckAndUpdate(CurrentBook.AtomicFile);
                if (status != VersionStatus.MajorVersionUpdated)
                {
                    return Failed($"Unable to create the project ({status}).");
                }
                UpdateRecentBooks();
                // The root is the Book item with ParentId 0 that CreateDb seeded.
                return GetAllItems(ItemSection.Book).First(i => i.ParentId == 0);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return Failed(ex.Message);
            }
        }

        /// <summary>
        /// The database insert comes first because its new ID names the item's file. Scenes and
        /// notes then get an empty RTF file, so they can be opened straight away.
        /// </summary>
        private TreeItemViewModel CreateItem(ItemSection section, string name, int parentId, int position, ItemType type, string extension = "")
        {
            try
            {
                var item = new TreeItemViewModel { ItemSection = section, Caption = name, ParentId = parentId, TreePosition = position, ItemType = type, TreeOpen = true, FileExtension = extension };
                item.ID = Db.AddItem(Mapper.Map<ItemDataModel>(item));
                if (type == ItemType.Scene || type == ItemType.Note)
                {
                    SaveText(GetFileName(item), "");
                }
                return item;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return Failed(ex.Message);
            }
        }

        public TreeItemViewModel CreateFolder(ItemSection section, string name, int parentID, int position)
        {
            return CreateItem(section, name, parentID, position, ItemType.Folder);
        }

        public TreeItemViewModel CreateDocument(ItemSection section, string name, int parentID, int position)
        {
            return CreateItem(section, name, parentID, position, ItemType.Scene);
        }

        public TreeItemViewModel CreateNote(ItemSection section, string name, int parentID, int position)
        {
            return CreateItem(section, name, parentID, position, ItemType.Note);
        }

        public TreeItemViewModel AddFile(ItemSection section, int parentID, int position, string fileName)
        {
            // E.g. "Photo.JPG" gives caption "Photo", extension ".jpg" and type Image. It is
            // copied into the files folder as the new ID plus ".jpg".
            var ext = Path.GetExtension(fileName).ToLowerInvariant();
            var item = CreateItem(section, Path.GetFileNameWithoutExtension(fileName), parentID, position, ImageExtensions.Contains(ext) ? ItemType.Image : ItemType.File, ext);
            // CreateItem reports failure with ID 0.
            if (item.ID == 0)
            {
                return null;
            }
            try
            {
                Directory.CreateDirectory(CurrentBook.FilesFolder);
                // Overwrites any file already at that path.
                File.Copy(fileName, GetFileName(item), true);
                return item;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                // The copy failed, so the new item is trashed rather than left in the tree without
                // its file.
                Db.Trash(new[] { item.ID }, section);
                return null;
            }
        }

        public TreeItemViewModel AddBookMark(ItemSection section, string name, int parentID, int position, string url)
        {
            // An empty name falls back to the URL as the caption. Null is returned when creating
            // the item or storing the URL fails.
            var item = CreateItem(section, string.IsNullOrEmpty(name) ? url : name, parentID, position, ItemType.BookmarkExt);
            return !item.Messages.Any() && ChangeBookmarkUrl(item.ID, url) ? item : null;
        }

        public TreeItemViewModel ImportDocument(ItemSection section, string file, int parentId)
        {
            TreeItemViewModel item = null;
            try
            {
                // The new item is appended after the current children: ChildCount gives the next
                // position.
                item = CreateItem(section, Path.GetFileNameWithoutExtension(file), parentId, Db.ChildCount(section, parentId), ItemType.Scene);
                if (item.ID == 0)
                {
                    return null;
                }
                // Loads the file in whatever format the server reads and saves it as the item's
                // RTF file.
                using (var server = new RichEditDocumentServer())
                {
                    server.LoadDocument(file);
                    server.SaveDocument(GetFileName(item), DocumentFormat.Rtf);
                }
                return item;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                if (item != null && item.ID > 0)
                {
                    // Only an item that already got a database row needs trashing.
                    Db.Trash(new[] { item.ID }, section);
                }
                return null;
            }
        }

        /// <summary>
        /// On Open the item moves to the front; any other action only removes it. Items match by
        /// ID. The list is then cut to MaxRecent, e.g. ten items plus a newly opened one drop the
        /// eleventh.
        /// </summary>
        public void UpdateRecentlyOpened(IList<TreeItemViewModel> recentList, TreeItemViewModel item, AtomicAction action)
        {
            var old = recentList.FirstOrDefault(i => i.ID == item.ID);
            if (old != null)
            {
                recentList.Remove(old);
            }
            if (action == AtomicAction.Open)
            {
                recentList.Insert(0, item);
            }
            while (recentList.Count > MaxRecent)
            {
                recentList.RemoveAt(MaxRecent);
            }
        }

        public bool UpdateRecentlyOpened(IList<TreeItemViewModel> recentList)
        {
            try
            {
                // Stores the IDs in list order; GetProjectData reads them back into RecentTree.
                Db.SetMeta(RecentItems, string.Join(",", recentList.Select(i => i.ID)));
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return false;
            }
        }

        public bool UpdateFileModifiedDate(int itemId)
        {
            return Db.Touch(itemId);
        }

        /// <summary>
        /// Collects every descendant depth-first, each child followed by its own subtree; the
        /// parent itself is left out. ToList snapshots the children before recursing.
        /// </summary>
        public List<TreeItemViewModel> GetChildItems(TreeItemViewModel parent, IList<TreeItemViewModel> list)
        {
            var result = new List<TreeItemViewModel>();
            foreach (var child in list.Where(i => i.ParentId == parent.ID && i != parent).ToList())
            {
                result.Add(child);
                result.AddRange(GetChildItems(child, list));
            }
            return result;
        }

        public bool RenameItem(int Id, string newName)
        {
            return Db.Rename(Id, newName);
        }

        public bool ChangeBookmarkUrl(int Id, string newUrl)
        {
            return Db.SetBookmark(Id, newUrl);
        }

        /// <summary>
        /// The item and all its descendants are trashed in one database transaction. The in-memory
        /// list changes only after that succeeds.
        /// </summary>
        public bool DeleteItem(TreeItemViewModel item, IList<TreeItemViewModel> from)
        {
            try
            {
                var items = GetChildItems(item, from);
                items.Add(item);
                Db.Trash(items.Select(i => i.ID), item.ItemSection);
                items.ForEach(i => from.Remove(i));
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return false;
            }
        }

        public bool ChangeParent(int id, int parentId, ItemSection section)
        {
            // Only the parent changes; the item keeps its stored position.
            return Db.SetParent(id, parentId, section);
        }

        public bool UpdateAtomicFileDate()
        {
            // Rewrites the AtomicFile with its current name and word count, only to refresh the
            // modified time.
            var file = AtomicFile.Read(CurrentBook.AtomicFile);
            return UpdateAtomicFile(file.WordCount, file.BookName);
        }

        public bool UpdateAtomicFile(long wordCount, string bookName)
        {
            try
            {
                // DateModified is written as UTC ticks, and AtomicFile.Read reads them back as
                // UTC.
                new AtomicFile { FileName = CurrentBook.AtomicFile, BookName = bookName, WordCount = wordCount, DateModified = DateTime.UtcNow }.Write();
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return false;
            }
        }

        public bool MoveToNewSection(int id, int newParentId, List<TreeItemViewModel> from, List<TreeItemViewModel> to, ItemSection newSection)
        {
            try
            {
                // First throws when the ID is missing from the source list; the catch then returns
                // false.
                var item = from.First(i => i.ID == id);
                var oldSection = item.ItemSection;
                var items = GetChildItems(item, from);
                // The moved item goes first. Its descendants keep their ParentIds, so the subtree
                // arrives intact under it.
                items.Insert(0, item);
                item.ParentId = newParentId;
                // Appends the item after the new parent's existing children: with four already
                // there, its position is 4.
                item.TreePosition = to.Count(i => i.ParentId == newParentId);
                Db.MoveToSection(items.Select(Mapper.Map<ItemDataModel>), oldSection, newSection);
                // The lists change only after the database move has committed.
                foreach (var i in items)
                {
                    i.ItemSection = newSection;
                    from.Remove(i);
                    to.Add(i);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return false;
            }
        }

        public List<TreeItemViewModel> GetAllItems(ItemSection section)
        {
            // Items come back grouped by parent and ordered by position within each parent.
            return Mapper.Map<List<TreeItemViewModel>>(Db.GetItems(section));
        }

        public List<TreeItemViewModel> GetTrashedItems()
        {
            return Mapper.Map<List<TreeItemViewModel>>(Db.GetTrashedItems());
        }

        private void SampleItem(ItemSection section, string name, int parentId, int position, ItemType type, string text)
        {
            // Creates the item, then overwrites its empty file with the given text. It is called
            // only for scenes and notes, the types that have a file.
            SaveText(GetFileName(CreateItem(section, name, parentId, position, type)), text);
        }

        public void CreateSampleData()
        {
            // Needs a root (ParentId 0) in each of the three sections; First throws if one is
            // missing. roots[0], roots[1] and roots[2] are the Book, Fragments and Research roots.
            var roots = new[] { ItemSection.Book, ItemSection.Fragments, ItemSection.Research }.Select(s => GetAllItems(s).First(i => i.ParentId == 0).ID).ToArray();
            var chapter = CreateFolder(ItemSection.Book, "Chapter One", roots[0], 0);
            SampleItem(ItemSection.Book, "The arrival", chapter.ID, 0, ItemType.Scene, "The train pulled in three hours late.\nNobody was waiting on the platform, which suited Anna perfectly.");
            SampleItem(ItemSection.Book, "The letter", chapter.ID, 1, ItemType.Scene, "The letter had been opened before it reached her.\nSomeone in the village already knew.");
            SampleItem(ItemSection.Book, "Ideas for chapter one", chapter.ID, 2, ItemType.Note, "Who opened the letter? The postmaster or her brother?");
            SampleItem(ItemSection.Fragments, "Unused opening", roots[1], 0, ItemType.Scene, "It was raining, of course. It always rained when Anna came home.");
            AddBookMark(ItemSection.Research, "Atomic Scribbler website", roots[2], 0, AtomicConst.URLWebsite);
        }

        public void CreateDefaultsForNewBook()
        {
            var root = GetAllItems(ItemSection.Book).First(i => i.ParentId == 0);
            // Creates a folder under the root, then a scene at position 0 inside that folder.
            CreateDocument(ItemSection.Book, "Scene 1", CreateFolder(ItemSection.Book, "Chapter 1", root.ID, 0).ID, 0);
        }

        public void UpdateDisplayTreeData(IList<TreeItemViewModel> treeList, ItemSection section)
        {
            // Writes the parent, position and open state of every item in one transaction. ToList
            // finishes the mapping before the transaction starts.
            Db.UpdateTree(section, treeList.Select(Mapper.Map<ItemDataModel>).ToList());
        }

        /// <summary>
        /// Checks in order: a book already in the folder, a book in any folder above it, and
        /// whether a file can be written there. An empty message means creation may go ahead.
        /// </summary>
        public bool CanCreateBook(string folder, out string message)
        {
            message = "";
            if (BookExists(folder))
            {
                message = "A project already exists in this folder.";
            }
            else if (InsideAnyBook(Path.GetFullPath(folder)))
            {
                message = "A project cannot be created inside another project.";
            }
            else
            {
                try
                {
                    // Creating the folder, then writing and deleting a test file, checks that it
                    // is writable. Any exception marks the folder as unusable.
                    Directory.CreateDirectory(folder);
                    var signal = Path.Combine(folder, AtomicConst.FolderWritableSignalFile);
                    File.WriteAllText(signal, "");
                    File.Delete(signal);
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex, false);
                    message = "A project cannot be created in this folder.";
                }
            }
            return message.Length == 0;
        }

        private static bool InsideAnyBook(string folder)
        {
            // Starts at the parent, since BookExists covers the folder itself, and climbs until
            // the filesystem root.
            for (var d = Directory.GetParent(folder); d != null; d = d.Parent)
            {
                if (File.Exists(Path.Combine(d.FullName, AtomicConst.AtomicFolderFile)))
                {
                    return true;
                }
            }
            return false;
        }

        public bool BookExists(string folder)
        {
            // Accepts the book folder or a file inside it. Both the AtomicFile and the database
            // file must exist.
            var dir = Book.FolderOf(folder);
            return File.Exists(Path.Combine(dir, AtomicConst.AtomicFolderFile)) && File.Exists(Path.Combine(dir, AtomicConst.DbFolder, AtomicConst.DbName));
        }

        private static List<string> RecentBookFiles()
        {
            var file = AppDataFile(AtomicConst.RecentBooksList);
            // Blank lines are ignored; no file means an empty list.
            return File.Exists(file) ? File.ReadAllLines(file).Where(l => l.Length > 0).ToList() : new List<string>();
        }

        public List<AtomicFile> GetRecentBooks()
        {
            // Entries whose file is gone are skipped here but stay in the stored list.
            return RecentBookFiles().Where(File.Exists).Select(AtomicFile.Read).ToList();
        }

        public void RemoveBookFromRecent(AtomicFile book)
        {
            var list = RecentBookFiles();
            // Matches the stored path exactly.
            list.Remove(book.FileName);
            GeneralHelper.WriteFile(list, AppDataFile(AtomicConst.RecentBooksList));
        }

        public void UpdateRecentBooks()
        {
            UpdateRecentBooks(CurrentBook.AtomicFile);
        }

        public void UpdateRecentBooks(string file)
        {
            var list = RecentBookFiles();
            // Removing and then inserting moves an existing entry to the top without making a
            // duplicate. Only the first 20 entries are kept.
            list.Remove(file);
            list.Insert(0, file);
            GeneralHelper.WriteFile(list.Take(20).ToList(), AppDataFile(AtomicConst.RecentBooksList));
        }

        public bool OpenBook(string atomicFile)
        {
            try
            {
                if (!BookExists(atomicFile))
                {
                    return false;
                }
                CurrentBook.SetBook(atomicFile);
                // The lock file holds this process's ID, which IsBookLocked checks against the
                // running processes.
                File.WriteAllText(CurrentBook.LockFile, Process.GetCurrentProcess().Id.ToString());
                // Work time starts counting from the moment the book opens.
                _statsTime = DateTime.UtcNow;
                UpdateAtomicFileDate();
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return false;
            }
        }

        public VersionStatus DoBookVersionCheckAndUpdate(string atomicFile)
        {
            try
            {
                // Makes the given book current as a side effect.
                CurrentBook.SetBook(atomicFile);
                var version = GetDbBookVersion();
                var software = double.Parse(AtomicConst.AtomicVersionNumber, CultureInfo.InvariantCulture);
                // Versions compare as numbers whose whole part is the major version. If the
                // software is 2.3, a database at 3.0 is refused, one at 2.3 or 2.5 needs nothing,
                // and one at 1.0 or 2.1 is migrated.
                if (Math.Floor(version) > Math.Floor(software))
                {
                    return VersionStatus.DbMajorVersionHigherThanSoftware;
                }
                if (version >= software)
                {
                    return VersionStatus.NoChange;
                }
                // Migration starts from the database's major version; the (int) cast drops the
                // fraction.
                if (!new MigrateDb { ConnectionString = CurrentBook.ConnectionString }.ExecuteScripts((int)version))
                {
                    return VersionStatus.MajorVersionUpdateFailed;
                }
                // In that example, 1.0 reports MajorVersionUpdated and 2.1 reports
                // MinorVersionChange.
                return Math.Floor(version) < Math.Floor(software) ? VersionStatus.MajorVersionUpdated : VersionStatus.MinorVersionChange;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return VersionStatus.UnknownError;
            }
        }

        public string GetFileName(TreeItemViewModel item)
        {
            // Scenes and notes are RTF files named by ID, each type in its own folder. Files and
            // images keep their extension in the files folder. Folders and bookmarks have no file
            // and give "".
            switch (item.ItemType)
            {
                case ItemType.Scene:
                    return Path.Combine(CurrentBook.DocumentsFolder, item.ID + AtomicConst.FileRtf);
                case ItemType.Note:
                    return Path.Combine(CurrentBook.NotesFolder, item.ID + AtomicConst.FileRtf);
                case ItemType.File:
                case ItemType.Image:
                    return Path.Combine(CurrentBook.FilesFolder, item.ID + item.FileExtension);
            }
            return "";
        }

        private static void PruneBackups(string folder, string pattern)
        {
            // Names that differ only in their timestamp sort by time as text. Descending order
            // therefore puts the newest first, and everything past MaxDatabaseBackups is deleted.
            foreach (var old in Directory.GetFiles(folder, pattern).OrderByDescending(f => f).Skip(AtomicConst.MaxDatabaseBackups))
            {
                File.Delete(old);
            }
        }

        public string BackupTo(string backupFolder, bool autoBackup)
        {
            var book = CurrentBook;
            // Local time. The yyyy-MM-dd HH-mm-ss form sorts in time order as text and contains no
            // colons, which Windows file names cannot hold.
            var stamp = DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss");
            Directory.CreateDirectory(book.BackupsFolder);
            // First a plain copy of the database is made inside the book and pruned to the newest
            // MaxDatabaseBackups.
            File.Copy(book.DatabaseFile, Path.Combine(book.BackupsFolder, $"{AtomicConst.DbName}.{stamp}"), true);
            PruneBackups(book.BackupsFolder, AtomicConst.DbName + ".*");

            // Automatic zips are named "<book folder> auto <stamp>.zip", so the pruning below
            // never touches manual backups.
            var prefix = Path.GetFileName(book.BookFolder) + (autoBackup ? " auto " : " ");
            var zip = Path.Combine(backupFolder, prefix + stamp + ".zip");
            var files = Directory.GetFiles(book.BookFolder, "*", SearchOption.AllDirectories)
                .Where(f => !f.StartsWith(book.BackupsFolder + Path.DirectorySeparatorChar) && f != book.LockFile).ToList();
            using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            {
                foreach (var f in files)
                {
                    // Entry names are relative to the book folder and use forward slashes, e.g.
                    // a\b.rtf becomes a/b.rtf.
                    archive.CreateEntryFromFile(f, f.Substring(book.BookFolder.Length + 1).Replace('\\', '/'));
                }
            }
            if (autoBackup)
            {
                PruneBackups(backupFolder, prefix + "*.zip");
            }
            return zip;
        }

        private static DocumentFormat FormatOf(string fileName)
        {
            // An unknown or missing extension falls back to RTF.
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case AtomicConst.FileDocx:
                    return DocumentFormat.OpenXml;
                case AtomicConst.FileTxt:
                    return DocumentFormat.PlainText;
                case AtomicConst.FileOdt:
                    return DocumentFormat.OpenDocument;
                case AtomicConst.FileDoc:
                    return DocumentFormat.Doc;
            }
            return DocumentFormat.Rtf;
        }

        public bool SingleDocumentExport(string fileName, IList<TreeItemViewModel> scenesList)
        {
            using (var server = new RichEditDocumentServer())
            {
                server.CreateNewDocument();
                // Scenes are appended in list order; items with no file on disk are skipped.
                foreach (var file in scenesList.Select(GetFileName).Where(File.Exists))
                {
                    server.Document.AppendRtfText(File.ReadAllText(file));
                }
                server.SaveDocument(fileName, FormatOf(fileName));
            }
            // Returns true whenever no exception escapes.
            return true;
        }

        public bool SaveAs(string fileName, TreeItemViewModel scene)
        {
            using (var server = new RichEditDocumentServer())
            {
                // Converts the scene's RTF file into the format given by the target file's
                // extension.
                server.LoadDocument(GetFileName(scene), DocumentFormat.Rtf);
                server.SaveDocument(fileName, FormatOf(fileName));
            }
            return true;
        }

        private static void SaveText(string fileName, string text)
        {
            // Plain text is saved as a new RTF file, and its folder is created first.
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            using (var server = new RichEditDocumentServer())
            {
                server.CreateNewDocument();
                server.Text = text;
                server.SaveDocument(fileName, DocumentFormat.Rtf);
            }
        }

        private static string LoadText(string fileName)
        {
            // A missing file reads as "", so it counts as zero words and zero characters.
            if (!File.Exists(fileName))
            {
                return "";
            }
            using (var server = new RichEditDocumentServer())
            {
                server.LoadDocument(fileName, DocumentFormat.Rtf);
                return server.Text;
            }
        }

        private static string DictionaryFile(string culture, string extension)
        {
            // E.g. culture "en-GB" maps to /usr/share/hunspell/en_GB.dic, and to the matching .aff
            // for the grammar file.
            return Path.Combine("/usr/share/hunspell", culture.Replace('-', '_') + extension);
        }

        public void PreLoadDictionary(SharedDictionaryStorage storage, string culture)
        {
            try
            {
                // Loads a dictionary into the shared storage at most once per culture, and only
                // when its .dic file exists.
                if (storage.Dictionaries.Any(d => d is HunspellDictionary && d.Culture.Name == culture) || !File.Exists(DictionaryFile(culture, ".dic")))
                {
                    return;
                }
                var dictionary = new HunspellDictionary { DictionaryPath = DictionaryFile(culture, ".dic"), GrammarPath = DictionaryFile(culture, ".aff"), Culture = new CultureInfo(culture) };
                dictionary.Load();
                storage.Dictionaries.Add(dictionary);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        public void LoadCustomDictionary(SharedDictionaryStorage storage, string culture, SpellChecker spellChecker)
        {
            try
            {
                PreLoadDictionary(storage, culture);
                // Rebuilds the checker's list: every shared dictionary of the culture, then the
                // book's own custom.dic from its database folder.
                spellChecker.Dictionaries.Clear();
                foreach (var d in storage.Dictionaries.Where(d => d.Culture.Name == culture))
                {
                    spellChecker.Dictionaries.Add(d);
                }
                var custom = new SpellCheckerCustomDictionary { DictionaryPath = Path.Combine(CurrentBook.DatabaseFolder, "custom.dic"), Culture = new CultureInfo(culture) };
                custom.Load();
                spellChecker.Dictionaries.Add(custom);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        public void DeleteLockFile()
        {
            // File.Delete does not fail when the lock file is already gone.
            File.Delete(CurrentBook.LockFile);
        }

        public bool IsBookLocked(string folder, bool file = false)
        {
            var lockFile = Path.Combine(Book.FolderOf(folder), AtomicConst.DbFolder, Book.LockName);
            try
            {
                // The book is locked only if the lock file names a process that is still running.
                // A missing process or an unreadable ID throws, and that counts as a stale lock.
                return File.Exists(lockFile) && !Process.GetProcessById(int.Parse(File.ReadAllText(lockFile))).HasExited;
            }
            catch (Exception ex)
            {
                Logger.Log($"Stale lock file {lockFile}: {ex.Message}");
                return false;
            }
        }

        public bool IsFirstTimeAppOpened()
        {
            // SetUpSampleBook writes the signal file, so its absence marks the first run.
            return !File.Exists(AppDataFile(AtomicConst.FirstOpenedSignalFile));
        }

        public void SetUpSampleBook()
        {
            var folder = Path.Combine(GeneralHelper.GetOsFolder(OsFolders.MyDocsAs), AtomicConst.SampleProjectFolder);
            // The sample book is created only once; CreateBook also makes it the current book.
            if (!BookExists(folder))
            {
                CreateBook(folder, AtomicConst.SampleProjectFolder);
                CreateSampleData();
            }
            // The signal file records the UTC time and ends first-run handling, even when the
            // sample already existed.
            GeneralHelper.WriteFile(new List<string> { DateTime.UtcNow.ToString("u") }, AppDataFile(AtomicConst.FirstOpenedSignalFile));
            UpdateRecentBooks(Path.Combine(folder, AtomicConst.AtomicFolderFile));
        }

        public bool FolderInsideBook(string folder)
        {
            var sep = Path.DirectorySeparatorChar.ToString();
            // Both paths end with one separator before comparing, so /books/novel2 is not inside
            // /books/novel, while the book folder itself counts as inside. The comparison is
            // case-sensitive.
            return (Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + sep).StartsWith(CurrentBook.BookFolder.TrimEnd(Path.DirectorySeparatorChar) + sep);
        }

        public double GetDbBookVersion()
        {
            // The invariant culture parses "1.0" the same way in every locale. A missing key
            // throws, which the version check turns into UnknownError.
            return double.Parse(Db.GetMeta(MetaValues.CurrentAtomicVersion), CultureInfo.InvariantCulture);
        }

        private static IEnumerable<TreeItemViewModel> InTreeOrder(List<TreeItemViewModel> list, int parentId)
        {
            // Depth-first, parents before children, siblings by TreePosition. A root with B at
            // position 1 and C at position 0 gives C, then C's subtree, then B.
            return list.Where(i => i.ParentId == parentId).OrderBy(i => i.TreePosition).SelectMany(i => new[] { i }.Concat(InTreeOrder(list, i.ID)));
        }

        public void PerformSearch(string searchText, bool documentTreeOnly, IProgressView progressView, ref bool stop)
        {
            if (string.IsNullOrEmpty(searchText))
            {
                return;
            }
            // Reuses the data from the last GetProjectData call, if there is any.
            var data = _viewModel ?? GetProjectData();
            var trees = documentTreeOnly ? new[] { data.ContentTree } : new[] { data.ContentTree, data.FragmentsTree, data.ResearchTree };
            // Only scenes and notes have searchable text. ToList fixes the set of items before any
            // file is opened.
            foreach (var item in trees.SelectMany(t => InTreeOrder(t, 0)).Where(i => i.ItemType == ItemType.Scene || i.ItemType == ItemType.Note).ToList())
            {
                // Progress ticks once per item, before stop is checked.
                progressView.SearchProgress();
                if (stop)
                {
                    return;
                }
                var file = GetFileName(item);
                if (!File.Exists(file))
                {
                    continue;
                }
                using (var server = new RichEditDocumentServer())
                {
                    server.LoadDocument(file, DocumentFormat.Rtf);
                    var doc = server.Document;
                    var search = doc.StartSearch(searchText, SearchOptions.None, SearchDirection.Forward, doc.Range);
                    // stop is checked before each match, so a stop request ends the search between
                    // matches.
                    while (!stop && search.FindNext())
                    {
                        var start = search.CurrentResult.Start.ToInt();
                        // The hit belongs to the paragraph whose range contains its start offset.
                        var p = doc.Paragraphs.FirstOrDefault(x => x.Range.Start.ToInt() <= start && start < x.Range.End.ToInt());
                        // Gives the offset within the paragraph: a paragraph starting at 120 with
                        // a hit at 135 gives 15. When no paragraph is found, the index is 0 and
                        // the offset is the document offset.
                        progressView.SearchResult(new SearchItemViewModel
                        {
                            TreeItem = item, ParagraphId = p?.Index ?? 0, StartInParagraph = start - (p?.Range.Start.ToInt() ?? 0), SearchValue = searchText, Text = p == null ? "" : doc.GetText(p.Range).Trim()
                        });
                    }
                }
            }
        }

        public List<string> GetFindInFilesHistory()
        {
            var file = AppDataFile(AtomicConst.FindInFilesList);
            return File.Exists(file) ? File.ReadAllLines(file).Where(l => l.Length > 0).ToList() : new List<string>();
        }

        public void SaveFindInFilesHistory(List<string> list)
        {
            // Keeps the first 20 entries in the order given.
            GeneralHelper.WriteFile(list.Take(20).ToList(), AppDataFile(AtomicConst.FindInFilesList));
        }

        public bool OpenExternalFile(TreeItemViewModel item)
        {
            // Opens the file only when it exists.
            return OpenOutside(GetFileName(item), File.Exists);
        }

        public bool OpenExternalBookmark(TreeItemViewModel item)
        {
            // An item with no stored URL gives "", which fails the length test.
            return OpenOutside(GetBookmark(item.ID), u => u.Length > 0);
        }

        /// <summary>
        /// Runs the check, then hands the target to GeneralHelper.OpenUrl. If the check fails or
        /// either step throws, the result is false.
        /// </summary>
        private static bool OpenOutside(string target, Func<string, bool> valid)
        {
            try
            {
                if (!valid(target))
                {
                    return false;
                }
                GeneralHelper.OpenUrl(target);
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return false;
            }
        }

        public string GetBookmark(int itemId)
        {
            return Db.GetBookmark(itemId) ?? "";
        }

        public bool SetDailyWordCounts(IList<TreeItemViewModel> scenesList, IList<TreeItemViewModel> fragmentsList, string bookName)
        {
            try
            {
                // Documents and fragments are counted separately, for the day's stats row.
                var doc = GetTotalWordCount(scenesList);
                var fragments = GetTotalWordCount(fragmentsList);
                var now = DateTime.UtcNow;
                // The row is keyed by today's local date. The seconds are the time since
                // _statsTime, and SetStats adds them to the day's total.
                Db.SetStats(new StatsDataModel
                {
                    Date = DateTime.Today, DocWordCount = doc.WordCount, DocCharacterCount = doc.CharacterCount, FragmentsWordCount = fragments.WordCount,
                    FragmentsCharacterCount = fragments.CharacterCount, SecondsWorked = (long)(now - _statsTime).TotalSeconds
                });
                // Advanced only after a successful save, so time from a failed save is counted in
                // the next one. E.g. open, save after 300 s, then save 120 s later: the day shows
                // 420.
                _statsTime = now;
                // An empty book name skips the AtomicFile update and still returns true.
                return string.IsNullOrEmpty(bookName) || UpdateAtomicFile(doc.WordCount, bookName);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                return false;
            }
        }

        public InformationModel GetTotalWordCount(IList<TreeItemViewModel> scenesList)
        {
            // Only scene items count. Each file's text is loaded from RTF, and the character count
            // is the loaded text's length.
            var texts = scenesList.Where(i => i.ItemType == ItemType.Scene).Select(i => LoadText(GetFileName(i))).ToList();
            return new InformationModel
            {
                WordCount = texts.Sum(t => (long)t.WordCount()), CharacterCount = texts.Sum(t => (long)t.Length)
            };
        }

        public IList<DailyStatsViewModel> GetDailyStats()
        {
            // Rows arrive newest first.
            var list = Mapper.Map<List<DailyStatsViewModel>>(Db.GetStats());
            for (var i = 0; i < list.Count; i++)
            {
                // Words written are this day's total minus the next older day's; the oldest day
                // counts its whole total. Totals of 1200 and then 1000 give 200 for the newer day
                // and 1000 for the older.
                list[i].WordsWritten = list[i].TotalWordCount - (i + 1 < list.Count ? list[i + 1].TotalWordCount : 0);
            }
            return list;
        }
    }
}
