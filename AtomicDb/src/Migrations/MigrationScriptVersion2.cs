/*
 * Builds the migration to schema version 2. It creates the ResearchTree and Bookmarks tables, each
 * with a foreign key to MetaData IDs, and adds a unique index on each table's ItemId. It then
 * inserts a Research MetaData row and adds it to ResearchTree. The constructor queues these
 * commands, and they must run in this order.
 */
using Core.Common;

namespace AtomicDb.Migrations
{
    public class MigrationScriptVersion2:MigrationScript
    {
        private const string CreateTableResearchTree = "CREATE TABLE 'ResearchTree' ('ItemId'  INTEGER PRIMARY KEY NOT NULL, 'ParentId'  INTEGER NOT NULL, " +
                                                        "'Position'  INTEGER NOT NULL DEFAULT 0, 'Opened'  INTEGER NOT NULL DEFAULT 1, CONSTRAINT 'researchtree_item_ref' FOREIGN KEY('ItemId') " +
                                                        "REFERENCES 'MetaData' ('ID') )";

        private const string CreateTableBookmarks = "CREATE TABLE 'Bookmarks' ( 'ItemId'  INTEGER NOT NULL, " +
                                                    "'Url' TEXT NOT NULL, " +
                                                    "CONSTRAINT 'bookmark_item_ref' FOREIGN KEY ('ItemId') REFERENCES 'MetaData' ('ID') )";

        private const string CreateIndexResearchTree = "CREATE UNIQUE INDEX 'meta_researchtree_idx' ON 'ResearchTree' ('ItemId')";

        private const string CreateIndexBookmark = "CREATE UNIQUE INDEX 'bookmarks_idx' ON 'Bookmarks' ('ItemId')";

        /// <summary>
        /// string.Format in the constructor fills both {0} placeholders with the same timestamp, so
        /// the created and modified dates match.
        /// </summary>
        private const string InsertRootResearchRecord = "INSERT INTO METADATA (ItemType, Section, Status, UserDefinedName, Notes, DateCreated, DateModified) " +
                                                        "VALUES (0, 6, 1, 'Research','', {0}, {0})";

        /// <summary>
        /// last_insert_rowid() returns the ID of the MetaData row inserted by the preceding
        /// command. This must therefore run right after it on the same connection, and it records
        /// that row with ParentId 0.
        /// </summary>
        private const string InsertReaserchTreeRecord = "insert into ResearchTree (ParentId, ItemId) values(0, (SELECT last_insert_rowid()));";

        public MigrationScriptVersion2() : base(2)
        {
            
            var jdate = DateHelper.CurrentDateTimeUtc();
            Commands.Add(CreateTableResearchTree);
            Commands.Add(CreateTableBookmarks);
            Commands.Add(CreateIndexResearchTree);
            Commands.Add(CreateIndexBookmark);
            var sql = string.Format(InsertRootResearchRecord, jdate);
            Commands.Add(sql);
            Commands.Add(InsertReaserchTreeRecord);
  
        }
    }
}
