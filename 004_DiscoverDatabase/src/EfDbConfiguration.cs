/*
 * Wires Entity Framework 6 to SQLite by registering the SQLite factories under both provider
 * names, taking EF's provider services from the SQLite EF6 factory, and setting a default
 * connection factory, so a context built without its own connection string still opens a
 * connection.
 */
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using System.IO;

namespace DatabaseService
{
    /// <summary>
    /// Code-based EF6 configuration, found by EF beside EfDbContext: every context opens the SQLite
    /// file Database/DiscoverDB.sqlite under the working directory.
    /// </summary>
    public class EfDbConfiguration : DbConfiguration
    {
        public const string DatabaseFile = "Database/DiscoverDB.sqlite";

        public EfDbConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            // The provider services come from the EF6 factory's GetService but are registered
            // under the plain System.Data.SQLite name.
            SetProviderServices("System.Data.SQLite", (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
            SetDefaultConnectionFactory(new SQLiteConnectionFactory());
        }

        private class SQLiteConnectionFactory : IDbConnectionFactory
        {
            /// <summary>
            /// nameOrConnectionString is ignored, so every request gets a connection to the same
            /// file.
            /// </summary>
            public DbConnection CreateConnection(string nameOrConnectionString)
            {
                // SQLite can create a missing file but not its folder, so the Database folder is
                // made first; an existing folder is left as it is.
                Directory.CreateDirectory(Path.GetDirectoryName(DatabaseFile));
                return new SQLiteConnection("Data Source=" + DatabaseFile);
            }
        }
    }
}
