/*
 * Opens the SQLite database and upgrades its schema step by step. If the file is missing, it is
 * first written from an embedded template. The current version lives in the SchemaInfo table.
 * Every class that implements IMigration is found by reflection and keyed by its MigrationVersion
 * attribute. Each version above the stored one then runs in its own transaction, in ascending
 * order, and its number is recorded before commit. Progress goes to the callback as a fraction of
 * all pending steps.
 */
using System;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using BaseExtentionLibrary;
using System.Windows;
using System.IO;
using BaseExtentionLibrary.Extentions;
using System.Reflection;
using System.Collections.Immutable;

namespace GALMEZO.Database
{
    class Migration
    {
        public SQLiteConnection Connection { get; protected set; }
        /// <summary>
        /// This is updated every time Version is read, so it holds the last value read from any
        /// Migration instance, or -1 before any read.
        /// </summary>
        public static Int64 LastReadedDatabaseVersion { get; protected set; } = -1;
        /// <summary>
        /// Reads and writes go straight to SchemaInfo, so each read runs a query.
        /// </summary>
        public Int64 Version
        {
            get
            {
                using (var cmd = Connection.CreateCommand())
                {
                    cmd.CommandText = "SELECT version FROM SchemaInfo;";
                    var result = (Int64)cmd.ExecuteScalar();
                    LastReadedDatabaseVersion = result;
                    return result;
                }
            }
            protected set
            {
                using (var cmd = Connection.CreateCommand())
                {
                    cmd.CommandText = "UPDATE SchemaInfo SET version=@version;";
                    cmd.Parameters.AddWithValue("version", value);
                    cmd.ExecuteNonQuery();
                }
            }
        }
        public Action<Tuple<double?, String>> Progress { get; protected set; }
        public Migration(String databaseFileName, Action<Tuple<double?, String>> progress = null)
        {
            try
            {
                Progress = progress;
                Progress?.Invoke(new Tuple<Double?, String>(null, "Database initialization..."));
                String connectionString = String.Format("Data Source={0};", databaseFileName);
                Boolean createScripts = false;
                // Only a newly written file gets the setup steps gated by createScripts.
                if (!File.Exists(databaseFileName))
                {
                    File.WriteAllBytes(databaseFileName, DataLibrary.Properties.Resources.db);
                    createScripts = true;
                }
                Connection = new SQLiteConnection(connectionString);
                Connection.Open();
                if (createScripts)
                {
                    ConfigurationSettings.SetupSounds();
                }
                runMigrations();

                try
                {
                    if (createScripts)
                    {
                        // This assigns resource gamesetName01 to GamesetId 0, up to gamesetName55
                        // for GamesetId 54. It runs after the migrations, so the table already has
                        // its current shape.
                        for (int i = 0; i < 55; i++)
                        {
                            var name = String.Format("gamesetName{0:D2}", i + 1);
                            var res = Properties.Resources.ResourceManager.GetString(name, Properties.Resources.Culture);
                            var text = "UPDATE Gamesets set DefaultName=@defaultName WHERE GamesetId=@gamesetId";
                            Connection.ExecuteNonQueryAsync(text, null, new SQLiteParameter("@defaultName", res), new SQLiteParameter("@gamesetId", i)).Wait();
                        }
                    }
                }
                catch (Exception ex)
                {
                    xLog.LogException(ex);
                }
            }
            catch { xLog.LogMethod(this, ".ctor"); throw; }
        }
        protected void runMigrations()
        {
            try
            {
                Type migrationType = typeof(IMigration);
                // ToDictionary throws if two migration classes share a version number.
                var migrations = Assembly
                                   .GetExecutingAssembly().GetTypes()
                                   .Where(t => migrationType.IsAssignableFrom(t) && t.IsClass)
                                   .ToDictionary(t => t.GetCustomAttribute<MigrationVersionAttribute>().Version);
                // With no migration classes, Max throws.
                Int64 max = migrations.Keys.Max();

                var count = max - this.Version;
                // Each pending version gets an equal share of the bar. For example, going from 16
                // to 18 gives count 2 and a share of 0.5 each.
                var progressForStep = count == 0 ? 0 : 1.0 / count;
                var progressDone = 0.0;

                for (Int64 i = this.Version + 1; i <= max; i++)
                {
                    // Version numbers with no migration class are skipped and record nothing.
                    if (migrations.ContainsKey(i))
                    {
                        var tr = Connection.BeginTransaction();
                        try
                        {
                            Progress?.Invoke(new Tuple<Double?, String>(progressDone, $"Updating database to vertion {i}..."));
                            var migration = Activator.CreateInstance(migrations[i]) as IMigration;
                            migration?.upAsync(Connection, tr, p =>
                            {
                                // A step's own fraction fills 90% of its share. For example, in
                                // the first of two steps, p=1 reports 0 + 1 × 0.9 × 0.5 = 0.45,
                                // and the commit then moves the bar to 0.5.
                                Progress?.Invoke(new Tuple<Double?, String>(progressDone + p.Item1 * 0.9 * progressForStep, p.Item2));
                            }).Wait();
                            // The version is written only after the step's task completes, and
                            // before Commit.
                            Version = i;
                            tr.Commit();
                            progressDone += progressForStep;
                            Progress?.Invoke(new Tuple<Double?, String>(progressDone, null));
                        }
                        catch (Exception ex)
                        {
                            xLog.LogException(ex);
                            // The failed step is rolled back and the exception rethrown, so later
                            // versions never run and the stored version remains at the last
                            // committed step.
                            tr.Rollback();
                            throw ex;
                        }
                    }
                }
            }
            catch { xLog.LogMethod(this, nameof(runMigrations)); throw; }
        }
    }
}
