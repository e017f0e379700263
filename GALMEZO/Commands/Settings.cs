/*
 * Groups the settings-screen commands as shared singletons, reached through static properties of
 * Settings. Most nested commands gate on a Database.Permission through PermissionedCommand, while
 * feedback and sign-out implement ICommand directly. Most recovery commands follow one path: make
 * sure the backup folder exists, ask for a zip path with a file dialog, then archive or extract
 * part of the application data folder. Commands that touch db.sqlite share one sequence on global
 * state: raise GlobalSettings.Instance.Abort, pause a second, close the shared DatabaseContext
 * connection, do the file work, then either reopen and clear Abort or show RestartWindow. Most
 * command bodies log failures with xLog.LogMethod and rethrow them.
 */
using BaseExtentionLibrary;
using GALMEZO.Core;
using GALMEZO.Database;
using GALMEZO.Properties;
using GALMEZO.Views;
using GALMEZO.Views.Dialogs;
using Microsoft.Win32;

using System;
using System.ComponentModel;
using System.Data.SQLite;
using System.Data.Entity;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.IO.Compression;
using Newtonsoft.Json;

namespace GALMEZO.Commands
{
    /// <summary>
    /// Static entry point whose properties hand out the one shared instance of each nested command.
    /// Because every nested command's constructor is protected, these Instance fields are the
    /// normal way to get one.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Each property here and below returns the nested class's static readonly Instance, so
        /// every caller that binds or invokes through Settings gets the same object.
        /// </summary>
        public static AppearanceCommand Appearance
        {
            get { return AppearanceCommand.Instance; }
        }

        public static ListingCommand Listing
        {
            get { return ListingCommand.Instance; }
        }

        public static ScenariosResetCommand ScenariosReset
        {
            get { return ScenariosResetCommand.Instance; }
        }

        public static SoundsCommand Sounds
        {
            get { return SoundsCommand.Instance; }
        }

        public static SoundsLanguagePackConfigureCommand SoundsLanguagePackConfig
        {
            get { return SoundsLanguagePackConfigureCommand.Instance; }
        }

        public static DashboardsCommand Dashboards
        {
            get { return DashboardsCommand.Instance; }
        }

        public static ApplicationUpdateCommand ApplicationUpdate
        {
            get { return ApplicationUpdateCommand.Instance; }
        }

        public static DhcpSwitchCommand DhcpSwitch
        {
            get { return DhcpSwitchCommand.Instance; }
        }

        public static DhcpEditCommand DhcpEdit
        {
            get { return DhcpEditCommand.Instance; }
        }

        public static SendFeedbackCommand SendFeedback
        {
            get { return SendFeedbackCommand.Instance; }
        }

        public static FacebookLogoutCommand FacebookLogout
        {
            get { return FacebookLogoutCommand.Instance; }
        }

        public static RecoveryConfigRestoreCommand RecoveryConfigRestoreCmd
        {
            get { return RecoveryConfigRestoreCommand.Instance; }
        }

        public static RecoveryConfigExportCommand RecoveryConfigExportCmd
        {
            get { return RecoveryConfigExportCommand.Instance; }
        }

        public static RecoveryConfigImportCommand RecoveryConfigImportCmd
        {
            get { return RecoveryConfigImportCommand.Instance; }
        }

        public static RecoveryScenarioExportCommand RecoveryScenarioExportCmd
        {
            get { return RecoveryScenarioExportCommand.Instance; }
        }

        public static RecoveryScenarioImportCommand RecoveryScenarioImportCmd
        {
            get { return RecoveryScenarioImportCommand.Instance; }
        }

        public static RecoveryDatabaseExportCommand RecoveryDatabaseExportCmd
        {
            get { return RecoveryDatabaseExportCommand.Instance; }
        }

        public static RecoveryDatabaseImportCommand RecoveryDatabaseImportCmd
        {
            get { return RecoveryDatabaseImportCommand.Instance; }
        }

        /// <summary>
        /// Carries only its permission. OnExecute returns an already completed task, so executing
        /// it adds nothing beyond whatever the base class does around OnExecute.
        /// </summary>
        public class AppearanceCommand : PermissionedCommand<Object>
        {
            public static readonly AppearanceCommand Instance = new AppearanceCommand();

            protected AppearanceCommand() : base(Database.Permission.SETTINGS_APPEARANCE, false) { }

            override protected Task OnExecute(Object parameter)
            {
                return Task.FromResult(true);
            }
        }

        /// <summary>
        /// Same shape as AppearanceCommand: the body finishes at once and only the SETTINGS_LISTING
        /// permission distinguishes it.
        /// </summary>
        public class ListingCommand : PermissionedCommand<Object>
        {
            public static readonly ListingCommand Instance = new ListingCommand();

