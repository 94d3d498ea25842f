// Stand-in for SQL Server reached through EF6: the database is replaced by EF6 on SQLite.
// Selected by a config file, never by product code:
//   <entityFramework codeConfigurationType="SqlServerOnSqlite.SqliteConfiguration, SqlServerOnSqlite" />
// with the connection string (providerName="System.Data.SQLite") pointing at a SQLite file.
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

namespace SqlServerOnSqlite
{
    /// <summary>EF6 code configuration for the provider "System.Data.SQLite".</summary>
    public class SqliteConfiguration : DbConfiguration
    {
        public const string ProviderName = "System.Data.SQLite";

        public SqliteConfiguration()
        {
            SetProviderFactory(ProviderName, SQLiteFactory.Instance);
            var inner = (DbProviderServices)((System.IServiceProvider)SQLiteProviderFactory.Instance)
                .GetService(typeof(DbProviderServices));
            SetProviderServices(ProviderName, new SqliteProviderServices(inner));
            SetProviderFactoryResolver(new FactoryResolver());
            AddInterceptor(new TSqlInterceptor());
        }

        /// <summary>The netstandard SQLiteConnection reports no factory; other connections
        /// (EntityConnection) are asked as usual.</summary>
        private sealed class FactoryResolver : IDbProviderFactoryResolver
        {
            public DbProviderFactory ResolveProviderFactory(DbConnection connection) =>
                connection is SQLiteConnection ? SQLiteFactory.Instance : DbProviderFactories.GetFactory(connection);
        }
    }
}
