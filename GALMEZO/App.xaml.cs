/*
 * Runs the WPF application from its own entry point. During startup it initializes the database
 * while reporting progress on the splash screen, applies the culture, and stores a started event
 * and a closed event. It then prepares the script, playlist and image folders before the main
 * window loads. A thread-pool timer restamps the closed event every second, so the stored closing
 * time follows the last moment the app was running. Unhandled exceptions go to an error window
 * unless BlockedError is set, and the temporary folder is emptied on exit.
 */
using System;
using System.Configuration;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.IO;
using System.Timers;
using BaseExtentionLibrary;
using BaseExtentionLibrary.Extentions;
using GALMEZO.Core.Scripts;
using GALMEZO.Database;
using GALMEZO.Views;

namespace GALMEZO
{
    using System.Globalization;
    using System.IO.Compression;
    using ScriptLibrary;
    using View = Views;

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static App Instance;

        /// <summary>
        /// WPF needs its UI thread to be a single-threaded apartment, and Main creates and runs the
        /// App itself, so the attribute must stay here.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            try
            {
                Instance = new App();
                Instance.InitializeComponent();
                Instance.Run();
            }
            catch (Exception ex)
            {
                // Exceptions that escape Run end here and are shown to the user, including the one
                // OnStartup rethrows after a failed database initialization.
                ErrorWindow.ShowError(ex);
            }
        }

        /// <summary>
        /// While true, the domain-wide handler below shows no error window.
        /// </summary>
        public bool BlockedError = false;

        public System.Threading.Timer closedUpdateTimer;

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The exception may arrive on any thread, so the error window is shown through the
            // dispatcher on the UI thread.
            if (!BlockedError)
                Dispatcher.Invoke(() => ErrorWindow.ShowError(e.ExceptionObject as Exception));
        }

        protected override void OnExit(ExitEventArgs e)
        {
            try
            {
                // Cleanup failures are swallowed, so base.OnExit still runs and shutdown
                // completes.
                ConfigurationSettings.TmpDirectory.ClearFolder();
            }
            catch {}
            finally { base.OnExit(e); }
        }

        /// <summary>
        /// Called on a thread-pool thread every second; once GlobalSettings.Instance.Abort is set,
        /// ticks return without writing.
        /// </summary>
        private async void onClosedUpdateTimer(object state)
        {
            if (GlobalSettings.Instance.Abort)
                return;

            var closedEvent = state as AppClosedEvent;

            // The timer state is the same AppClosedEvent object added in OnStartup, so each tick
            // moves its time to now and saves it.
            await DatabaseContext.BeginTransactionAndSaveAsync(
                db => { closedEvent.TimeAsDateTime = DateTime.Now; });
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // The English-only build forces "en" here so the splash screen starts in English; the
            // configured language replaces it once the database is loaded.
            if (GlobalSettings.IsOnlyEnglishVersion)
            {
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.GetCultureInfo("en");
                CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.GetCultureInfo("en");
            }

            View.SplashScreen.Start();
            ConfigurationSettings.CreateApplicationDataFolderIfNotExists();

            if (!System.IO.Directory.Exists(ConfigurationSettings.ScriptsFolder))
                System.IO.Directory.CreateDirectory(ConfigurationSettings.ScriptsFolder);

            try
            {
                DatabaseContext.Initialize(p => View.SplashScreen.Update(p.Item1, p.Item2));
            }
            catch (Exception ex)
            {
                xLog.LogException(ex);
                // The failure is logged first and then propagates out of startup to the handler in
                // Main.
                throw ex;
            }

            View.SplashScreen.Update(update: "Data initializing...");

            AppDomain.CurrentDomain.SetThreadPrincipal(new GalmezoPrincipal());

            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.GetCultureInfo(GlobalSettings.Instance.Language);
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.GetCultureInfo(GlobalSettings.Instance.Language);

            var startedEvent = new AppStartedEvent();
            var closedEvent = new AppClosedEvent();

            // Wait blocks until both events are saved, so the timer never restamps an event that
            // has not been stored yet.
            DatabaseContext.BeginTransactionAndSaveAsync(db =>
                {
                    db.Events.Add(startedEvent);
                    db.Events.Add(closedEvent);
                }).Wait();

            // A due time of 0 fires the first update at once, and later updates follow every 1000
            // ms.
            closedUpdateTimer = new System.Threading.Timer(onClosedUpdateTimer, closedEvent, 0, 1000);

            // A default script is copied from the embedded resources only when no file of that
            // name exists, so existing files are never overwritten.
            foreach (var script in ConfigurationSettings.DefaultScripts)
            {
                var scriptPath = Path.Combine(ConfigurationSettings.ScriptsFolder, script);
                if (!File.Exists(scriptPath))
                {
                    var resource = ScriptLibrary.Properties.Resources.ResourceManager.GetObject(script);
                    if (resource != null)
                        File.WriteAllBytes(scriptPath, (byte[]) resource);
                }
            }

            if (!Directory.Exists(ConfigurationSettings.PlaylistsFolder))
                Directory.CreateDirectory(ConfigurationSettings.PlaylistsFolder);

            Playlist.PathToPlaylists = ConfigurationSettings.PlaylistsFolder;

            ConfigurationSettings.LoadPlaylists();
            ConfigurationSettings.LoadSoundLists();

            if (!Directory.Exists(ConfigurationSettings.ImagesFolder))
                ConfigurationSettings.RestoreImageDirectiory();

            if (!Directory.Exists(ConfigurationSettings.ExportImagesFolder))
                Directory.CreateDirectory(ConfigurationSettings.ExportImagesFolder);

            ConfigurationSettings.RestoreExportImageDirectiory();

            View.SplashScreen.Update(update: "Main window loading...");
            // The handler is attached only at this point, so failures earlier in startup do not
            // reach it.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            base.OnStartup(e);

            RegularDatabaseBackup.Instance.Initialize();
        }
    }
}