            protected ListingCommand() : base(Database.Permission.SETTINGS_LISTING, false) { }

            override protected Task OnExecute(Object parameter)
            {
                return Task.FromResult(true);
            }
        }

        public class ScenariosResetCommand : PermissionedCommand<Object>
        {
            public static readonly ScenariosResetCommand Instance = new ScenariosResetCommand();

            protected ScenariosResetCommand() : base(Database.Permission.SETTINGS_SCENARIOS_RESET, false) { }

            /// <summary>
            /// Asks for confirmation. Only on Yes does it replace each entry of
            /// ConfigurationSettings.DefaultScripts with the copy embedded in ScriptLibrary
            /// resources, then ask for a restart. Script files whose names are not in
            /// DefaultScripts are left untouched, and answers other than Yes change nothing.
            /// </summary>
            override protected async Task OnExecute(Object parameter)
            {
                try
                {
                    var dialogResult = await QuestionDialogPage.ShowAndWaitAsync(Resources.action_ScenarioReset_QuestionTitle, Resources.action_ScenarioReset_Question);

                    if (dialogResult.Result == QuestionDialogPage.Answer.Yes)
                    {
                        // The steps inside run per script in a fixed order. Delete from disk, drop
                        // from the configuration, write the embedded bytes back to the same path,
                        // load, then register with Core.
                        foreach (var script in ConfigurationSettings.DefaultScripts)
                        {
                            // Get absolute path of script file
                            var path = System.IO.Path.Combine(ConfigurationSettings.ScriptsFolder, script);

                            // Delete old file if any
                            if (File.Exists(path))
                                File.Delete(path);

                            // Update collection of Scripts in core (remove old one, load new one and add to Core)
                            var oldScript = ConfigurationSettings.ScriptByFileName(path);

                            if (oldScript != null)
                                ConfigurationSettings.RemoveScript(oldScript);

                            // The resource is looked up by the script's file name exactly as
                            // listed in DefaultScripts. GetObject returns null when no such
                            // resource exists, and then the write below is skipped.
                            var bytes = ScriptLibrary.Properties.Resources.ResourceManager.GetObject(script);

                            if (bytes != null)
                                File.WriteAllBytes(path, (byte[]) bytes);

                            var newScript = ConfigurationSettings.LoadScript(path);

                            Core.Core.Instance.addScripts(new[] { newScript });
                        }

                        // Shown once after the loop, with the same message the import commands
                        // show on success.
                        RestartWindow.Show(Resources.messageImport);
                    }
                }
                catch
                {
                    xLog.LogMethod(this, "OnExecute");
                    throw;
                }
            }
        }

        /// <summary>
        /// Stub like AppearanceCommand, gated on SETTINGS_SOUNDS; the language-pack command below
        /// shares that permission.
        /// </summary>
        public class SoundsCommand : PermissionedCommand<Object>
        {
            public static readonly SoundsCommand Instance = new SoundsCommand();

            protected SoundsCommand() : base(Database.Permission.SETTINGS_SOUNDS, false) { }

            override protected Task OnExecute(Object parameter)
            {
                return Task.FromResult(true);
            }
        }

        public class SoundsLanguagePackConfigureCommand : PermissionedCommand<Object>
        {
            public static readonly SoundsLanguagePackConfigureCommand Instance = new SoundsLanguagePackConfigureCommand();

            protected SoundsLanguagePackConfigureCommand() : base(Database.Permission.SETTINGS_SOUNDS, false) { }

            /// <summary>
            /// The dialog returns null when the user cancels, and nothing further happens.
            /// Otherwise an indeterminate progress dialog stays open while up to three restores run
            /// one after another. Each runs only if its flag is set, and all read from the same
            /// chosen Folder.
            /// </summary>
            override protected async Task OnExecute(Object parameter)
            {
                try
                {
                    var dialogResult = await LanguagePackConfigurationDialogPage.ShowAndWaitAsync();

                    if (dialogResult == null) return;

                    var dialog = new ProgressDialogPage { IsIndeterminate = true };

                    dialog.Show();

                    if (dialogResult.IsArenaSoundsEnabled)
                    {
                        // The message is switched before each awaited restore, so the dialog names
                        // the step that is currently running.
                        dialog.message = Resources.command_SoundsLanguagePackConfig_Progress_ArenaSoundsConfigure;

                        await ConfigurationSettings.RestorePlaylistsAsync(dialogResult.Folder);
                    }

                    if (dialogResult.IsGamesetsSoundsEnabled)
                    {
                        dialog.message = Resources.command_SoundsLanguagePackConfig_Progress_BlastersSoundsConfigure;

                        await ConfigurationSettings.RestoreGamesetsSoundList(dialogResult.Folder);
                    }

                    if (dialogResult.IsGamebasesSoundsEnabled)
                    {
                        dialog.message = Resources.command_SoundsLanguagePackConfig_Progress_GamebasesSoundsConfigure;

                        await ConfigurationSettings.RestoreGamebasesSoundList(dialogResult.Folder);
                    }

                    // Reached only after every enabled restore has completed; with all three flags
                    // off the dialog opens and closes at once.
                    await dialog.CloseAsync();
                }
                catch
                {
                    xLog.LogMethod(this, "OnExecute");
                    throw;
                }
            }
        }

