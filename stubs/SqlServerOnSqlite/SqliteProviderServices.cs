// Stand-in for SQL Server reached through EF6: the database is replaced by EF6 on SQLite.
// System.Data.SQLite.EF6 cannot create a database; this wrapper adds what CreateDatabaseIfNotExists
// needs (exists / create / delete and the CREATE TABLE script) and delegates everything else.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;

namespace SqlServerOnSqlite
{
    /// <summary>SQLiteProviderServices plus database creation from the store model.</summary>
    public sealed class SqliteProviderServices : DbProviderServices
    {
        private readonly DbProviderServices inner;

        public SqliteProviderServices(DbProviderServices inner) => this.inner = inner;

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest manifest, DbCommandTree tree) =>
            inner.CreateCommandDefinition(manifest, tree);

        protected override string GetDbProviderManifestToken(DbConnection connection) =>
            inner.GetProviderManifestToken(connection);

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken) =>
            inner.GetProviderManifest(manifestToken);

        protected override void SetDbParameterValue(DbParameter parameter, TypeUsage parameterType, object value) =>
            inner.SetParameterValue(parameter, parameterType, value);

        /// <summary>The database exists when its file is there and holds at least one table.</summary>
        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            var path = FilePath(connection);
            if (path != null && !File.Exists(path)) return false;
            // A file that exists but holds no tables counts as absent here, so creation runs again
            // on it; SQL Server reports a database as present by its name, whether or not it has
            // tables.
            return Convert.ToInt64(Run(connection, commandTimeout, "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table'", true)) > 0;
        }

        protected override void DbCreateDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            var path = FilePath(connection);
            if (path != null) Directory.CreateDirectory(Path.GetDirectoryName(path));
            Run(connection, commandTimeout, DbCreateDatabaseScript(null, storeItemCollection), false);
        }

        protected override void DbDeleteDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            if (connection.State != ConnectionState.Closed) connection.Close();
            SQLiteConnection.ClearAllPools();
            var path = FilePath(connection);
            // For an in-memory database there is no file, so nothing is deleted here, while SQL
            // Server drops the database.
            if (path != null) File.Delete(path);
        }

        /// <summary>One CREATE TABLE per entity set: columns with their store types and nullability,
        /// the primary key and the foreign keys of the association sets whose dependent end it is.</summary>
        protected override string DbCreateDatabaseScript(string providerManifestToken, StoreItemCollection storeItemCollection)
        {
            var script = new StringBuilder();
            foreach (var container in storeItemCollection.GetItems<EntityContainer>())
            {
                var foreignKeys = container.BaseEntitySets.OfType<AssociationSet>()
                    .Where(a => a.ElementType.ReferentialConstraints.Count > 0).ToList();
                foreach (var set in container.BaseEntitySets.OfType<EntitySet>())
                {
                    if (set.DefiningQuery != null) continue;
                    var lines = new List<string>();
                    foreach (var p in set.ElementType.Properties)
                        lines.Add(Quote(p.Name) + " " + p.TypeUsage.EdmType.Name + (p.Nullable ? "" : " NOT NULL"));
                    lines.Add("PRIMARY KEY (" + Columns(set.ElementType.KeyMembers) + ")");
                    foreach (var a in foreignKeys)
                    {
                        var c = a.ElementType.ReferentialConstraints[0];
                        if (a.AssociationSetEnds[c.ToRole.Name].EntitySet != set) continue;
                        var principal = a.AssociationSetEnds[c.FromRole.Name].EntitySet;
                        lines.Add("FOREIGN KEY (" + Columns(c.ToProperties) + ") REFERENCES " + Quote(TableName(principal))
                            + " (" + Columns(c.FromProperties) + ")"
                            + (c.FromRole.DeleteBehavior == OperationAction.Cascade ? " ON DELETE CASCADE" : ""));
                    }
                    script.Append("CREATE TABLE ").Append(Quote(TableName(set))).Append(" (\n    ")
                        .Append(string.Join(",\n    ", lines)).Append("\n);\n");
                }
            }
            return script.ToString();
        }

        private static string TableName(EntitySet set) => set.Table ?? set.Name;

        private static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

        private static string Columns(IEnumerable<EdmMember> members) => string.Join(", ", members.Select(m => Quote(m.Name)));

        /// <summary>The full path of the connection's data source, null for an in-memory database.</summary>
        private static string FilePath(DbConnection connection)
        {
            var source = new SQLiteConnectionStringBuilder(connection.ConnectionString).DataSource;
            if (string.IsNullOrEmpty(source) || source.StartsWith(":memory:", StringComparison.OrdinalIgnoreCase)) return null;
            const string dataDirectory = "|DataDirectory|";
            if (source.StartsWith(dataDirectory, StringComparison.OrdinalIgnoreCase))
            {
                var directory = AppDomain.CurrentDomain.GetData("DataDirectory") as string;
                if (string.IsNullOrEmpty(directory)) directory = AppDomain.CurrentDomain.BaseDirectory;
                source = Path.Combine(directory, source.Substring(dataDirectory.Length).TrimStart('/', '\\'));
            }
            return Path.GetFullPath(source);
        }

        /// <summary>Runs sql on the connection, opening and closing it when it was closed.</summary>
        private static object Run(DbConnection connection, int? commandTimeout, string sql, bool scalar)
        {
            var wasClosed = connection.State == ConnectionState.Closed;
            if (wasClosed) connection.Open();
            try
            {
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    if (commandTimeout.HasValue) command.CommandTimeout = commandTimeout.Value;
                    return scalar ? command.ExecuteScalar() : command.ExecuteNonQuery();
                }
            }
            finally
            {
                if (wasClosed) connection.Close();
            }
        }
    }
}
