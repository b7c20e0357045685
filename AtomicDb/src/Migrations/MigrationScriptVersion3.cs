/*
 * Builds the migration to schema version 3. It creates the WorkStats table of per-date document
 * and fragment counts, working time and status, then adds a unique index on its ID.
 */
namespace AtomicDb.Migrations
{
    public class MigrationScriptVersion3:MigrationScript
    {
        /// <summary>
        /// The embedded \r\n and spaces only format the SQL text and do not change the schema.
        /// </summary>
        private const string CreateTableWordStats = "CREATE TABLE 'WorkStats' ('ID'  INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL DEFAULT 0, 'WorkDate'  INTEGER NOT NULL DEFAULT 0, \r\n                " +
                                                    "'DocumentWordCount'  INTEGER NOT NULL DEFAULT 0, 'DocumentCharacterCount'  INTEGER NOT NULL DEFAULT 0, \r\n                " +
                                                    "'FragmentsWordCount'  INTEGER NOT NULL DEFAULT 0, 'FragmentsCharacterCount'  INTEGER NOT NULL DEFAULT 0, \r\n                " +
                                                    "'DailyWorkingTime'  INTEGER NOT NULL DEFAULT 0, 'Status'  INTEGER NOT NULL DEFAULT 1 )";
        private const string CreateIndexWordStats = "CREATE UNIQUE INDEX 'workstats_idx' ON 'WorkStats' ('ID')";

        public MigrationScriptVersion3() : base(3)
        {
            Commands.Add(CreateTableWordStats);
            Commands.Add(CreateIndexWordStats);
        }
    }
    
}
