/*
 * Applies the pending schema migrations to the SQLite database in one transaction, then records
 * the new version. ExecuteScripts asks Migrations for the scripts above the given version, already
 * sorted ascending, and runs each script's commands in order. It then updates the BookMeta row
 * whose ID is CurrentAtomicVersion. It returns true only when that row was updated and the
 * transaction committed; an exception or a missing version row yields false.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using Core.Common;

namespace AtomicDb.Migrations
{
    public class MigrateDb:Action
    {
        public bool ExecuteScripts(int DbVersion)
        {
            Logger.Log($"Executing DB migration from version {DbVersion}");

            var migrations = new AtomicDb.Migrations.Migrations();
            // With DbVersion 3 or higher this list is empty, yet the version row is still updated
            // and committed.
            List<MigrationScript> mlist = migrations.GetMigrations(DbVersion);
            Logger.Log($"Migration count: {mlist.Count}");
            using (var cn = new SQLiteConnection(ConnectionString))
            {
                cn.Open();
                try
                {
                    // If any command throws, the using block disposes this transaction without a
                    // commit, so earlier commands in the batch are rolled back.
                    using(SQLiteTransaction tr = cn.BeginTransaction())
                    {
                        foreach(MigrationScript m in mlist)
                        {
                            foreach(string sql in m.Commands)
                            {
                                Logger.Log($"Sql for migration version {m.MajorVersion}. {sql}");
                                using(SQLiteCommand cmd = new SQLiteCommand(sql, cn))
                                {
                                    cmd.ExecuteNonQuery();
                                }
                            }
                        }

                        // Update Version
                        using (SQLiteCommand cmd = new SQLiteCommand("update BookMeta Set String1 = @Version, Date1 = @Date where ID = @ID;", cn))
                        {
                            long jdate = DateHelper.CurrentDateTimeUtc();
                            string ID = "CurrentAtomicVersion";
                            cmd.Parameters.Add(new SQLiteParameter("@Version", "4.3"));
                            cmd.Parameters.Add(new SQLiteParameter("@Date", jdate));
                            cmd.Parameters.Add(new SQLiteParameter("@ID", ID));
                            int rowaffected = cmd.ExecuteNonQuery();
                            // Zero rows means no BookMeta row has that ID. Returning here skips
                            // the commit, so every migration command is rolled back.
                            if(rowaffected < 1)
                            {
                                Logger.Log("Version update failed.");
                                return false;
                            }

                        }
                        tr.Commit();
                    }
                }
                catch(Exception e)
                {
                    // The exception is logged and swallowed, so callers see only false.
                    Logger.LogException(e, false);
                    return false;
                }

            }

            return true;
        }

    }
}
