/*
 * Creates a new book database. It first makes the folder for the SQLite file, then runs one script
 * that builds the tables and seeds them with the book's root item, a "Fragments" root item and two
 * BookMeta entries.
 */
using System.IO;
using System.Data.SQLite;
using Core.Common;

namespace AtomicDb
{
    public class CreateDb : DbAction
    {
        private const string Schema =
            "CREATE TABLE 'MetaData' ('ID' INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, 'ItemType' INTEGER NOT NULL DEFAULT 0, 'Section' INTEGER NOT NULL DEFAULT 1, " +
            "'Status' INTEGER NOT NULL DEFAULT 1, 'UserDefinedName' TEXT, 'Notes' TEXT, 'DateCreated' INTEGER NOT NULL DEFAULT 0, 'DateModified' INTEGER NOT NULL DEFAULT 0);" +
            "CREATE TABLE 'BookMeta' ('ID' TEXT PRIMARY KEY NOT NULL, 'String1' TEXT, 'Date1' INTEGER NOT NULL DEFAULT 0);" +
            "CREATE TABLE 'BookTree' ('ItemId' INTEGER PRIMARY KEY NOT NULL, 'ParentId' INTEGER NOT NULL, 'Position' INTEGER NOT NULL DEFAULT 0, 'Opened' INTEGER NOT NULL DEFAULT 1, " +
            "CONSTRAINT 'booktree_item_ref' FOREIGN KEY('ItemId') REFERENCES 'MetaData' ('ID'));" +
            "CREATE TABLE 'FragmentsTree' ('ItemId' INTEGER PRIMARY KEY NOT NULL, 'ParentId' INTEGER NOT NULL, 'Position' INTEGER NOT NULL DEFAULT 0, 'Opened' INTEGER NOT NULL DEFAULT 1, " +
            "CONSTRAINT 'fragmentstree_item_ref' FOREIGN KEY('ItemId') REFERENCES 'MetaData' ('ID'));" +
            "INSERT INTO MetaData (ItemType, Section, Status, UserDefinedName, Notes, DateCreated, DateModified) VALUES (0, 1, 1, @p0, '', @p1, @p1);" +
            "INSERT INTO BookTree (ParentId, ItemId) VALUES (0, last_insert_rowid());" +
            "INSERT INTO MetaData (ItemType, Section, Status, UserDefinedName, Notes, DateCreated, DateModified) VALUES (0, 5, 1, 'Fragments', '', @p1, @p1);" +
            "INSERT INTO FragmentsTree (ParentId, ItemId) VALUES (0, last_insert_rowid());" +
            "INSERT INTO BookMeta (ID, String1, Date1) VALUES ('CurrentAtomicVersion', '1.0', @p1), ('BookCreationDate', '', @p1);";

        public void Create(string bookName)
        {
            // SQLite creates the database file but not missing folders, so the data source's
            // folder is made first.
            Directory.CreateDirectory(Path.GetDirectoryName(new SQLiteConnectionStringBuilder(ConnectionString).DataSource));
            Execute(Schema, bookName, DateHelper.CurrentDateTimeUtc());
        }
    }
}
