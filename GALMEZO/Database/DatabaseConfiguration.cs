/*
 * Plugs a provider factory resolver into Entity Framework, so SQLite connections map to
 * SQLiteFactory.Instance and any other connection goes through DbProviderFactories.
 */
using System;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;

namespace GALMEZO.Database
{
    // The netstandard System.Data.SQLite does not give EF its provider factory through the connection.
    class DatabaseConfiguration : DbConfiguration
    {
        public DatabaseConfiguration()
        {
            SetProviderFactoryResolver(new ProviderFactoryResolver());
        }

        class ProviderFactoryResolver : IDbProviderFactoryResolver
        {
            public DbProviderFactory ResolveProviderFactory(DbConnection connection)
            {
                // The type check comes first, and every connection that is not SQLite falls back
                // to the standard lookup.
                return connection is SQLiteConnection ? SQLiteFactory.Instance : DbProviderFactories.GetFactory(connection);
            }
        }
    }
}