        /// <summary>
        /// Stub like AppearanceCommand, gated on SETTINGS_DASHBOARDS.
        /// </summary>
        public class DashboardsCommand : PermissionedCommand<Object>
        {
            public static readonly DashboardsCommand Instance = new DashboardsCommand();

            protected DashboardsCommand() : base(Database.Permission.SETTINGS_DASHBOARDS, false) { }

            override protected Task OnExecute(Object parameter)
            {
                return Task.FromResult(true);
            }
        }

        /// <summary>
        /// dialog and downloadedFile hold the progress page and the target file that the two
        /// WebClient handlers below read.
        /// </summary>
        public class ApplicationUpdateCommand : PermissionedCommand<Object>
        {
            public static readonly ApplicationUpdateCommand Instance = new ApplicationUpdateCommand();

            private ProgressDialogPage dialog;
            private string downloadedFile;

            protected ApplicationUpdateCommand() : base(Database.Permission.SETTINGS_APPLICATION_UPDATE, false) { }

            override protected async Task OnExecute(Object parameter)
            {
                // Hands Resources.aboutUrl4 to the shell through Process.Start, which opens it
                // with whatever the system associates with it. Nothing is awaited, so the returned
                // task is already complete.
                Process.Start(new ProcessStartInfo(Resources.aboutUrl4));
            }

            /// <summary>
            /// Runs when a download ends. A cancelled download stops here. Otherwise the progress
            /// dialog closes, downloadedFile is started as a process and the application shuts
            /// down.
            /// </summary>
            private async void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
            {
                try
                {
                    if (!e.Cancelled)
                    {
                        await dialog.CloseAsync();

                        Process.Start(downloadedFile);

                        Application.Current.Shutdown();
                    }
                }
                catch
                {
                    xLog.LogMethod(this, "client_DownloadFileCompleted");
                    throw;
                }
            }

            /// <summary>
            /// Checks the dialog's cancellation token on each progress report. Once cancelled, it
            /// cancels the WebClient that raised the event, which then completes with Cancelled
            /// set. Otherwise it forwards bytes received and total to the dialog; WebClient reports
            /// the total as -1 when the server sends no length.
            /// </summary>
            private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
            {
                try
                {
                    if (dialog.CancellationToken.IsCancellationRequested)
                    {
                        (sender as WebClient).CancelAsync();
                    }
                    else
                    {
                        dialog.updateProgress(e.BytesReceived, e.TotalBytesToReceive, null);
                    }
                }
                catch
                {
                    xLog.LogMethod(this, "client_DownloadProgressChanged");
                    throw;
                }
            }
        }

        /// <summary>
        /// Writes an adapter's current IsDhcpServerEnabled value to its stored DhcpSettings row.
        /// The adapter must already carry the new state, since this command only persists it.
        /// </summary>
        public class DhcpSwitchCommand : PermissionedCommand<NetAdapter>
        {
            public static readonly DhcpSwitchCommand Instance = new DhcpSwitchCommand();

            protected DhcpSwitchCommand() : base(Database.Permission.SETTINGS_DHCP_ON_AND_OFF, false) { }

            /// <summary>
            /// A null adapter disables the command. OnExecute repeats the check, so a direct call
            /// with null returns quietly instead of touching the database.
            /// </summary>
            public override bool OnCanExecute(NetAdapter parameter)
            {
                return parameter != null;
            }

            override protected async Task OnExecute(NetAdapter parameter)
            {
                try
                {
                    if (!OnCanExecute(parameter))
                        return;

                    await DatabaseContext.BeginTransactionAndSaveAsync((db) =>
                    {
                        // Finds the row whose NetworkCardId equals the adapter's SettingID and
                        // sets IsEnabled inside the transaction that BeginTransactionAndSaveAsync
                        // opens and saves.
                        db.DhcpSettings.FirstOrDefault(s => s.NetworkCardId.Equals(parameter.SettingID)).IsEnabled = parameter.IsDhcpServerEnabled;
                    });
                }
                catch
                {
                    xLog.LogMethod(this, "OnExecute");
                    throw;
                }
            }
        }

