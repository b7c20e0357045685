/*
 * Base for database actions, holding the connection string each uses.
 */
namespace AtomicDb
{
    public abstract class Action
    {
        public string ConnectionString { get; set; }
    }
}
