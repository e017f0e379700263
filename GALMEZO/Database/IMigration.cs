/*
 * Contract for one migration step, run asynchronously on an open SQLite connection within a given
 * transaction, with an optional progress callback receiving a double and a string.
 */
using System;
using System.Threading.Tasks;
using System.Security.Principal;
using BaseExtentionLibrary;
using System.Collections.Immutable;

namespace GALMEZO.Database
{
    internal interface IMigration
    {
        Task upAsync(System.Data.SQLite.SQLiteConnection connection, System.Data.SQLite.SQLiteTransaction transaction, 
            Action<Tuple<double, string>> progress = null);
    }
}