        /// <summary>
        /// Gated separately from switching: SETTINGS_DHCP_EDIT instead of SETTINGS_DHCP_ON_AND_OFF.
        /// </summary>
        public class DhcpEditCommand : PermissionedCommand<NetAdapter>
        {
            public static readonly DhcpEditCommand Instance = new DhcpEditCommand();

            protected DhcpEditCommand() : base(Database.Permission.SETTINGS_DHCP_EDIT, false) { }

            public override bool OnCanExecute(NetAdapter parameter)
            {
                return parameter != null;
            }

            override protected async Task OnExecute(NetAdapter parameter)
            {
                try
                {
                    if (!OnCanExecute(parameter))
                        return;

                    // Opens the edit dialog for the adapter and waits until it closes; this
                    // command itself stores nothing.
                    await new DhcpServerEditDialogPage(parameter).ShowAndWaitAsync();
                }
                catch
                {
                    xLog.LogMethod(this, "OnExecute");
                    throw;
                }
            }
        }

        public class RecoveryConfigRestoreCommand : PermissionedCommand<Object>
        {
            public static readonly RecoveryConfigRestoreCommand Instance = new RecoveryConfigRestoreCommand();

            protected RecoveryConfigRestoreCommand() : base(Database.Permission.SETTINGS_RECOVERY, false) { }

            /// <summary>
            /// Only passes a new, empty Exception to RestoreWindow.ShowError; no files or settings
            /// are touched.
            /// </summary>
            override protected async Task OnExecute(Object parameter)
            {
                try
                {
                    RestoreWindow.ShowError(new Exception());
                }
                catch
                {
                    xLog.LogMethod(this, "OnExecute");
                    throw;
                }
            }
        }

        public class RecoveryConfigExportCommand : PermissionedCommand<Object>
        {
            public static readonly RecoveryConfigExportCommand Instance = new RecoveryConfigExportCommand();

            protected RecoveryConfigExportCommand() : base(Database.Permission.SETTINGS_RECOVERY, false) { }

            /// <summary>
            /// Zips the whole application data folder, database included, into a file the user
            /// picks.
            /// </summary>
            override protected async Task OnExecute(Object parameter)
            {
                try
                {
                    var locale = ConfigurationSettings.Locale();
                    // The default name joins the locale and the local time as two-digit day,
                    // month, four-digit year, underscore, then 24-hour hours, minutes and seconds.
                    // The filter shows only archives for the current locale, which is the same
                    // pattern the config import dialog uses.
                    var defaultFileName = $"archive_{locale}_{DateTime.Now:ddMMyyyy_HHmmss}";
                    var dbFile = System.IO.Path.Combine(ConfigurationSettings.ApplicationDataFolder, "db.sqlite");
                    var tempFile = System.IO.Path.Combine(ConfigurationSettings.ApplicationDataFolder, "temp.zip");
                    var directory = ConfigurationSettings.BackupDataFolder;

                    // Creates the backup folder on first use so the dialog's InitialDirectory
                    // exists.
                    if (!Directory.Exists(directory))
                        Directory.CreateDirectory(directory);

                    var dlg = new SaveFileDialog()
                    {
                        FileName = defaultFileName,
                        DefaultExt = ".zip",
                        Filter = $"Zip files (.zip)|archive_{locale}_*.zip",
                        InitialDirectory = directory
                    };

                    var result = dlg.ShowDialog();

                    // ShowDialog returns a nullable bool, and only true, a confirmed choice,
                    // continues. False or null leaves everything as it was, and the finally below
                    // is never entered.
                    if (result == true)
                    {
                        try
                        {
                            using (var wait = new WaitWindow())
                            {
                                wait.Show();
                                // Abort stays raised for the whole time the connection is closed
                                // and is cleared in the finally. The one-second pause comes before
                                // the close.
                                GlobalSettings.Instance.Abort = true;

                                Thread.Sleep(1000);

                                // Closing the shared connection lets the archive include db.sqlite
                                // while no connection from this context holds it open.
                                DatabaseContext.Instance.Database.Connection.Close();

                                // CreateFromDirectory runs on a pool thread so the UI thread stays
                                // free while the wait window is shown. The window is disposed when
                                // the using block ends, before the finally runs.
                                await Task.Run(() =>
                                {
                                    // Entries are stored relative to ApplicationDataFolder,
                                    // without the folder itself, which is the layout
                                    // RecoveryConfigImportCommand extracts back into that folder.
                                    ZipFile.CreateFromDirectory(ConfigurationSettings.ApplicationDataFolder, dlg.FileName);
                                });
                            }

                            // The return still passes through finally, so the connection reopens
                            // and Abort clears on success and on failure alike.
                            return;
                        }
                        finally
                        {
                            DatabaseContext.Instance.Database.Connection.Open();
                            GlobalSettings.Instance.Abort = false;
                        }
                    }
                }
                catch
                {
                    xLog.LogMethod(this, "OnExecute");
                    throw;
                }
            }
        }

