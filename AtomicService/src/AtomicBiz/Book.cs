/*
 * Single shared record of which book is open. SetBook fixes the book folder, and every other path,
 * including the connection string, is rebuilt from that folder on each read. Changing the folder
 * therefore moves them all.
 */
using System.IO;
using Core.Common;

namespace AtomicBiz
{
    public class Book
    {
        private static readonly Book Instance = new Book();

        public static Book GetInstance()
        {
            return Instance;
        }

        public string BookFolder { get; private set; }

        public string AtomicFile => Path.Combine(BookFolder, AtomicConst.AtomicFolderFile);

        public string DatabaseFolder => Path.Combine(BookFolder, AtomicConst.DbFolder);

        public string DatabaseFile => Path.Combine(DatabaseFolder, AtomicConst.DbName);

        public string ConnectionString => $"Data Source={DatabaseFile}";

        public string LockFile => Path.Combine(DatabaseFolder, LockName);

        public const string LockName = "atomic.lock";

        public string DocumentsFolder => Path.Combine(BookFolder, AtomicConst.Documents);

        public string NotesFolder => Path.Combine(BookFolder, AtomicConst.Notes);

        public string FilesFolder => Path.Combine(BookFolder, AtomicConst.Files);

        public string BackupsFolder => Path.Combine(BookFolder, AtomicConst.DbBackups);

        /// <summary>
        /// An existing file gives its folder; any other path is returned as a full path. So the
        /// book's AtomicFile and the book folder both resolve to the same folder.
        /// </summary>
        public static string FolderOf(string path)
        {
            var full = Path.GetFullPath(path);
            return File.Exists(full) ? Path.GetDirectoryName(full) : full;
        }

        public void SetBook(string path)
        {
            BookFolder = FolderOf(path);
        }
    }
}
