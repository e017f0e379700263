/*
 * Keeps a rolling set of zipped database and scenario backups in the folder named by
 * ConfigurationSettings.BackupDataFolder, and restores from them. RegularDatabaseBackup is a
 * lazily built single instance. Building it creates a RegularDatabaseBackupModel, which scans that
 * folder into Items; if the newest item is at least a day old, it then makes a new pair of
 * backups. CreateBackup appends one database item and one scenario item, then ClearOutdated trims
 * Items and their files down to the newest MaxBackupsCount. Restore dispatches on the item's Type
 * to the matching import command.
 */
using static GALMEZO.Commands.Settings;
using BaseExtentionLibrary;
using GALMEZO.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GALMEZO
{
	public class RegularDatabaseBackup
	{
		private static RegularDatabaseBackup _instance;

		public RegularDatabaseBackupModel BackupModel { get; set; }

		/// <summary>
		/// Any exception from CreateBackup is swallowed so the instance is still built.
		/// TimeToCreateBackup then still finds a backup due the next time a model is constructed.
		/// </summary>
		private RegularDatabaseBackup()
		{
			this.BackupModel = new RegularDatabaseBackupModel();

			if (this.BackupModel.TimeToCreateBackup())
			{
				try
				{
					this.BackupModel.CreateBackup();
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Built on first read without a lock, so the folder scan and any backup run on whichever
		/// thread first touches the property.
		/// </summary>
		public static RegularDatabaseBackup Instance
		{
			get
			{
				if (RegularDatabaseBackup._instance == null)
				{
					RegularDatabaseBackup._instance = new RegularDatabaseBackup();
				}

				return RegularDatabaseBackup._instance;
			}
		}

		public void Initialize()
		{
			RegularDatabaseBackup temp = RegularDatabaseBackup.Instance;
		}

		public void Restore(RegularDatabaseBackupItem backupItem)
        {
			try
			{
				// BackupModel has a public setter and may have been set to null; in that case the
				// restore is skipped without error.
				if (BackupModel != null)
				{
					BackupModel.Restore(backupItem);
				}
			}
			catch (Exception)
            {
				// LogMethod records the failing method, then the bare throw passes the original
				// exception, with its stack trace, on to the caller.
				xLog.LogMethod(this, nameof(Restore));
				throw;
			}
		}
	}

	public class RegularDatabaseBackupModel
	{
		/// <summary>
		/// File-dialog filters that match the names built by CreateDatabaseBackupFileName and
		/// CreateScenariosBackupFileName: the prefix followed by "*.zip".
		/// </summary>
		public static string RegularBackupDatabaseFileDialogMask = RegularBackupDatabasePrefix + "*.zip";
		public static string RegularBackupScriptsFileDialogMask = RegularBackupScriptsPrefix + "*.zip";

		public List<RegularDatabaseBackupItem> Items { get; set; } = new List<RegularDatabaseBackupItem>();
		
		/// <summary>
		/// Limit applied by ClearOutdated across both kinds together. Each CreateBackup adds two
		/// items, so 14 holds seven database/scenario pairs.
		/// </summary>
		public const int MaxBackupsCount = 14;
		public const string RegularBackupDatabasePrefix = "galmezo_database_";
		public const string RegularBackupScriptsPrefix = "galmezo_scripts_";

		/// <summary>
		/// Files are classified only by name prefix, and anything else in the folder is ignored.
		/// Times come from File.GetCreationTime, and the merged list is sorted newest first.
		/// </summary>
		public RegularDatabaseBackupModel()
		{
			string backupDirectory = GetOrCreateBackupDirectory();

			var files = Directory.GetFiles(backupDirectory);
			var databaseFiles = files.Where(f => Path.GetFileName(f).StartsWith(RegularBackupDatabasePrefix));
			var scripsFiles = files.Where(f => Path.GetFileName(f).StartsWith(RegularBackupScriptsPrefix));

			var databaseBackupItems = databaseFiles.Select(f => 
				new RegularDatabaseBackupItem(RegularDatabaseBackupItemType.Database, f, File.GetCreationTime(f)));
			var scriptsBackupItems = scripsFiles.Select(f =>
				new RegularDatabaseBackupItem(RegularDatabaseBackupItemType.Scenarios, f, File.GetCreationTime(f)));

			this.Items = databaseBackupItems.Concat(scriptsBackupItems).OrderByDescending(i => i.CreateDatetime).ToList();
		}

		/// <summary>
		/// Creates the folder when absent, so the constructor and every path builder can rely on it
		/// existing. It is rechecked on each call rather than cached.
		/// </summary>
		private string GetOrCreateBackupDirectory()
		{
			string backupDirectory = ConfigurationSettings.BackupDataFolder;

			if (!Directory.Exists(backupDirectory))
			{
				Directory.CreateDirectory(backupDirectory);
			}

			return backupDirectory;
		}

		private string GetBackupFilePath(string fileName)
		{
			return Path.Combine(GetOrCreateBackupDirectory(), fileName);
		}

		/// <summary>
		/// The name is the prefix plus day, month and four-digit year, an underscore, then 24-hour
		/// hours, minutes and seconds; a backup at 14:07:09 ends in "_140709.zip". Two backups
		/// within the same second get the same name.
		/// </summary>
		private string CreateDatabaseBackupFileName()
		{
			return string.
				Format("{0}{1:ddMMyyyy_HHmmss}.zip", RegularBackupDatabasePrefix, DateTime.Now);
		}

		private string CreateScenariosBackupFileName()
		{
			return string.
				Format("{0}{1:ddMMyyyy_HHmmss}.zip", RegularBackupScriptsPrefix, DateTime.Now);
		}

		/// <summary>
		/// The database is exported before the scenarios. If that export throws, no item is added
		/// and the scenario export never runs. Item times here come from DateTime.Now, while the
		/// constructor later reads File.GetCreationTime for the same files.
		/// </summary>
		public void CreateBackup()
		{
			var bd_file_name = this.CreateDatabaseBackupFileName();
			var bd_file_path = this.GetBackupFilePath(bd_file_name);

			RecoveryDatabaseExportCommand.BackupDatabase(bd_file_path);

			var itemDatabase = new RegularDatabaseBackupItem(RegularDatabaseBackupItemType.Database, bd_file_path, DateTime.Now);
			Items.Add(itemDatabase);

			var script_file_name = this.CreateScenariosBackupFileName();
			RecoveryScenarioExportCommand.BackupScenarios(this.GetBackupFilePath(script_file_name));

			var itemScripts = new RegularDatabaseBackupItem(RegularDatabaseBackupItemType.Scenarios, this.GetBackupFilePath(script_file_name), DateTime.Now);
			Items.Add(itemScripts);

			// Trimming runs after both new items are added, so they count toward the limit and,
			// being newest, are among those kept.
			this.ClearOutdated();
		}

		public void ClearOutdated()
		{
			if (Items.Count > MaxBackupsCount)
			{
				// With 16 items, the 14 newest are kept and the other 2 are selected. Except
				// compares by reference, which works because the kept objects come from Items
				// itself. ToList snapshots the result so Items.Remove inside the loop does not
				// disturb the enumeration.
				var itemsThatMustBeDeleted = Items
					.Except(Items.OrderByDescending(i => i.CreateDatetime).Take(MaxBackupsCount)).ToList();
				foreach (var item in itemsThatMustBeDeleted)
				{
					// An item leaves Items only when its file existed and was deleted; an entry
					// whose file is already gone stays in the list.
					if (File.Exists(item.FilePath))
					{
						File.Delete(item.FilePath);
						Items.Remove(item);
					}
				}
			}
		}

		/// <summary>
		/// An empty list means no backup yet, so one is due. Otherwise the newest item decides:
		/// made 25 hours ago it gives 1.04 days and returns true, made 23 hours ago it gives 0.96
		/// and returns false.
		/// </summary>
		public bool TimeToCreateBackup()
		{
			if (Items.Count == 0)
			{
				return true;
			}

			var lastCreateDatetime = Items.OrderByDescending(i => i.CreateDatetime).First().CreateDatetime;

			var diff = DateTime.Now - lastCreateDatetime;
			return diff.TotalDays >= 1.0;
		}

		/// <summary>
		/// Type is checked twice, separately; a value matching neither kind does nothing.
		/// </summary>
		public void Restore(RegularDatabaseBackupItem backupItem)
		{
			if (backupItem.Type == RegularDatabaseBackupItemType.Database)
			{
				RecoveryDatabaseImportCommand.Restore(backupItem.FilePath);
			}

			if (backupItem.Type == RegularDatabaseBackupItemType.Scenarios)
			{				
				RecoveryScenarioImportCommand.RestoreScenarios(backupItem.FilePath);				
			}
		}
	}

	public class RegularDatabaseBackupItem
	{
		public RegularDatabaseBackupItem(RegularDatabaseBackupItemType type, string filePath, DateTime createDatetime)
		{
			this.FilePath = filePath;
			this.CreateDatetime = createDatetime;
			this.Type = type;
		}

		public RegularDatabaseBackupItemType Type { get; set; }
		public string FilePath { get; set; }
		public DateTime CreateDatetime { get; set; }

		/// <summary>
		/// Gives the time as yyyy.MM.dd HH:mm:ss, then " - " and the lower-cased localized type
		/// name. A Type that is neither kind leaves the name part empty.
		/// </summary>
		public override string ToString()
		{
			string typeAsString = string.Empty;

			if (this.Type == RegularDatabaseBackupItemType.Database)
			{				
				typeAsString = Properties.Resources.Database;
			}
			else if (this.Type == RegularDatabaseBackupItemType.Scenarios)
			{				
				typeAsString = Properties.Resources.Scenarios;
			}

			return string.
				Format($"{this.CreateDatetime:yyyy.MM.dd HH:mm:ss} - {typeAsString.ToLower()}");		
		}
    }
}