        public class RecoveryConfigImportCommand : PermissionedCommand<Object>
        {
            public static readonly RecoveryConfigImportCommand Instance = new RecoveryConfigImportCommand();

            protected RecoveryConfigImportCommand() : base(Database.Permission.SETTINGS_RECOVERY, false) { }

            /// <summary>
            /// Replaces the entire application data folder with the contents of a chosen archive,
            /// then asks for a restart. The success or failure message depends on whether
            /// extraction finished.
            /// </summary>
            override protected async Task OnExecute(Object parameter)
            {
                try
                {
                    var locale = ConfigurationSettings.Locale();
                    var defaultFileName = $"archive_{DateTime.Now:ddMMyyyy_HHmmss}";
                    var dbFile = System.IO.Path.Combine(ConfigurationSettings.ApplicationDataFolder, "db.sqlite");
                    var directory = ConfigurationSettings.BackupDataFolder;

                    if (!Directory.Exists(directory))
                        Directory.CreateDirectory(directory);

                    var dlg = new OpenFileDialog()
                    {
                        DefaultExt = ".zip",
                        Filter = $"Zip files (.zip)|archive_{locale}_*.zip",
                        InitialDirectory = directory
                    };

                    var result = dlg.ShowDialog();

                    WaitWindow wait = null;
                    var imported = false;

                    if (result == true)
                    {
                        try
                        {
                            wait = new WaitWindow();

                            wait.Show();
                            GlobalSettings.Instance.Abort = true;

                            Thread.Sleep(1000);

                            DatabaseContext.Instance.Database.Connection.Close();

                            // A second one-second pause follows the close, before any file in the
                            // data folder is deleted.
                            Thread.Sleep(1000);

                            // The archive is opened before the data folder is deleted. A missing
                            // file, or a file that is not a zip, therefore fails while the old
                            // data is still in place.
                            using (FileStream fs = new FileStream(dlg.FileName, FileMode.Open))
                            using (ZipArchive arch = new ZipArchive(fs, ZipArchiveMode.Read))
                            {
                                // The folder is removed and recreated empty because
                                // ExtractToDirectory throws when a file it would write already
                                // exists.
                                if (Directory.Exists(ConfigurationSettings.ApplicationDataFolder))
                                    Directory.Delete(ConfigurationSettings.ApplicationDataFolder, true);

                                Directory.CreateDirectory(ConfigurationSettings.ApplicationDataFolder);

                                await Task.Run(() =>
                                {
                                    arch.ExtractToDirectory(ConfigurationSettings.ApplicationDataFolder);
                                });
                            }
                            // Set only after extraction completes. Any exception leaves it false,
                            // so the prompt shows messageImportFailed, while the exception still
                            // reaches the outer catch.
                            imported = true;
                        }
                        finally
                        {
                            // The connection is not reopened and Abort is not cleared here; the
                            // restart prompt follows in every case that entered the try.
                            wait.Close();

                            RestartWindow.Show(imported ? Resources.messageImport : Resources.messageImportFailed);
                        }
                    }
                }
                catch
                {
                    xLog.LogMethod(this, "OnExecute");
                    throw;
                }
            }
        }

        public class RecoveryScenarioExportCommand : PermissionedCommand<Object>
        {
            public static readonly RecoveryScenarioExportCommand Instance = new RecoveryScenarioExportCommand();

            protected RecoveryScenarioExportCommand() : base(Database.Permission.SETTINGS_RECOVERY, false) { }

            /// <summary>
            /// Lets the user pick a script_ zip name in the backup folder, then archives the
            /// Scripts folder into it through BackupScenarios.
            /// </summary>
            override protected async Task OnExecute(Object parameter)
            {
                try
                {
                    var defaultFileName = $"script_{DateTime.Now:ddMMyyyy_HHmmss}";
                    var directory = ConfigurationSettings.BackupDataFolder;

                    if (!Directory.Exists(directory))
                        Directory.CreateDirectory(directory);

                    var dlg = new SaveFileDialog()
                    {
                        FileName = defaultFileName,
                        DefaultExt = ".zip",
                        Filter = "Zip files (.zip)|script_*.zip",
                        InitialDirectory = directory
                    };

                    var result = dlg.ShowDialog();

                    if (result == true)
                        BackupScenarios(dlg.FileName);
                }
                catch
                {
                    xLog.LogMethod(this, "OnExecute");
                    throw;
                }
            }

