// Small stand-in for SqliteDropCreateDatabaseWhenModelChanges<TContext> of the SQLite.CodeFirst library, written here
// from its caller (DataLibrary.Data.ArenaInitializer), not the maker's code.
// What it does: builds the store model from the DbModelBuilder and makes from it one CREATE TABLE per entity set
// (the provider's store types, NOT NULL, the primary key; a single identity key becomes INTEGER PRIMARY KEY) and one
// CREATE INDEX per index of the model (its name prefixed with the table's, as SQLite wants unique index names).
// A hash of that script is kept in the table __ModelHash. When the database has no hash or another one, every table
// is dropped and created anew, the hash is stored, Seed runs and the changes are saved.
// What it doesn't do: no foreign keys, defaults or collations; no migration, so a changed model loses the data.
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure.Annotations;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace SQLite.CodeFirst
{
    public class SqliteDropCreateDatabaseWhenModelChanges<TContext> : IDatabaseInitializer<TContext> where TContext : DbContext
    {
        private const string IndexAnnotationName = "http://schemas.microsoft.com/ado/2013/11/edm/customannotation:Index";
        private readonly DbModelBuilder modelBuilder;

        public SqliteDropCreateDatabaseWhenModelChanges(DbModelBuilder modelBuilder)
        {
            this.modelBuilder = modelBuilder;
        }

        public virtual void InitializeDatabase(TContext context)
        {
            var database = context.Database;
            var script = CreateScript(modelBuilder.Build(database.Connection).StoreModel);
            string hash;
            using (var sha = SHA256.Create())
            {
                hash = string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(string.Join(";\n", script))).Select(b => b.ToString("x2")));
            }

            var tables = database.SqlQuery<string>("SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%'").ToList();
            if (tables.Contains("__ModelHash") && database.SqlQuery<string>("SELECT Hash FROM __ModelHash").FirstOrDefault() == hash)
            {
                return;
            }

            // When the hash differs, the library's initializer deletes the database file and
            // creates it anew. This stub instead drops every non-sqlite_ table in the open
            // database and keeps the file.
            foreach (var table in tables)
            {
                database.ExecuteSqlCommand($"DROP TABLE \"{table}\"");
            }
            foreach (var statement in script)
            {
                database.ExecuteSqlCommand(statement);
            }
            database.ExecuteSqlCommand("CREATE TABLE __ModelHash (Hash TEXT NOT NULL)");
            database.ExecuteSqlCommand("INSERT INTO __ModelHash (Hash) VALUES (@p0)", hash);

            Seed(context);
            context.SaveChanges();
        }

        protected virtual void Seed(TContext context)
        {
        }

        private static List<string> CreateScript(EdmModel storeModel)
        {
            var script = new List<string>();
            foreach (var entitySet in storeModel.Container.EntitySets)
            {
                var table = entitySet.Table ?? entitySet.Name;
                var entityType = entitySet.ElementType;
                var keys = entityType.KeyProperties;
                var identityKey = keys.Count == 1 && keys[0].IsStoreGeneratedIdentity ? keys[0] : null;

                var columns = entityType.Properties.Select(p => p == identityKey
                    ? $"\"{p.Name}\" INTEGER PRIMARY KEY"
                    : $"\"{p.Name}\" {p.TypeName}{(p.Nullable ? "" : " NOT NULL")}").ToList();
                if (identityKey == null)
                {
                    columns.Add($"PRIMARY KEY ({string.Join(", ", keys.Select(k => $"\"{k.Name}\""))})");
                }
                script.Add($"CREATE TABLE \"{table}\" ({string.Join(", ", columns)})");

                var indexes = entityType.Properties
                    .SelectMany(p => p.MetadataProperties
                        .Where(m => m.Name == IndexAnnotationName)
                        .SelectMany(m => ((IndexAnnotation)m.Value).Indexes)
                        .Select(index => new { Property = p, Index = index }))
                    .GroupBy(i => i.Index.Name ?? $"IX_{i.Property.Name}");
                foreach (var index in indexes)
                {
                    var indexColumns = index.OrderBy(i => i.Index.Order).Select(i => $"\"{i.Property.Name}\"");
                    var unique = index.Any(i => i.Index.IsUnique) ? "UNIQUE " : "";
                    script.Add($"CREATE {unique}INDEX \"{table}_{index.Key}\" ON \"{table}\" ({string.Join(", ", indexColumns)})");
                }
            }
            return script;
        }
    }
}
