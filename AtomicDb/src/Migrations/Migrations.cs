/*
 * Selects, from the fixed version 2 and 3 scripts, those newer than the database's version and
 * returns them sorted ascending by MajorVersion. For example, DbVersion 2 yields only version 3.
 */
using System.Collections.Generic;
using System.Linq;
namespace AtomicDb.Migrations
{
    public class Migrations
    {
        public List<MigrationScript> GetMigrations(int DbVersion)
        {
            // Set up the scripts
            var mlist = new List<MigrationScript>
            {
                new MigrationScriptVersion2(),
                new MigrationScriptVersion3()
            };

            // Select those we need and sort ascending.
            var q = from m in mlist
                    where m.MajorVersion > DbVersion
                    select m;

            var sortedMigrations = q.OrderBy(v => v.MajorVersion);
            

            return sortedMigrations.ToList();

        }
    }
}