            /// <summary>
            /// Zips the contents of the Scripts folder under ApplicationDataFolder into fileName,
            /// with paths relative to Scripts, the layout RestoreScenarios expects. Being public
            /// and static, it needs no command instance, and it touches no database state.
            /// </summary>
            public static void BackupScenarios(String fileName)
            {
                var fullPath = System.IO.Path.Combine(ConfigurationSettings.ApplicationDataFolder, "Scripts");

                ZipFile.CreateFromDirectory(fullPath, fileName);
            }
        }

        public class RecoveryScenarioImportCommand : PermissionedCommand<Object>
        {
            public static readonly RecoveryScenarioImportCommand Instance = new RecoveryScenarioImportCommand();

            protected RecoveryScenarioImportCommand() : base(Database.Permission.SETTINGS_RECOVERY, false) { }

            override protected async Task OnExecute(Object parameter)
            {
                try
                {
                    var defaultFileName = $"script_{DateTime.Now:ddMMyyyy_HHmmss}";
                    var directory = ConfigurationSettings.BackupDataFolder;

                    if (!Directory.Exists(directory))
                        Directory.CreateDirectory(directory);

                    // The filter puts manual script_ exports and the
                    // RegularBackupScriptsFileDialogMask pattern in one entry, joined by a
                    // semicolon.
                    var dlg = new OpenFileDialog()
                    {
                        DefaultExt = ".zip",
                        Filter = "Zip files (.zip)|script_*.zip;" + RegularDatabaseBackupModel.RegularBackupScriptsFileDialogMask,
                        InitialDirectory = directory
                    };

                    var result = dlg.ShowDialog();

                    if (result == true)
                        RestoreScenarios(dlg.FileName);
                }
                catch
                {
                    xLog.LogMethod(this, "OnExecute");
                    throw;
                }
            }

            /// <summary>
            /// Replaces the Scripts folder under ApplicationDataFolder with the archive's contents
            /// and asks for a restart. Scripts already loaded in memory are not updated here.
            /// </summary>
            public static void RestoreScenarios(String filePath)
            {
                var path = System.IO.Path.Combine(ConfigurationSettings.ApplicationDataFolder, "Scripts");

                // OpenRead runs first, so an unreadable archive throws before the existing scripts
                // are deleted. The delete and recreate are needed because ExtractToDirectory will
                // not overwrite existing files.
                using (ZipArchive arch = ZipFile.OpenRead(filePath))
                {
                    if (Directory.Exists(path))
                        Directory.Delete(path, true);

                    Directory.CreateDirectory(path);

                    arch.ExtractToDirectory(path);
                }

                RestartWindow.Show(Resources.messageImport);
            }
        }

        public class RecoveryDatabaseExportCommand : PermissionedCommand<Object>
        {
            public static readonly RecoveryDatabaseExportCommand Instance = new RecoveryDatabaseExportCommand();

            protected RecoveryDatabaseExportCommand() : base(Database.Permission.SETTINGS_RECOVERY, false) { }

            /// <summary>
            /// Same dialog flow as the config export, but the chosen file receives only the
            /// database, through BackupDatabase.
            /// </summary>
            override protected async Task OnExecute(Object parameter)
            {
                try
                {
                    var locale = ConfigurationSettings.Locale();
                    // Uses the config archive's naming scheme with a db_ prefix: locale, then the
                    // day-month-year and time stamp. The filter below keeps the current locale's
                    // db_ archives in view.
                    var defaultFileName = $"db_{locale}_{DateTime.Now:ddMMyyyy_HHmmss}";
                    var directory = ConfigurationSettings.BackupDataFolder;

                    if (!Directory.Exists(directory))
                        Directory.CreateDirectory(directory);

                    var dlg = new SaveFileDialog()
                    {
                        FileName = defaultFileName,
                        DefaultExt = ".zip",
                        Filter = $"Zip files (.zip)|db_{locale}_*.zip",
                        InitialDirectory = directory
                    };

                    var result = dlg.ShowDialog();

                    if (result == true)
                        BackupDatabase(dlg.FileName);
                }
                catch
                {
                    xLog.LogMethod(this, "OnExecute");
                    throw;
                }
            }

