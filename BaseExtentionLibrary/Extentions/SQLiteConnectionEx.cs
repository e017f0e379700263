/*
 * Runs one SQL statement that returns no rows on the given connection, in the optional transaction
 * with the given parameters, and disposes the command once the await completes.
 */
using System.Data.SQLite;
using System.Threading.Tasks;

namespace BaseExtentionLibrary.Extentions
{
    public static class SQLiteConnectionEx
    {
        public static async Task ExecuteNonQueryAsync(this SQLiteConnection connection, string sql, SQLiteTransaction transaction = null, params SQLiteParameter[] parameters)
        {
            using (var command = new SQLiteCommand(sql, connection, transaction))
            {
                command.Parameters.AddRange(parameters);
                await command.ExecuteNonQueryAsync();
            }
        }
    }
}
