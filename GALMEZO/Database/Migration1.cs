/*
 * Version 17 step. It deletes the default script files from the scripts folder, then adds penalty
 * columns to Players with a default of 0, and reports full progress when done.
 */
using System;
using System.Data.SQLite;
using BaseExtentionLibrary;
using System.Threading.Tasks;
using System.Collections.Immutable;
using System.IO;
using BaseExtentionLibrary.Extentions;

namespace GALMEZO.Database
{
    [MigrationVersion(17)]
    class Migration1 : IMigration
    {
        public async Task upAsync(SQLiteConnection connection, SQLiteTransaction transaction, Action<Tuple<double, String>> progress = null)
        {
            try
            {
                await alterPlayers(connection, transaction);

                progress?.Invoke(new Tuple<double, String>(1, null));
            }
            catch { xLog.LogMethod(this, nameof(upAsync)); throw; }
        }
        protected Task alterPlayers(SQLiteConnection connection, SQLiteTransaction transaction)
        {
            // Only files that exist are deleted. These deletions act on the file system and are
            // not part of the SQLite transaction passed in.
            foreach (var filename in ConfigurationSettings.DefaultScripts)
            {
                var fullname = System.IO.Path.Combine(ConfigurationSettings.ScriptsFolder, filename);
                if (File.Exists(fullname))
                {
                    File.Delete(fullname);
                }
            }
            // Both ALTER statements run in one call on the migration's transaction, so existing
            // rows get 0 in both new columns.
            var sql = @" ALTER TABLE Players ADD COLUMN Penalty bigint DEFAULT 0;
                         ALTER TABLE Players ADD COLUMN PenaltyCount integer DEFAULT 0; ";
            return connection.ExecuteNonQueryAsync(sql, transaction: transaction);
        }
    }
}