            /// <summary>
            /// Writes a zip whose only entry is db.sqlite, at the archive root, copied from the
            /// application data folder. FileMode.Create replaces any existing file at filePath. The
            /// finally reopens the connection and clears Abort even when the copy fails, so no
            /// restart is needed after a backup.
            /// </summary>
            public static void BackupDatabase(String filePath)
            {
                try
                {
                    var dbFile = System.IO.Path.Combine(ConfigurationSettings.ApplicationDataFolder, "db.sqlite");
                    GlobalSettings.Instance.Abort = true;

                    Thread.Sleep(1000);

                    DatabaseContext.Instance.Database.Connection.Close();

                    using (FileStream fs = new FileStream(filePath, FileMode.Create))
                    using (ZipArchive arch = new ZipArchive(fs, ZipArchiveMode.Create))
                        arch.CreateEntryFromFile(dbFile, "db.sqlite");
                }
                finally
                {
                    DatabaseContext.Instance.Database.Connection.Open();
                    GlobalSettings.Instance.Abort = false;
                }
            }
        }

        public class RecoveryDatabaseImportCommand : PermissionedCommand<Object>
        {
            public static readonly RecoveryDatabaseImportCommand Instance = new RecoveryDatabaseImportCommand();

            protected RecoveryDatabaseImportCommand() : base(Database.Permission.SETTINGS_RECOVERY, false) { }

            /// <summary>
            /// Same dialog flow as the export, but hands the chosen file to Restore, which always
            /// ends with a restart prompt.
            /// </summary>
            override protected async Task OnExecute(Object parameter)
            {
                try
                {
                    var locale = ConfigurationSettings.Locale();
                    var defaultFileName = $"db_{DateTime.Now:ddMMyyyy_HHmmss}";
                    var directory = ConfigurationSettings.BackupDataFolder;

                    if (!Directory.Exists(directory))
                        Directory.CreateDirectory(directory);

                    var dlg = new OpenFileDialog()
                    {
                        DefaultExt = ".zip",
                        Filter = $"Zip files (.zip)|db_{locale}_*.zip;" + RegularDatabaseBackupModel.RegularBackupDatabaseFileDialogMask,
                        InitialDirectory = directory
                    };

                    var result = dlg.ShowDialog();

                    if (result == true)
                        Restore(dlg.FileName);
                }
                catch
                {
                    xLog.LogMethod(this, "OnExecute");
                    throw;
                }
            }

            /// <summary>
            /// Replaces db.sqlite from the archive and always ends with the restart prompt, showing
            /// the failure message when anything before imported = true threw. The connection is
            /// left closed, so a restart follows either way.
            /// </summary>
            public static void Restore(String filePath)
            {
                var imported = false;
                try
                {
                    var dbFile = System.IO.Path.Combine(ConfigurationSettings.ApplicationDataFolder, "db.sqlite");
                    GlobalSettings.Instance.Abort = true;

                    Thread.Sleep(1000);

                    DatabaseContext.Instance.Database.Connection.Close();

                    Thread.Sleep(1000);

                    // The archive opens before db.sqlite is removed, so an unreadable file leaves
                    // the current database in place.
                    using (FileStream fs = new FileStream(filePath, FileMode.Open))
                    using (ZipArchive arch = new ZipArchive(fs, ZipArchiveMode.Read))
                    {
                        // Only db.sqlite is removed before extracting into the whole data folder.
                        // Archives from BackupDatabase, whose only entry is db.sqlite, extract
                        // cleanly; an entry naming any other existing file makes
                        // ExtractToDirectory throw.
                        if (File.Exists(dbFile))
                            File.Delete(dbFile);

                        arch.ExtractToDirectory(ConfigurationSettings.ApplicationDataFolder);
                    }
                    imported = true;
                }
                finally
                {
                    RestartWindow.Show(imported ? Resources.messageImport : Resources.messageImportFailed);
                }
            }
        }

        /// <summary>
        /// Plain ICommand with no permission gate. CanExecute returns true for any parameter and
        /// CanExecuteChanged is never raised, so all input checks happen in Execute.
        /// </summary>
        public class SendFeedbackCommand : ICommand
        {
            public static readonly SendFeedbackCommand Instance = new SendFeedbackCommand();

            protected SendFeedbackCommand() { }

            public event EventHandler CanExecuteChanged;

            public bool CanExecute(Object parameter)
            {
                return true;
            }

