using System.Collections.Generic;
using System.Linq;

namespace AtomicDb.Migrations
{
    /// <summary>
    /// Abstract class for scripts required to update a database from one version to another
    /// Will hold a collection of SQL statements required to complete the update
    /// </summary>
    public abstract class MigrationScript
    {
        /// <summary>
        /// constructor sets major version
        /// </summary>
        public MigrationScript(int version)
        {
            // Commands starts empty so subclass constructors can append to it. MigrateDb runs the
            // commands in list order.
            Commands = new List<string>();
            MajorVersion = version;
        }

        public int MajorVersion { get; set; }

        public List<string> Commands { get; set; }

    }
}
