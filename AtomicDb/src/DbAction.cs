/*
 * Runs SQL against the SQLite file named by ConnectionString. Execute, Scalar and Query each open
 * a new connection and transaction for a single call. The static NonQuery, ScalarOf and Command
 * take an already open connection, so a Transaction callback can run several statements that
 * commit together. Arguments bind by position to @p0, @p1 and so on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace AtomicDb
{
    public abstract class DbAction : Action
    {
        public int Execute(string sql, params object[] args)
        {
            return Transaction(c => NonQuery(c, sql, args));
        }

        public object Scalar(string sql, params object[] args)
        {
            return Transaction(c => ScalarOf(c, sql, args));
        }

        public List<T> Query<T>(string sql, Func<IDataRecord, T> map, params object[] args)
        {
            return Transaction(c =>
            {
                var list = new List<T>();
                // Each row is mapped as it is read, and the reader closes before the transaction
                // commits.
                using (var cmd = Command(c, sql, args))
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        list.Add(map(reader));
                    }
                }
                return list;
            });
        }

        /// <summary>
        /// Commits only if work returns. If work throws, the transaction is disposed without
        /// Commit, which rolls it back, and the exception reaches the caller.
        /// </summary>
        public T Transaction<T>(Func<SQLiteConnection, T> work)
        {
            using (var cn = new SQLiteConnection(ConnectionString))
            {
                cn.Open();
                using (var tr = cn.BeginTransaction())
                {
                    var result = work(cn);
                    tr.Commit();
                    return result;
                }
            }
        }

        public static int NonQuery(SQLiteConnection cn, string sql, params object[] args)
        {
            using (var cmd = Command(cn, sql, args))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        public static object ScalarOf(SQLiteConnection cn, string sql, params object[] args)
        {
            using (var cmd = Command(cn, sql, args))
            {
                return cmd.ExecuteScalar();
            }
        }

        public static SQLiteCommand Command(SQLiteConnection cn, string sql, params object[] args)
        {
            var cmd = new SQLiteCommand(sql, cn);
            for (var i = 0; i < args.Length; i++)
            {
                cmd.Parameters.Add(new SQLiteParameter("@p" + i, args[i]));
            }
            return cmd;
        }
    }
}
