using System;
using System.IO;
using System.Linq;
using Xunit;

namespace GALMEZO.Tests
{
    /// <summary>
    /// The regular backups the program makes at start and lists in the crash window. Making a backup and restoring one
    /// (RecoveryDatabaseExportCommand.BackupDatabase, RecoveryDatabaseImportCommand.Restore,
    /// RecoveryScenarioImportCommand.RestoreScenarios) cannot run under Mono: they sit in PermissionedCommand classes,
    /// whose type initializer needs PresentationCore (CommandManager), and they use the database and RestartWindow.
    /// What runs here is the model that lists the backup folder, decides when a backup is due and drops the outdated.
    /// </summary>
    public class ServicesTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "galmezo-backup-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// ConfigurationSettings is static, so the folder in use before the test is kept here and
        /// put back in Dispose, or later tests would write to the temporary one
        /// </summary>
        private readonly string backupFolder = ConfigurationSettings.BackupDataFolder;

        public ServicesTests()
        {
            ConfigurationSettings.BackupDataFolder = folder;
        }

        public void Dispose()
        {
            ConfigurationSettings.BackupDataFolder = backupFolder;
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        // a backup file as CreateBackup names it, made at the given time (under Mono the creation time is the
        // earlier of the change and write times, so both are set)
        private string Backup(string prefix, DateTime made)
        {
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, $"{prefix}{made:ddMMyyyy_HHmmss}.zip");
            File.WriteAllText(file, string.Empty);
            File.SetCreationTime(file, made);
            File.SetLastWriteTime(file, made);
            return file;
        }

        [Fact]
        public void TheFifteenthBackupDropsTheOldest()
        {
            var today = DateTime.Now.Date;
            // days 1 to 14 back, even days as database backups and odd days as scenario scripts;
            // the last in the list, 14 days old, is the oldest
            var files = Enumerable.Range(1, 14)
                .Select(day => Backup(day % 2 == 0 ? RegularDatabaseBackupModel.RegularBackupDatabasePrefix : RegularDatabaseBackupModel.RegularBackupScriptsPrefix, today.AddDays(-day)))
                .ToList();
            // the export prefix is not a regular one: it is neither listed nor counted nor
            // dropped, however old it is
            var export = Backup("db_en_", today.AddDays(-30));

            var model = new RegularDatabaseBackupModel();
            model.ClearOutdated();
            Assert.Equal(14, model.Items.Count);
            Assert.All(files, f => Assert.True(File.Exists(f)));

            // the next start lists the folder again, newest first, as the crash window shows it
            var fifteenth = Backup(RegularDatabaseBackupModel.RegularBackupDatabasePrefix, today.AddHours(-1));
            model = new RegularDatabaseBackupModel();
            // made an hour ago, it comes before the backup of a day ago, whose odd day gave it the
            // scripts prefix
            Assert.Equal(fifteenth, model.Items[0].FilePath);
            Assert.Equal(RegularDatabaseBackupItemType.Database, model.Items[0].Type);
            Assert.Equal(RegularDatabaseBackupItemType.Scenarios, model.Items[1].Type);

            // with 15 regular backups the oldest goes, both from the disk and from the list, which
            // is back to 14
            model.ClearOutdated();
            Assert.Equal(14, model.Items.Count);
            Assert.False(File.Exists(files.Last()));
            Assert.DoesNotContain(model.Items, i => i.FilePath == files.Last());
            Assert.True(File.Exists(fifteenth));
            Assert.True(File.Exists(export));
        }

        [Fact]
        public void ABackupIsDueOnceADay()
        {
            Directory.CreateDirectory(folder);
            Assert.True(new RegularDatabaseBackupModel().TimeToCreateBackup());

            // a backup exported by hand is not a regular one
            Backup("script_", DateTime.Now.AddHours(-1));
            Assert.True(new RegularDatabaseBackupModel().TimeToCreateBackup());

            // older than a day, so it does not hold back the next backup
            Backup(RegularDatabaseBackupModel.RegularBackupScriptsPrefix, DateTime.Now.AddHours(-25));
            Assert.True(new RegularDatabaseBackupModel().TimeToCreateBackup());

            Backup(RegularDatabaseBackupModel.RegularBackupDatabasePrefix, DateTime.Now.AddHours(-2));
            Assert.False(new RegularDatabaseBackupModel().TimeToCreateBackup());
        }
    }
}
