/*
 * Defines the Entity Framework context over the arena SQLite database and the initializer that
 * builds its schema. The first time EF builds the model, OnModelCreating registers
 * ArenaInitializer with that model builder. The initializer drops and recreates the database
 * whenever the model no longer matches the stored schema, then seeds one user row.
 */
using System.Data.Entity;
using SQLite.CodeFirst;

namespace DataLibrary.Data
{
    public class ArenaDatabase : DbContext
    {
        /// <summary>
        /// The name is handed to the base DbContext, which looks it up as a connection string name
        /// in the application configuration.
        /// </summary>
        public ArenaDatabase()
            : base("ArenaDatabaseConnectionString")
        { }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Prepare database tables if does not exist
            Database.SetInitializer(new ArenaInitializer(modelBuilder));
        }

        public static void Initialize()
        {
        }

        public virtual DbSet<User> Users { get; set; }
        public virtual DbSet<Setting> Settings { get; set; }
        public virtual DbSet<ScreenSetting> ScreenSettings { get; set; }
        public virtual DbSet<SchemaInfo> SchemaInfo { get; set; }
        public virtual DbSet<DhcpSetting> DhcpSettings { get; set; }
        public virtual DbSet<Radiobase> Radiobases { get; set; }
        public virtual DbSet<Gameset> Gamesets { get; set; }
        public virtual DbSet<Event> Events { get; set; }
        public virtual DbSet<Game> Games { get; set; }
        public virtual DbSet<Team> Teams { get; set; }
        public virtual DbSet<Player> Players { get; set; }
        public virtual DbSet<Permission> Permissions { get; set; }
    }

    public class ArenaInitializer : SqliteDropCreateDatabaseWhenModelChanges<ArenaDatabase>
    {
        public ArenaInitializer(DbModelBuilder modelBuilder) : base(modelBuilder) { }

        protected override void Seed(ArenaDatabase context)
        {
            // Seed runs only after the database has been created or recreated, so this
            // Administrator row comes back after every model change while all earlier rows are
            // lost.
            context.Set<User>().Add(new User {
                UserId = 0,
                Name = "Administrator",
                PasswordHash = "",
                IsDeleted = false
            });
        }
    }
}
