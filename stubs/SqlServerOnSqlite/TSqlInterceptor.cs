// Stand-in for SQL Server reached through EF6: the T-SQL that the program sends as text and SQLite
// does not know is turned into SQLite statements just before it runs, as SQL Server would carry it out:
//   DELETE alias FROM table alias JOIN ... -> DELETE FROM table WHERE rowid IN (SELECT alias.rowid FROM table alias JOIN ...)
//   DB_NAME()                              -> the name of the database file, without its extension
//   BACKUP DATABASE ... TO DISK = @p       -> VACUUM INTO the file, which then gets a BackupHeader table with that name
//   RESTORE HEADERONLY FROM DISK = @p      -> the DatabaseName in the file's BackupHeader; no row when the file has none
//   RESTORE DATABASE ... FROM DISK = @p    -> the rows of every table replaced by the file's, in one transaction
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity.Infrastructure.Interception;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerOnSqlite
{
    /// <summary>Rewrites the T-SQL forms above on SQLite commands; other SQL passes unchanged.</summary>
    public sealed class TSqlInterceptor : DbCommandInterceptor
    {
        private const string HeaderTable = "BackupHeader";
        private const string DatabaseNameParameter = "@database_name";
        private static readonly Regex DeleteJoin = new Regex(@"\bDELETE\s+(\w+)\s+FROM\s+(\w+)\s+\1\b([^;]*)", RegexOptions.IgnoreCase);
        private static readonly Regex Disk = new Regex(@"\b(?:TO|FROM)\s+DISK\s*=\s*(@\w+)", RegexOptions.IgnoreCase);

        public override void NonQueryExecuting(DbCommand command, DbCommandInterceptionContext<int> interceptionContext) => Rewrite(command);

        public override void ReaderExecuting(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext) => Rewrite(command);

        public override void ScalarExecuting(DbCommand command, DbCommandInterceptionContext<object> interceptionContext) => Rewrite(command);

        private static void Rewrite(DbCommand command)
        {
            var connection = command.Connection as SQLiteConnection;
            var sql = command.CommandText;
            if (connection == null || sql == null) return;

            var disk = Disk.Match(sql).Groups[1].Value;
            if (Has(sql, "BACKUP DATABASE"))
            {
                // WITH INIT writes the file anew; VACUUM INTO writes only a new file.
                File.Delete(ParameterValue(command, disk));
                sql = "VACUUM INTO " + disk + ";\nATTACH " + disk + " AS backup;\n"
                    + "CREATE TABLE backup." + HeaderTable + " (DatabaseName TEXT);\n"
                    + "INSERT INTO backup." + HeaderTable + " (DatabaseName) VALUES (DB_NAME());\nDETACH backup;";
            }
            else if (Has(sql, "RESTORE HEADERONLY"))
            {
                AddParameter(command, "@header_name", ReadDatabaseName(ParameterValue(command, disk)));
                sql = "SELECT @header_name AS DatabaseName WHERE @header_name IS NOT NULL";
            }
            else if (Has(sql, "RESTORE DATABASE"))
            {
                sql = RestoreScript(connection, disk);
            }
            sql = DeleteJoin.Replace(sql, "DELETE FROM $2 WHERE rowid IN (SELECT $1.rowid FROM $2 $1$3)");
            if (Has(sql, "DB_NAME()"))
            {
                sql = Regex.Replace(sql, @"DB_NAME\(\)", DatabaseNameParameter, RegexOptions.IgnoreCase);
                AddParameter(command, DatabaseNameParameter, Path.GetFileNameWithoutExtension(connection.FileName));
            }
            command.CommandText = sql;
        }

        /// <summary>The name a backup file was made from; null when the file is not such a backup.</summary>
        private static string ReadDatabaseName(string path)
        {
            var builder = new SQLiteConnectionStringBuilder { DataSource = path, FailIfMissing = true, ReadOnly = true };
            try
            {
                using (var backup = new SQLiteConnection(builder.ConnectionString))
                {
                    backup.Open();
                    using (var query = backup.CreateCommand())
                    {
                        query.CommandText = "SELECT DatabaseName FROM " + HeaderTable;
                        return query.ExecuteScalar() as string;
                    }
                }
            }
            catch (SQLiteException)
            {
                return null;
            }
        }

        /// <summary>Every table of the database emptied and filled from the backup's table of the same
        /// name; foreign keys are checked at the commit, once all tables are back.</summary>
        private static string RestoreScript(SQLiteConnection connection, string disk)
        {
            var script = new StringBuilder("ATTACH " + disk + " AS backup;\nBEGIN;\nPRAGMA defer_foreign_keys = ON;\n");
            foreach (var table in Query(connection, "SELECT name FROM main.sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite%'"))
            {
                var columns = string.Join(", ", Query(connection, "SELECT name FROM pragma_table_info(" + Quote(table, '\'') + ")").Select(c => Quote(c, '"')));
                script.Append("DELETE FROM main.").Append(Quote(table, '"')).Append(";\n")
                    .Append("INSERT INTO main.").Append(Quote(table, '"')).Append(" (").Append(columns).Append(") SELECT ")
                    .Append(columns).Append(" FROM backup.").Append(Quote(table, '"')).Append(";\n");
            }
            return script.Append("COMMIT;\nDETACH backup;").ToString();
        }

        private static List<string> Query(SQLiteConnection connection, string sql)
        {
            var values = new List<string>();
            using (var query = connection.CreateCommand())
            {
                query.CommandText = sql;
                using (var reader = query.ExecuteReader())
                {
                    while (reader.Read()) values.Add(reader.GetString(0));
                }
            }
            return values;
        }

        private static string ParameterValue(DbCommand command, string name)
        {
            var parameter = command.Parameters.Cast<DbParameter>()
                .FirstOrDefault(p => p.ParameterName.TrimStart('@') == name.TrimStart('@'));
            return parameter?.Value as string ?? throw new ArgumentException("No file given for " + name);
        }

        private static void AddParameter(DbCommand command, string name, object value)
        {
            var parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }

        private static bool Has(string sql, string text) => sql.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;

        private static string Quote(string name, char quote) => quote + name.Replace(quote.ToString(), new string(quote, 2)) + quote;
    }
}
