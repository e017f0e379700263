/*
 * Keeps one process-wide Entity Framework context over the SQLite file db.sqlite in the
 * application data folder, and routes every use of it through a semaphore with a single slot.
 * Initialize must run first. It builds the context, whose constructor runs Migration to open the
 * connection and upgrade the schema. The BeginTransaction helpers then queue callbacks that each
 * get sole use of Instance. They do not open database transactions; they only keep callbacks from
 * running at the same time.
 */
using System;
using System.Data.Entity;
using System.Threading;
using BaseExtentionLibrary;
using System.IO;
using System.Threading.Tasks;

namespace GALMEZO.Database
{
    class DatabaseContext : DbContext
    {
        public static DatabaseContext Instance { get; set; }
        static object initializationLock = new object();
        public static void Initialize(Action<Tuple<double?, String>> progress = null)
        {
            try
            {
                // Instance is checked inside the lock, so repeated or concurrent calls build the
                // context once. Later calls return at once and report no progress.
                lock (initializationLock)
                {
                    if (Instance == null)
                    {
                        // A null initializer stops Entity Framework from creating or changing the
                        // schema, leaving that to Migration.
                        System.Data.Entity.Database.SetInitializer<DatabaseContext>(null);
                        // Migration reports fractions of its own work, and these are scaled to
                        // 0..0.9 here. For example, 0.5 becomes 0.45, and the last tenth is left
                        // for the step below.
                        Instance = new DatabaseContext(progress: (p) => progress?.Invoke(new Tuple<double?, string>(p.Item1 * 0.9, p.Item2)));
                        progress?.Invoke(new Tuple<double?, string>(0.9, "Database initialization..."));
                        Instance.Database.Initialize(false);
                        progress?.Invoke(new Tuple<double?, string>(1, null));
                    }
                }
            }
            catch
            {
                xLog.LogMethod(typeof(DatabaseContext), nameof(Initialize));
                throw;
            }
        }
        /// <summary>
        /// Passing true makes the context own the connection Migration opened, so disposing the
        /// context closes it.
        /// </summary>
        protected DatabaseContext(Action<Tuple<double?, String>> progress = null) : base(new Migration(Path.Combine(ConfigurationSettings.ApplicationDataFolder, "db.sqlite"), progress: progress).Connection, true) { }

        public DbSet<Settings> Settings { get; set; }
        public DbSet<ScreenSettings> ScreenSettings { get; set; }
        public DbSet<Radiobase> Radiobases { get; set; }
        public DbSet<Gameset> Gamesets { get; set; }
        public DbSet<User> Users { get; set; }
        public DbSet<Event> Events { get; set; }
        public DbSet<Game> Games { get; set; }
        public DbSet<DhcpSetting> DhcpSettings { get; set; }

        /// <summary>
        /// Queued callbacks run one at a time, because the single shared context must not be used
        /// by two threads at once.
        /// </summary>
        static SemaphoreSlim transactionSemaphore = new SemaphoreSlim(1);
        public static Task BeginTransactionAsyc(Action<DatabaseContext> action)
        {
            // While Abort is set, nothing is queued and null is returned in place of a task.
            if (GlobalSettings.Instance.Abort) return null;
            try
            {
                // The callback runs in a continuation once the slot is free, and the slot is
                // released even if the callback throws. Its exception faults the returned task;
                // the catch below sees only errors raised while scheduling.
                return transactionSemaphore.WaitAsync().ContinueWith(t => { try { action(Instance); } finally { transactionSemaphore.Release(); } });
            }
            catch { xLog.LogMethod(typeof(DatabaseContext), nameof(BeginTransactionAsyc)); throw; }
        }
        public static Task BeginTransactionAndSaveAsync(Action<DatabaseContext> action = null)
        {
            if (GlobalSettings.Instance.Abort) return null;
            try
            {
                // SaveChanges runs even when action is null, so a call with no argument only
                // flushes pending changes.
                return transactionSemaphore.WaitAsync().ContinueWith(t => { try { action?.Invoke(Instance); Instance.SaveChanges(); } finally { transactionSemaphore.Release(); } });
            }
            catch { xLog.LogMethod(typeof(DatabaseContext), nameof(BeginTransactionAndSaveAsync)); throw; }
        }
        public static Task<TResult> BeginTransactionAsyc<TResult>(Func<DatabaseContext, TResult> func)
        {
            try
            {
                return transactionSemaphore.WaitAsync().ContinueWith(t => { try { return func(Instance); } finally { transactionSemaphore.Release(); } });
            }
            catch { xLog.LogMethod(typeof(DatabaseContext), nameof(BeginTransactionAsyc)); throw; }
        }
        /// <summary>
        /// This blocks on Result, so errors arrive wrapped in an AggregateException. Calling it
        /// from inside a queued callback would wait forever for the slot that callback holds.
        /// </summary>
        public static TResult BeginTransaction<TResult>(Func<DatabaseContext, TResult> func, [System.Runtime.CompilerServices.CallerMemberName] String memberName = "")
        {
            try
            {
                return BeginTransactionAsyc(func).Result;
            }
            catch { xLog.LogMethod(typeof(DatabaseContext), nameof(BeginTransaction)); throw; }
        }
    }
}