            /// <summary>
            /// Expects a FeedbackDataModel; any other parameter, or null, becomes null through the
            /// as cast and is handled as invalid data. Valid data is mailed, and the user sees a
            /// success or an error window depending on the send result.
            /// </summary>
            public void Execute(Object parameter)
            {
                var dataModel = parameter as FeedbackDataModel;

                if (dataModel == null || !dataModel.IsValid)
                {
                    ShowErrorMessage(Resources.FeedbackTitle, Resources.FeedbackMessageInvalidData);
                }
                else
                {
                    if (SendFeedbackEmail(dataModel))
                    {
                        ShowSuccessMessage(Resources.FeedbackTitle, Resources.FeedbackMessageSuccess);
                    }
                    else
                    {
                        ShowErrorMessage(Resources.FeedbackTitle, Resources.FeedbackMessageError);
                    }
                }
            }

            /// <summary>
            /// Builds an HTML message whose subject and body carry the sender's Email and Text as
            /// entered. The fixed addresses decide who sends and who receives.
            /// </summary>
            private bool SendFeedbackEmail(FeedbackDataModel dataModel)
            {
                var toAddress = "support@vendor-office.example";
                var fromAddress = "noreply@vendor-mail.example";
                var subject = "Galmezo feedback message from " + dataModel.Email;
                var body = $"<p>From: {dataModel.Email}</p><p>Message: {dataModel.Text}</p>";

                return SendEmail(fromAddress, toAddress, subject, body);
            }

            /// <summary>
            /// Returns true only when Send completes. Any exception, from address parsing,
            /// connecting, authenticating or sending, is caught and reported as false. Host, port
            /// and password come from application settings, SSL is always on, and the sender
            /// address is also the login name.
            /// </summary>
            private static Boolean SendEmail(String fromAddress, String toAddress, String subject, String message)
            {
                try
                {
                    var from = new MailAddress(fromAddress, "Galmezo feedback");
                    var to = new MailAddress(toAddress);
                    var m = new MailMessage(from, to);
                    m.Subject = subject;
                    m.Body = message;
                    m.IsBodyHtml = true;

                    var smtp = new SmtpClient()
                    {
                        Host = Properties.Settings.Default.FeedbackSmtpHost,
                        Port = Properties.Settings.Default.FeedbackSmtpPort,
                        EnableSsl = true,
                        Credentials = new NetworkCredential(fromAddress, Properties.Settings.Default.FeedbackSmtpPassword)
                    };

                    smtp.Send(m);
                    smtp.Dispose();
                    m.Dispose();

                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            /// <summary>
            /// Both message helpers fill the window's buttonTitle and buttonMessage elements and
            /// block in ShowDialog until the user closes the window.
            /// </summary>
            private void ShowErrorMessage(String title, String message)
            {
                var window = new MessageWindow();

                window.buttonTitle.Text = title;
                window.buttonMessage.Text = message;
                window.ShowDialog();
            }

            private void ShowSuccessMessage(String title, String message)
            {
                var window = new SuccessWindow();

                window.buttonTitle.Text = title;
                window.buttonMessage.Text = message;
                window.ShowDialog();
            }
        }

        /// <summary>
        /// Holds the two feedback fields; the constructor copies both as given, without trimming or
        /// validating.
        /// </summary>
        public class FeedbackDataModel
        {
            public FeedbackDataModel(String email, String text)
            {
                this.Email = email;
                this.Text = text;
            }

            public String Email { get; set; }
            public String Text { get; set; }

            /// <summary>
            /// True only when Email and Text both contain a non-whitespace character; for example,
            /// an Email of three spaces makes it false. The email format itself is not checked.
            /// </summary>
            public Boolean IsValid
            {
                get { return !String.IsNullOrWhiteSpace(this.Email) && !String.IsNullOrWhiteSpace(this.Text); }
            }
        }

        /// <summary>
        /// Calls WebExtensions.FacebookLogout and confirms with a success window. It does not check
        /// IsLoggedIn first, and CanExecute is true for any parameter.
        /// </summary>
        public class FacebookLogoutCommand : ICommand
        {
            public static readonly FacebookLogoutCommand Instance = new FacebookLogoutCommand();

            public event EventHandler CanExecuteChanged;

            protected FacebookLogoutCommand() { }

            /// <summary>
            /// Read from WebExtensions on every access; nothing is cached in this command.
            /// </summary>
            public Boolean IsLoggedIn
            {
                get { return WebExtensions.IsFacebookLoggedIn(); }
            }

            public bool CanExecute(Object parameter)
            {
                return true;
            }

            public void Execute(Object parameter)
            {
                WebExtensions.FacebookLogout();

                var title = Resources.Facebook_SignOutTitle;
                var message = Resources.Facebook_SignOutMessage;

                var window = new SuccessWindow();

                window.buttonTitle.Text = title;
                window.buttonMessage.Text = message;
                window.ShowDialog();
            }
        }
    }
}
