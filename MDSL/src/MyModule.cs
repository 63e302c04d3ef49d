/*
 * Holds the program's SQLite database and runs SQL against it. Each public method opens its own
 * connection through Open and closes it before returning. The first Open builds data.db from
 * schema.sql. Statements carry their values in a SqlStrParameter; Command binds those values to
 * the statement's ? marks in order, and Execute runs the statement. The two getsqlcom methods
 * write data, and getDataTable, GetID and getnumsql read it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Mono.Data.Sqlite;

namespace MDSL
{
    /// <summary>
    /// One SQL statement and its ? values, in order.
    /// </summary>
    public class SqlStrParameter
    {
        public string Sql { get; set; }
        public object[] Values { get; set; }

        /// <summary>
        /// Called with only the SQL, values is an empty array, not null, so Command binds nothing.
        /// </summary>
        public SqlStrParameter(string sql, params object[] values)
        {
            Sql = sql;
            Values = values;
        }
    }

    /// <summary>
    /// The program's database: data.db beside the program, made from schema.sql when it is missing.
    /// </summary>
    public class MyModule
    {
        public static string DatabasePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.db"); }
        }

        /// <summary>
        /// Shared by all instances, so only one Open at a time checks for the file and builds the
        /// schema.
        /// </summary>
        static readonly object gate = new object();

        SqliteConnection Open()
        {
            lock (gate)
            {
                // Checked before connection.Open, because opening a missing database file creates
                // it empty. After that, the file's existence no longer shows whether the schema
                // was applied.
                bool create = !File.Exists(DatabasePath);
                SqliteConnection connection = new SqliteConnection("Data Source=" + DatabasePath);
                connection.Open();
                if (create)
                {
                    // Runs while the lock is still held, so a second caller can't open the new,
                    // empty file before its tables exist.
                    Execute(connection, null, new SqlStrParameter(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql"))));
                }
                return connection;
            }
        }

        static SqliteCommand Command(SqliteConnection connection, SqliteTransaction transaction, SqlStrParameter statement)
        {
            SqliteCommand command = new SqliteCommand(statement.Sql, connection, transaction);
            // The parameters get no names, so each value fills the next ? mark in the order given.
            foreach (object value in statement.Values)
            {
                // A null value becomes DBNull.Value, which SQLite stores as NULL.
                command.Parameters.Add(new SqliteParameter { Value = value ?? DBNull.Value });
            }
            return command;
        }

        static int Execute(SqliteConnection connection, SqliteTransaction transaction, SqlStrParameter statement)
        {
            using (SqliteCommand command = Command(connection, transaction, statement))
            {
                return command.ExecuteNonQuery();
            }
        }

        public DataTable getDataTable(string sql)
        {
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = Command(connection, null, new SqlStrParameter(sql)))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                DataTable table = new DataTable();
                // Load reads every row into memory, so the table stays usable after the reader and
                // connection are disposed.
                table.Load(reader);
                return table;
            }
        }

        /// <summary>
        /// Runs one statement; returns the rows it changed.
        /// </summary>
        public int getsqlcom(string sql, params object[] values)
        {
            using (SqliteConnection connection = Open())
            {
                return Execute(connection, null, new SqlStrParameter(sql, values));
            }
        }

        /// <summary>
        /// Runs the statements in one transaction; returns the rows they changed.
        /// </summary>
        public int getsqlcom(List<SqlStrParameter> statements)
        {
            using (SqliteConnection connection = Open())
            using (SqliteTransaction transaction = connection.BeginTransaction())
            {
                int changed = 0;
                foreach (SqlStrParameter statement in statements)
                {
                    // If any statement throws, Commit is never reached. Disposing the transaction
                    // then rolls back the statements that already ran, so none of them take
                    // effect.
                    changed += Execute(connection, transaction, statement);
                }
                transaction.Commit();
                return changed;
            }
        }

        /// <summary>
        /// The next number of column in table: its largest value plus step, or step when the table is empty.
        /// </summary>
        public long GetID(string table, string column, int step)
        {
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = new SqliteCommand("select max(" + column + ") from " + table, connection))
            {
                object max = command.ExecuteScalar();
                // max() gives NULL on an empty table, counted as 0. For example, a largest value
                // of 41 with step 1 gives 42, and an empty table with step 1 gives 1.
                return (max == null || max == DBNull.Value ? 0 : Convert.ToInt64(max)) + step;
            }
        }

        /// <summary>
        /// The number that a select count(...) or similar query gives.
        /// </summary>
        public void getnumsql(string sql, out int num)
        {
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                num = Convert.ToInt32(command.ExecuteScalar());
            }
        }
    }
}
