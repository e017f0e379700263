/*
 * Version 18 step. It rebuilds the Gamesets table so its columns gain NOT NULL constraints and
 * defaults. SQLite's ALTER TABLE cannot add these to existing columns.
 */
using System;
using System.Data.SQLite;
using BaseExtentionLibrary;
using System.Threading.Tasks;
using System.Collections.Immutable;
using BaseExtentionLibrary.Extentions;

namespace GALMEZO.Database
{
    [MigrationVersion(18)]
    class Migration2 : IMigration
    {
        public async Task upAsync(SQLiteConnection connection, SQLiteTransaction transaction, Action<Tuple<double, String>> progress = null)
        {
            try
            {
                await AlterGameSets(connection, transaction);

                progress?.Invoke(new Tuple<double, String>(1, null));
            }
            catch { xLog.LogMethod(this, nameof(upAsync)); throw; }
        }

        protected Task AlterGameSets(SQLiteConnection connection, SQLiteTransaction transaction)
        {
            // The old table is renamed, a new one is created and the rows are copied across.
            // SELECT * copies by position, so the old table must have exactly these seven columns
            // in this order. Foreign key checks are switched off around the swap and switched back
            // on at the end.
            var sql = @"PRAGMA foreign_keys=off;ALTER TABLE ""Gamesets"" RENAME TO ""Gamesets_temp"";
                        CREATE TABLE ""Gamesets""(
                            ""GamesetId""	INTEGER,
                            ""Volume"" INTEGER NOT NULL DEFAULT 100,
                            ""Power"" INTEGER NOT NULL DEFAULT 100,
                            ""Brightness"" INTEGER NOT NULL DEFAULT 100,
                            ""IsHandSensorEnabled"" INTEGER NOT NULL DEFAULT 1,
                            ""DefaultName"" TEXT,
                            ""Name"" TEXT,
                            PRIMARY KEY(""GamesetId""));
                        INSERT INTO ""Gamesets"" SELECT * FROM ""Gamesets_temp"";
                        DROP TABLE ""Gamesets_temp"";
                        PRAGMA foreign_keys=on;";
            return connection.ExecuteNonQueryAsync(sql, transaction: transaction);
        }
    }
}
