using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using GALMEZO.Database;
using Xunit;

namespace GALMEZO.Tests
{
    // Migration itself does not run under Mono: runMigrations lists the program's types (Assembly.GetTypes throws
    // for the WPF ones) and a first start runs ConfigurationSettings.SetupSounds. So the seed it writes on a first
    // start is taken here through the migrations it would run, in their order, one transaction each.
    public class MigrationTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder under a new
        /// Guid.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "galmezo-db-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the real folder from
        /// before the redirect.
        /// </summary>
        private readonly string scriptsFolder = ConfigurationSettings.ScriptsFolder;

        public MigrationTests()
        {
            Directory.CreateDirectory(folder);
            // Migration1 deletes the default scenarios from the Scripts folder
            ConfigurationSettings.ScriptsFolder = folder;
        }

        public void Dispose()
        {
            ConfigurationSettings.ScriptsFolder = scriptsFolder;
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Returns the first column of the first row.
        /// </summary>
        private static object Scalar(SQLiteConnection connection, string sql)
        {
            using (var cmd = new SQLiteCommand(sql, connection))
                return cmd.ExecuteScalar();
        }

        /// <summary>
        /// Maps each column name to its declared default. In the table_info rows, column 1 is the
        /// name and column 4 is the default as SQL text, which is why the defaults are compared as
        /// strings such as "100".
        /// </summary>
        private static Dictionary<string, object> Columns(SQLiteConnection connection, string table)
        {
            var columns = new Dictionary<string, object>();
            using (var cmd = new SQLiteCommand($"PRAGMA table_info({table})", connection))
            using (var reader = cmd.ExecuteReader())
                while (reader.Read())
                    columns[reader.GetString(1)] = reader.GetValue(4);
            return columns;
        }

        [Fact]
        public void SeedTakesMigrations17And18()
        {
            var file = Path.Combine(folder, "db.sqlite");
            File.WriteAllBytes(file, DataLibrary.Properties.Resources.db);
            using (var connection = new SQLiteConnection($"Data Source={file};"))
            {
                connection.Open();
                // SQLite hands integers back as Int64, so the cast is to long.
                var version = (long)Scalar(connection, "SELECT version FROM SchemaInfo");
                Assert.DoesNotContain("Penalty", Columns(connection, "Players").Keys);

                IMigration[] migrations = { new Migration1(), new Migration2() };
                // Each migration's MigrationVersion attribute must follow the seed's version in
                // order. For example, a seed at version v needs v+1 and v+2.
                Assert.Equal(new[] { version + 1, version + 2 }, migrations.Select(m => m.GetType().GetCustomAttribute<MigrationVersionAttribute>().Version));
                foreach (var migration in migrations)
                    using (var transaction = connection.BeginTransaction())
                    {
                        // Wait blocks until the migration finishes. Commit is reached only if no
                        // exception was thrown, so a failed step is not written.
                        migration.upAsync(connection, transaction).Wait();
                        transaction.Commit();
                    }

                var players = Columns(connection, "Players");
                var gamesets = Columns(connection, "Gamesets");
                Assert.Contains("Penalty", players.Keys);
                Assert.Contains("PenaltyCount", players.Keys);
                Assert.Equal("100", gamesets["Volume"]);
                Assert.Equal("1", gamesets["IsHandSensorEnabled"]);
            }
        }

        /// <summary>
        /// Opening a file that does not exist creates an empty database. Each migration's
        /// transaction is never committed and is disposed after the expected SQLiteException.
        /// </summary>
        [Fact]
        public async Task AMigrationWhoseStatementsFailFails()
        {
            // a database without the Players and Gamesets tables
            using (var connection = new SQLiteConnection($"Data Source={Path.Combine(folder, "empty.sqlite")};"))
            {
                connection.Open();
                foreach (var migration in new IMigration[] { new Migration1(), new Migration2() })
                    using (var transaction = connection.BeginTransaction())
                        await Assert.ThrowsAsync<SQLiteException>(() => migration.upAsync(connection, transaction));
            }
        }
    }
}
