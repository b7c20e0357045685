/*
 * Declares book-level operations on tree items grouped by ItemSection. These cover creating,
 * importing, renaming, moving, trashing and deleting items; opening, locking, backing up,
 * exporting and version-checking books; spell-check dictionaries; search; and word-count
 * statistics. Most creation methods take a section, a parent id and a position, and return the new
 * TreeItemViewModel. Several methods take lists of view models that the caller holds.
 */
using AtomicBiz;
using AtomicBiz.View_Models;
using Core.Common;
using DevExpress.XtraSpellChecker;
using Scribbler.Code.Interfaces;
using System.Collections.Generic;

namespace AtomicService.Interface
{
    public interface IBookService
    {
        ScribblerViewModel GetProjectData();
        TreeItemViewModel CreateBook(string folder, string bookName);
        TreeItemViewModel CreateFolder(ItemSection section, string name, int parentID, int position);
        TreeItemViewModel CreateDocument(ItemSection section, string name, int parentID, int position);
        TreeItemViewModel CreateNote(ItemSection section, string name, int parentID, int position);
        TreeItemViewModel AddFile(ItemSection section,int parentID, int position, string fileName);
        TreeItemViewModel AddBookMark(ItemSection section, string name, int parentID, int position, string url);
        TreeItemViewModel ImportDocument(ItemSection section, string file, int parentId);
        /// <summary>
        /// Of the two overloads, this one also takes a single item and an AtomicAction. The other
        /// takes only the list and returns a bool.
        /// </summary>
        void UpdateRecentlyOpened(IList<TreeItemViewModel> recentList, TreeItemViewModel item, AtomicAction action);
        bool UpdateRecentlyOpened(IList<TreeItemViewModel> recentList);
        bool UpdateFileModifiedDate(int itemId);
        List<TreeItemViewModel> GetChildItems(TreeItemViewModel parent, IList<TreeItemViewModel> list);
        bool RenameItem(int Id, string newName);
        bool ChangeBookmarkUrl(int Id, string newUrl);
        bool DeleteItem(TreeItemViewModel item, IList<TreeItemViewModel> from);
        bool ChangeParent(int id, int parentId, ItemSection section);
        bool UpdateAtomicFileDate();
        bool UpdateAtomicFile(long wordCount, string bookName);
        bool MoveToNewSection(int id, int newParentId, List<TreeItemViewModel> from, List<TreeItemViewModel> to, ItemSection newSection);
        List<TreeItemViewModel> GetAllItems(ItemSection section);
        List<TreeItemViewModel> GetTrashedItems();
        void CreateSampleData();
        void CreateDefaultsForNewBook();
        void UpdateDisplayTreeData(IList<TreeItemViewModel> treeList, ItemSection section);
        /// <summary>
        /// Alongside the boolean result, the caller gets an explanatory text through the out
        /// parameter message.
        /// </summary>
        bool CanCreateBook(string folder, out string message);
        bool BookExists(string folder);
        List<AtomicFile> GetRecentBooks();
        void RemoveBookFromRecent(AtomicFile book);
        void UpdateRecentBooks();
        void UpdateRecentBooks(string file);
        bool OpenBook(string atomicFile);
        /// <summary>
        /// The result distinguishes no change, minor and major version changes, a failed major
        /// update, a database version above the software's, and an unknown error.
        /// </summary>
        VersionStatus DoBookVersionCheckAndUpdate(string atomicFile);
        string GetFileName(TreeItemViewModel item);
        string BackupTo(string backupFolder, bool autoBackup);
        bool SingleDocumentExport(string fileName, IList<TreeItemViewModel> scenesList);
        bool SaveAs(string fileName, TreeItemViewModel scene);
        /// <summary>
        /// Both dictionary methods take a SharedDictionaryStorage and a culture. Only this one also
        /// receives the SpellChecker.
        /// </summary>
        void LoadCustomDictionary(SharedDictionaryStorage storage, string culture, SpellChecker spellChecker);
        void PreLoadDictionary(SharedDictionaryStorage storage, string culture);
        void DeleteLockFile();
        /// <summary>
        /// The file flag defaults to false, so callers passing only a folder get that mode.
        /// </summary>
        bool IsBookLocked(string folder, bool file=false);
        bool IsFirstTimeAppOpened();
        void SetUpSampleBook();
        bool FolderInsideBook(string folder);
        double GetDbBookVersion();
        /// <summary>
        /// Progress and each result go through the IProgressView callbacks. Because stop is passed
        /// by reference, the caller's variable and the search share one flag.
        /// </summary>
        void PerformSearch(string searchText, bool documentTreeOnly,IProgressView progressView, ref bool stop);
        List<string> GetFindInFilesHistory();
        void SaveFindInFilesHistory(List<string> list);
        bool OpenExternalFile(TreeItemViewModel item);
        bool OpenExternalBookmark(TreeItemViewModel item);
        string GetBookmark(int itemId);
        bool SetDailyWordCounts(IList<TreeItemViewModel> scenesList, IList<TreeItemViewModel> fragmentsList, string bookName); 
        InformationModel GetTotalWordCount(IList<TreeItemViewModel> scenesList);
        IList<DailyStatsViewModel> GetDailyStats();
    }
}
