/*
 * Reads and writes a book's SQLite data: items in MetaData, their place in a tree table kept per
 * section, key/value book metadata, bookmark URLs and daily work statistics. Each public method
 * goes through DbAction, so it opens its own connection and transaction. Methods that change
 * several rows or tables together (AddItem, UpdateTree, MoveToSection, Trash) run all their
 * statements inside one Transaction callback, so they apply together or not at all. An item row
 * with Status 1 is listed by GetItems and has a tree row; Trash sets Status 2 and removes the tree
 * row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AtomicDb.Data_Models;
using Core.Common;

namespace AtomicDb
{
    public class BookDb : DbAction
    {
        /// <summary>
        /// The column order is fixed in two ways: ReadItem reads by index 0–7, and GetTrashedItems
        /// replaces the exact text "t.ParentId, t.Position, t.Opened". Edits here must keep both in
        /// step. The Notes column carries the item's file extension.
        /// </summary>
        private const string ItemColumns = "SELECT m.ID, m.ItemType, m.Section, m.UserDefinedName, t.ParentId, t.Position, t.Opened, m.Notes FROM MetaData m ";

        /// <summary>
        /// Builds the table name from the enum name, e.g. ItemSection.Book gives "BookTree". The
        /// name is spliced into the SQL text, since a table name cannot be a parameter.
        /// </summary>
        public static string TreeTable(ItemSection section)
        {
            return section + "Tree";
        }

        /// <summary>
        /// Maps one row in ItemColumns order. A null caption or extension becomes "", and any
        /// non-zero Opened value means the node is expanded.
        /// </summary>
        private static ItemDataModel ReadItem(IDataRecord r)
        {
            return new ItemDataModel
            {
                ItemId = r.GetInt32(0), ItemType = (ItemType)r.GetInt32(1), ItemSection = (ItemSection)r.GetInt32(2), Caption = r.GetValue(3) as string ?? "",
                ParentId = r.GetInt32(4), TreePosition = r.GetInt32(5), TreeOpen = r.GetInt32(6) != 0, FileExtension = r.GetValue(7) as string ?? ""
            };
        }

        /// <summary>
        /// Joins Status 1 items to that section's tree and orders them by parent, then position, so
        /// siblings come out in display order.
        /// </summary>
        public List<ItemDataModel> GetItems(ItemSection section)
        {
            return Query(ItemColumns + $"JOIN {TreeTable(section)} t ON t.ItemId = m.ID WHERE m.Status = 1 ORDER BY t.ParentId, t.Position", ReadItem);
        }

        /// <summary>
        /// Trashed items have no tree row, so literal zeros stand in for the tree columns to keep
        /// ReadItem's indexes valid. Every result has ParentId 0, position 0 and TreeOpen false.
        /// </summary>
        public List<ItemDataModel> GetTrashedItems()
        {
            return Query(ItemColumns.Replace("t.ParentId, t.Position, t.Opened", "0, 0, 0") + "WHERE m.Status = 2", ReadItem);
        }

        public int AddItem(ItemDataModel item)
        {
            // One timestamp is taken up front, so DateCreated and DateModified get the same value
            // (both are bound to @p4).
            var now = DateHelper.CurrentDateTimeUtc();
            return Transaction(c =>
            {
                NonQuery(c, "INSERT INTO MetaData (ItemType, Section, Status, UserDefinedName, Notes, DateCreated, DateModified) VALUES (@p0, @p1, 1, @p2, @p3, @p4, @p4)",
                    (int)item.ItemType, (int)item.ItemSection, item.Caption, item.FileExtension ?? "", now);
                // last_insert_rowid() is per connection, so it must run on c inside this
                // transaction to return the MetaData ID just inserted. That ID keys the tree row.
                var id = Convert.ToInt32(ScalarOf(c, "SELECT last_insert_rowid()"));
                // The tree row always starts opened (1), whatever item.TreeOpen holds.
                NonQuery(c, $"INSERT INTO {TreeTable(item.ItemSection)} (ItemId, ParentId, Position, Opened) VALUES (@p0, @p1, @p2, 1)", id, item.ParentId, item.TreePosition);
                return id;
            });
        }

        /// <summary>
        /// Counts the tree rows under a parent. With positions 0..n-1 this is the next free
        /// position, e.g. three children give 3.
        /// </summary>
        public int ChildCount(ItemSection section, int parentId)
        {
            return Convert.ToInt32(Scalar($"SELECT COUNT(*) FROM {TreeTable(section)} WHERE ParentId = @p0", parentId));
        }

        public bool Rename(int id, string name)
        {
            // True only when a MetaData row with that ID was updated.
            return Execute("UPDATE MetaData SET UserDefinedName = @p0, DateModified = @p1 WHERE ID = @p2", name, DateHelper.CurrentDateTimeUtc(), id) > 0;
        }

        public bool Touch(int id)
        {
            return Execute("UPDATE MetaData SET DateModified = @p0 WHERE ID = @p1", DateHelper.CurrentDateTimeUtc(), id) > 0;
        }

        public bool SetParent(int id, int parentId, ItemSection section)
        {
            // Changes only ParentId; Position keeps its old value.
            return Execute($"UPDATE {TreeTable(section)} SET ParentId = @p0 WHERE ItemId = @p1", parentId, id) > 0;
        }

        public void UpdateTree(ItemSection section, IEnumerable<ItemDataModel> items)
        {
            // Sum forces the lazy Select to run every update inside the transaction; the total of
            // affected rows is discarded. An item ID with no tree row updates nothing and raises
            // no error.
            Transaction(c => items.Sum(i => NonQuery(c, $"UPDATE {TreeTable(section)} SET ParentId = @p0, Position = @p1, Opened = @p2 WHERE ItemId = @p3",
                i.ParentId, i.TreePosition, i.TreeOpen ? 1 : 0, i.ItemId)));
        }

        public void MoveToSection(IEnumerable<ItemDataModel> items, ItemSection from, ItemSection to)
        {
            // For each item, one command deletes the old tree row, sets the MetaData section and
            // inserts the new tree row, reusing @p0 in all three statements. All items share one
            // transaction, so a failure leaves every item in its old section.
            Transaction(c => items.Sum(i => NonQuery(c, $"DELETE FROM {TreeTable(from)} WHERE ItemId = @p0; UPDATE MetaData SET Section = @p1 WHERE ID = @p0; " +
                $"INSERT INTO {TreeTable(to)} (ItemId, ParentId, Position, Opened) VALUES (@p0, @p2, @p3, @p4)",
                i.ItemId, (int)to, i.ParentId, i.TreePosition, i.TreeOpen ? 1 : 0)));
        }

        public void Trash(IEnumerable<int> ids, ItemSection section)
        {
            // The MetaData row stays (Status 2, which GetTrashedItems reads) and only the tree row
            // is deleted. All IDs are trashed in one transaction.
            Transaction(c => ids.Sum(id => NonQuery(c, $"UPDATE MetaData SET Status = 2, DateModified = @p1 WHERE ID = @p0; DELETE FROM {TreeTable(section)} WHERE ItemId = @p0",
                id, DateHelper.CurrentDateTimeUtc())));
        }

        public string GetMeta(string id)
        {
            // Returns null when the key has no row or its value is not a string.
            return Scalar("SELECT String1 FROM BookMeta WHERE ID = @p0", id) as string;
        }

        public void SetMeta(string id, string value)
        {
            // INSERT OR REPLACE makes this an upsert keyed on ID. Date1 records when the value was
            // set.
            Execute("INSERT OR REPLACE INTO BookMeta (ID, String1, Date1) VALUES (@p0, @p1, @p2)", id, value, DateHelper.CurrentDateTimeUtc());
        }

        public string GetBookmark(int id)
        {
            return Scalar("SELECT Url FROM Bookmarks WHERE ItemId = @p0", id) as string;
        }

        public bool SetBookmark(int id, string url)
        {
            // Upsert keyed on ItemId; returns true when a row was written.
            return Execute("INSERT OR REPLACE INTO Bookmarks (ItemId, Url) VALUES (@p0, @p1)", id, url) > 0;
        }

        public List<StatsDataModel> GetStats()
        {
            // Reads only Status 1 rows, newest first. WorkDate is stored as DateTime ticks.
            return Query("SELECT WorkDate, DocumentWordCount, DocumentCharacterCount, FragmentsWordCount, FragmentsCharacterCount, DailyWorkingTime FROM WorkStats " +
                "WHERE Status = 1 ORDER BY WorkDate DESC", r => new StatsDataModel
                {
                    Date = new DateTime(r.GetInt64(0)), DocWordCount = r.GetInt64(1), DocCharacterCount = r.GetInt64(2),
                    FragmentsWordCount = r.GetInt64(3), FragmentsCharacterCount = r.GetInt64(4), SecondsWorked = r.GetInt64(5)
                });
        }

        public void SetStats(StatsDataModel s)
        {
            // The parameter order matches @p0..@p5 in both statements below, so one array serves
            // both.
            var args = new object[] { s.Date.Ticks, s.DocWordCount, s.DocCharacterCount, s.FragmentsWordCount, s.FragmentsCharacterCount, s.SecondsWorked };
            // The day's counts are overwritten, but DailyWorkingTime is added to, so repeated
            // saves on one day add up their seconds: 300 and then 120 leave 420.
            if (Execute("UPDATE WorkStats SET DocumentWordCount = @p1, DocumentCharacterCount = @p2, FragmentsWordCount = @p3, FragmentsCharacterCount = @p4, " +
                "DailyWorkingTime = DailyWorkingTime + @p5 WHERE WorkDate = @p0 AND Status = 1", args) == 0)
            {
                // No Status 1 row exists for this date yet, so the day gets a new row.
                Execute("INSERT INTO WorkStats (WorkDate, DocumentWordCount, DocumentCharacterCount, FragmentsWordCount, FragmentsCharacterCount, DailyWorkingTime) " +
                    "VALUES (@p0, @p1, @p2, @p3, @p4, @p5)", args);
            }
        }
    }
}
