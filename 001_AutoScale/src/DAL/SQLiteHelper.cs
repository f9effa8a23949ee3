/*
 * Provides a thin data-access layer over one SQLite file next to the executable. Each call opens
 * its own connection, runs a single command with the given parameters, and disposes both, so no
 * connection or transaction spans two calls. The static constructor selects the bundled e_sqlite3
 * native provider before any connection is built.
 */
using System;
using System.IO;
using Microsoft.Data.Sqlite;

namespace AutoScale.DAL
{
    /// <summary>
    /// 程序目录下的 SQLite 数据库
    /// </summary>
    public static class SQLiteHelper
    {
        /// <summary>
        /// The field is public and mutable. Changing it redirects every later call, because Open
        /// builds each connection string from it.
        /// </summary>
        public static string DbFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AutoScale.db");

        static SQLiteHelper()
        {
            SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_e_sqlite3());
        }

        /// <summary>
        /// 执行随程序发布的 Schema.sql
        /// </summary>
        public static void ApplySchema()
        {
            // The whole script goes in as one command text, and Microsoft.Data.Sqlite runs its
            // statements in turn. Because App.OnStartup calls this at every start, each statement
            // must be harmless when run again.
            ExecuteNonQuery(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema.sql")));
        }

        public static int ExecuteNonQuery(string sql, params SqliteParameter[] parameters)
        {
            using (SqliteConnection conn = Open())
            using (SqliteCommand cmd = Command(conn, sql, parameters))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 第一行第一列,无行时为 null
        /// </summary>
        public static object ExecuteScalar(string sql, params SqliteParameter[] parameters)
        {
            using (SqliteConnection conn = Open())
            using (SqliteCommand cmd = Command(conn, sql, parameters))
            {
                return cmd.ExecuteScalar();
            }
        }

        private static SqliteConnection Open()
        {
            // With the default mode, opening a path whose file does not exist creates an empty
            // database there.
            SqliteConnection conn = new SqliteConnection("Data Source=" + DbFile);
            conn.Open();
            return conn;
        }

        private static SqliteCommand Command(SqliteConnection conn, string sql, SqliteParameter[] parameters)
        {
            SqliteCommand cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            // An empty params array adds nothing, so SQL without parameters works unchanged.
            cmd.Parameters.AddRange(parameters);
            return cmd;
        }
    }
}
