/*
 * Backs the settings page, whose nested Model view-model mostly reads and writes through to
 * GlobalSettings.Instance and raises PropertyChanged so bindings refresh. Button handlers pick or
 * clear image file paths for the info window, print and export. Hyperlink handlers write localized
 * PDF resources to the docs folder and open them. The Model also lists NAudio output devices and
 * builds one ScreenSettings per monitor; setting a screen's Type opens or closes an InfoWindow on
 * it and saves the choice to the database. ApplicationUpdator is a shared instance that loads
 * cached update info from the database, then polls an update server every ten minutes or when
 * CheckUpdates wakes it.
 */
using BaseExtentionLibrary;
using BaseExtentionLibrary.Extentions;
using GALMEZO.Database;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;
using DocLibrary.Properties;
using GALMEZO.Core;
using NAudio.Wave;
using GALMEZO.Core.Scripts;
using static GALMEZO.Core.Scripts.Team;
using System.Net;
using System.IO;
using GALMEZO.Properties;

namespace GALMEZO.Views.Pages
{
    using System.Windows.Forms;

    /// <summary>
    /// Interaktionslogik für SettingsPage.xaml
    /// </summary>
    public partial class SettingsPage : Page
    {
        /// <summary>
        /// Created once in the constructor and also set as DataContext, so the XAML bindings and
        /// the click handlers work on the same Model instance.
        /// </summary>
        public Model Context { get; protected set; }

        /// <summary>
        /// Builds the XAML tree, then creates the Model, which enumerates audio devices and
        /// monitors and may open info windows while stored screen types are restored.
        /// </summary>
        public SettingsPage() {
            try {
                InitializeComponent();
                Context = new Model();
                DataContext = Context;
            }
            catch {
                // This catch pattern recurs throughout the file: the log call records the owning
                // object and a method label, and the bare throw rethrows the original exception
                // with its stack trace intact.
                xLog.LogMethod( this, ".ctor" );
                throw;
            }
        }

        /// <summary>
        /// Shared handler for the five Choose buttons: the sender decides both the start folder
        /// under ImagesFolder and which Model property receives the picked path. For example,
        /// ButtonChoosePrintLogo opens the dialog in ImagesFolder plus \Print\Logo and, on OK,
        /// writes the full file name to Context.PrintLogo. A sender matching no button still opens
        /// the dialog in ImagesFolder itself, and the result is then not stored anywhere.
        /// </summary>
        private void ChooseButton_Click( object sender, RoutedEventArgs e ) {
            try {
                var image = string.Empty;
                var path = ConfigurationSettings.ImagesFolder;
                if (sender.Equals( ButtonChooseInfoWindowBackground )) {
                    image = Context.InfoWindowBackground;
                    path += @"\Visuals\Background";
                }
                else if (sender.Equals( ButtonChooseInfoWindowLogo )) {
                    image = Context.InfoWindowLogo;
                    path += @"\Visuals\Logo";
                }
                else if (sender.Equals( ButtonChoosePrintLogo )) {
                    image = Context.PrintLogo;
                    path += @"\Print\Logo";
                }
                else if (sender.Equals( ButtonChoosePrintFooterBanner )) {
                    image = Context.PrintFooterBanner;
                    path += @"\Print\Running title";
                }
                else if (sender.Equals( ButtonChooseExportImage )) {
                    image = Context.ExportImage;
                    path += @"\Export";
                }

                // This is the Windows Forms dialog, brought in by the using inside the namespace,
                // so ShowDialog returns a DialogResult; it allows one file only and requires that
                // the file exists.
                var openFileDialog = new OpenFileDialog {
                    InitialDirectory = path, Multiselect = false, CheckFileExists = true, ShowReadOnly = false
                };
                // Cancelling leaves the current setting untouched; assigning through the Model
                // setter stores the path in GlobalSettings and notifies both the path and its
                // file-name property.
                if (openFileDialog.ShowDialog() == DialogResult.OK) {
                    if (sender.Equals( ButtonChooseInfoWindowBackground )) {
                        Context.InfoWindowBackground = openFileDialog.FileName;
                    }
                    else if (sender.Equals( ButtonChooseInfoWindowLogo )) {
                        Context.InfoWindowLogo = openFileDialog.FileName;
                    }
                    else if (sender.Equals( ButtonChoosePrintLogo )) {
                        Context.PrintLogo = openFileDialog.FileName;
                    }
                    else if (sender.Equals( ButtonChoosePrintFooterBanner )) {
                        Context.PrintFooterBanner = openFileDialog.FileName;
                    }
                    else if (sender.Equals( ButtonChooseExportImage )) {
                        Context.ExportImage = openFileDialog.FileName;
                    }
                }
            }
            catch {
                xLog.LogMethod( this, "ChooseButton_Click" );
                throw;
            }
        }

        /// <summary>
        /// Clearing sets the matching setting to null rather than an empty string;
        /// ExportImageFileName treats null as blank and returns an empty string.
        /// </summary>
        private void ClearButton_Click( object sender, RoutedEventArgs e ) {
            try {
                if (sender.Equals( ButtonClearInfoWindowBackground )) {
                    Context.InfoWindowBackground = null;
                }
                else if (sender.Equals( ButtonClearInfoWindowLogo )) {
                    Context.InfoWindowLogo = null;
                }
                else if (sender.Equals( ButtonClearPrintLogo )) {
                    Context.PrintLogo = null;
                }
                else if (sender.Equals( ButtonClearPrintFooterBanner )) {
                    Context.PrintFooterBanner = null;
                }
                else if (sender.Equals( ButtonClearExportImage )) {
                    Context.ExportImage = null;
                }
            }
            catch {
                xLog.LogMethod( this, "ClearButton_Click" );
                throw;
            }
        }

        /// <summary>
        /// Closes whatever info window each screen has open without changing its Type, so the
        /// stored choice in the database is kept for the next Model construction.
        /// </summary>
        public void closeAll() {
            try {
                foreach (var item in Context.Screens) {
                    item.closeWindow();
                }
            }
            catch {
                xLog.LogMethod( this, "closeAll" );
                throw;
            }
        }

        /// <summary>
        /// Extracts the start-guide PDF from the DocLibrary resources for the culture from
        /// ConfigurationSettings.Locale(), writes it to DocsFolder as Start.pdf and opens it. If
        /// the lookup returns null nothing is written, and any Start.pdf already in the folder is
        /// opened instead.
        /// </summary>
        private void Hyperlink_RequestNavigate( object sender, RequestNavigateEventArgs e ) {
            var data = DocLibrary.Properties.Resources.ResourceManager.GetObject( "Start",
                new System.Globalization.CultureInfo( ConfigurationSettings.Locale() ) );
            string file = Path.Combine( ConfigurationSettings.DocsFolder, "Start.pdf" );
            // The folder is created first because File.WriteAllBytes does not create missing
            // directories.
            if (!Directory.Exists( ConfigurationSettings.DocsFolder )) Directory.CreateDirectory( ConfigurationSettings.DocsFolder );
            // The cast expects the resource to be a byte array; an existing file of the same name
            // is overwritten.
            if (data != null) File.WriteAllBytes( file, (byte[]) data );
            // Blocks the calling UI thread for 500 ms before the file is handed to the system.
            System.Threading.Thread.Sleep( 500 );
            // Starting a process from a document path opens it in the program the system
            // associates with .pdf files.
            System.Diagnostics.Process.Start( new System.Diagnostics.ProcessStartInfo( file ) );
            // Marking the event handled stops the hyperlink from also navigating the page to its
            // NavigateUri.
            e.Handled = true;
        }

        /// <summary>
        /// Same steps as the start-guide handler, using the ScenariosDescription resource and file
        /// name.
        /// </summary>
        private void RequestNavigateScenariosDescriptions( object sender, RequestNavigateEventArgs e ) {
            var data = DocLibrary.Properties.Resources.ResourceManager.GetObject( "ScenariosDescription",
                new System.Globalization.CultureInfo( ConfigurationSettings.Locale() ) );
            string file = Path.Combine( ConfigurationSettings.DocsFolder, "ScenariosDescription.pdf" );
            if (!Directory.Exists( ConfigurationSettings.DocsFolder )) Directory.CreateDirectory( ConfigurationSettings.DocsFolder );
            if (data != null) File.WriteAllBytes( file, (byte[]) data );
            System.Threading.Thread.Sleep( 500 );
            System.Diagnostics.Process.Start( new System.Diagnostics.ProcessStartInfo( file ) );
            e.Handled = true;
        }

        /// <summary>
        /// Shows the release notes modally; the handler does not return until that window is
        /// closed.
        /// </summary>
        private void RequestNavigateReleaseNotes( object sender, RequestNavigateEventArgs e ) {
            var dlg = new ReleaseNotesWindow();
            dlg.ShowDialog();
            e.Handled = true;
        }

        /// <summary>
        /// Opens the hyperlink's own absolute URI with the system's default handler, such as a web
        /// address in the default browser.
        /// </summary>
        private void Hyperlink_RequestNavigate1( object sender, RequestNavigateEventArgs e ) {
            System.Diagnostics.Process.Start( new System.Diagnostics.ProcessStartInfo( e.Uri.AbsoluteUri ) );
            e.Handled = true;
        }

        /// <summary>
        /// View-model bound to the page. Most properties hold no state of their own: getters read
        /// GlobalSettings.Instance, setters write it and raise PropertyChanged through the
        /// NotifyPropertyChanged extension, passing extra names when a derived property changes
        /// too. Only the device lists, the screens and the chosen audio output are kept on the
        /// Model itself.
        /// </summary>
        public class Model : INotifyPropertyChanged
        {
            /// <summary>
            /// Builds the refresh period choices in seconds: each second from 1 to 59, ten-second
            /// steps from 60 to 540, then whole minutes from 600 to 1200. Worked through: Range(6,
            /// 49) yields 6..54, times 10 gives 60..540; Range(10, 11) yields 10..20, times 60
            /// gives 600..1200. That is 59 + 49 + 11 = 119 ascending values with no duplicates.
            /// </summary>
            private static IEnumerable<int> GetInfoWindowUpdatePeriods() {
                var seconds = Enumerable.Range( 1, 59 );
                var tenSecondsFromMinuteToTenMinutes = Enumerable.Range( 6, 49 ).Select( i => i * 10 );
                var minutes = Enumerable.Range( 10, 11 ).Select( i => i * 60 );
                return seconds.Concat( tenSecondsFromMinuteToTenMinutes ).Concat( minutes );
            }

            /// <summary>
            /// Computed once per Model and bound as the list of choices; the selected value itself
            /// lives in InfoWindowUpdatePeriod.
            /// </summary>
            public ImmutableArray<int> InfoWindowUpdatePeriods { get; private set; }
                = ImmutableArray.ToImmutableArray( GetInfoWindowUpdatePeriods() );

            /// <summary>
            /// Builds the language map, snapshots the audio outputs, selects the saved output and
            /// creates a ScreenSettings for each monitor; those screens restore their stored types
            /// and can open info windows during this constructor.
            /// </summary>
            public Model() {
                try {
                    // English is always offered; Russian and Bulgarian are added only when
                    // GlobalSettings is not set to the English-only version. Display names come
                    // from localized resources.
                    var languages = new Dictionary<string, string> {
                        {
                            "en",
                            Properties.Resources.pageSettingsLanguageEnglish
                        }
                    };
                    if (!GlobalSettings.IsOnlyEnglishVersion) {
                        languages.Add( "ru", Properties.Resources.pageSettingsLanguageRussian );
                        languages.Add( "bg", Properties.Resources.pageSettingsLanguageBulgarian );
                    }

                    // A sorted dictionary orders entries by key, so the list reads bg, en, ru
                    // regardless of insertion order.
                    Languages = ImmutableSortedDictionary.ToImmutableSortedDictionary( languages );
                    // Keys are NAudio device numbers 0 to DeviceCount - 1, the same numbers later
                    // passed to ActionPlaySound.AudioDeviceNumber.
                    var waveOuts = new Dictionary<int, WaveOutCapabilities>();
                    for (var n = 0; n < WaveOut.DeviceCount; n++) {
                        waveOuts.Add( n, WaveOut.GetCapabilities( n ) );
                    }

                    WaveOuts = ImmutableDictionary.ToImmutableDictionary( waveOuts );
                    // With no output devices WaveOutForArena keeps its default pair. Otherwise the
                    // saved product name wins, then the saved product GUID, and if neither matches
                    // the dictionary's first enumerated entry is used.
                    if (WaveOuts != null && WaveOuts.Count > 0) {
                        var name = GlobalSettings.Instance.WaveOutName;
                        var guid = GlobalSettings.Instance.WaveOutProductGuid;
                        var waveOut = WaveOuts.First();
                        // Name matching is exact and case-sensitive; if several devices share the
                        // name, the first enumerated one is taken.
                        if (!string.IsNullOrWhiteSpace( name ) && WaveOuts.Any( p => p.Value.ProductName.Equals( name ) )) {
                            waveOut = WaveOuts.First( p => p.Value.ProductName.Equals( name ) );
                        }
                        else if (WaveOuts.Any( p => p.Value.ProductGuid.Equals( guid ) )) {
                            waveOut = WaveOuts.First( p => p.Value.ProductGuid.Equals( guid ) );
                        }

                        // Assigning through the setter also sets the play-sound device number and
                        // writes the chosen name and GUID back to GlobalSettings, so a GUID-only
                        // match refreshes the stored name.
                        WaveOutForArena = waveOut;
                    }

                    // Numbers start at 1 in AllScreens order, and each number is the key used to
                    // load and save that screen's type in the database, so a different monitor
                    // order changes which stored type a screen receives.
                    var screenNumber = 1;
                    var screens = new List<ScreenSettings>();
                    foreach (var screen in System.Windows.Forms.Screen.AllScreens) {
                        screens.Add( new ScreenSettings( screen, screenNumber++ ) );
                    }

                    Screens = ImmutableArray.ToImmutableArray( screens );
                }
                catch {
                    xLog.LogMethod( this, ".ctor" );
                    throw;
                }
            }

            public ImmutableSortedDictionary<string, string> Languages { get; private set; }

            /// <summary>
            /// The getter returns the entry whose key equals the saved language code; First throws
            /// if that code is not in Languages.
            /// </summary>
            public KeyValuePair<string, string> Language {
                get => Languages.First( l => l.Key == GlobalSettings.Instance.Language );
                set {
                    GlobalSettings.Instance.Language = value.Key;
                    this.NotifyPropertyChanged( PropertyChanged, "Language" );
                    // Only ru and en are passed to SetupSounds; any other key, such as bg, becomes
                    // en there, while UpdateNames still receives the original bg.
                    var languageKey = value.Key;
                    if(languageKey != "ru" && languageKey != @"en")
                        languageKey = "en"; 
                    ConfigurationSettings.SetupSounds(languageKey);
                    ConfigurationSettings.UpdateNames( value.Key );
                    RestartWindow.Show( Properties.Resources.messageLanguage );
                }
            }

            /// <summary>
            /// The UI offers the values in InfoWindowUpdatePeriods, but the setter stores whatever
            /// it receives without checking it against that list.
            /// </summary>
            public int InfoWindowUpdatePeriod {
                get => GlobalSettings.Instance.InfoWindowUpdatePeriod;
                set {
                    GlobalSettings.Instance.InfoWindowUpdatePeriod = value;
                    this.NotifyPropertyChanged( PropertyChanged, "InfoWindowUpdatePeriod" );
                }
            }

            /// <summary>
            /// Setting the path also notifies InfoWindowBackgroundFileName, which GlobalSettings
            /// supplies, so the shown file name refreshes with the path; the logo, export and print
            /// properties below follow the same pairing.
            /// </summary>
            public string InfoWindowBackground {
                get => GlobalSettings.Instance.InfoWindowBackground;
                set {
                    GlobalSettings.Instance.InfoWindowBackground = value;
                    this.NotifyPropertyChanged( PropertyChanged, "InfoWindowBackground", "InfoWindowBackgroundFileName" );
                }
            }

            public string InfoWindowBackgroundFileName => GlobalSettings.Instance.InfoWindowBackgroundFileName;

            public string InfoWindowLogo {
                get => GlobalSettings.Instance.InfoWindowLogo;
                set {
                    GlobalSettings.Instance.InfoWindowLogo = value;
                    this.NotifyPropertyChanged( PropertyChanged, "InfoWindowLogo", "InfoWindowLogoFileName" );
                }
            }

            public string InfoWindowLogoFileName => GlobalSettings.Instance.InfoWindowLogoFileName;

            public string ExportImage {
                get => GlobalSettings.Instance.ExportImage;
                set {
                    GlobalSettings.Instance.ExportImage = value;
                    this.NotifyPropertyChanged( PropertyChanged, "ExportImage", "ExportImageFileName" );
                }
            }

            /// <summary>
            /// Unlike the other file-name properties, this one is derived here: Path.GetFileName of
            /// the stored path, so C:\Images\Export\cover.png gives cover.png, and a null, empty or
            /// whitespace path gives an empty string.
            /// </summary>
            public string ExportImageFileName {
                get {
                    if (!string.IsNullOrWhiteSpace( GlobalSettings.Instance.ExportImage ))
                        return Path.GetFileName( ExportImage );
                    return string.Empty;
                }
            }

            public string PrintLogo {
                get => GlobalSettings.Instance.PrintLogo;
                set {
                    GlobalSettings.Instance.PrintLogo = value;
                    this.NotifyPropertyChanged( PropertyChanged, "PrintLogo", "PrintLogoFileName" );
                }
            }

            public string PrintLogoFileName => GlobalSettings.Instance.PrintLogoFileName;

            public string PrintFooterBanner {
                get => GlobalSettings.Instance.PrintFooterBanner;
                set {
                    GlobalSettings.Instance.PrintFooterBanner = value;
                    this.NotifyPropertyChanged( PropertyChanged, "PrintFooterBanner", "PrintFooterBannerFileName" );
                }
            }

            /// <summary>
            /// Maps the DHCP flag to a visibility; Hidden keeps the element's layout space, unlike
            /// Collapsed. No change notification is raised for it.
            /// </summary>
            public Visibility DhcpOn => GlobalSettings.Instance.DhcpOn ? Visibility.Visible : Visibility.Hidden;

            public string PrintFooterBannerFileName => GlobalSettings.Instance.PrintFooterBannerFileName;

            /// <summary>
            /// Snapshot taken in the constructor; devices attached later are not listed until a new
            /// Model is created.
            /// </summary>
            public ImmutableDictionary<int, WaveOutCapabilities> WaveOuts { get; private set; }

            /// <summary>
            /// Kept on the Model because the pair carries the device number, which is not written
            /// to GlobalSettings; only the name and GUID are stored there.
            /// </summary>
            private KeyValuePair<int, WaveOutCapabilities> _WaveOutForArena;

            public KeyValuePair<int, WaveOutCapabilities> WaveOutForArena {
                get => _WaveOutForArena;
                set {
                    _WaveOutForArena = value;
                    // Routes sound playback to this device number; because the number depends on
                    // the current enumeration, the device is matched again by name or GUID on the
                    // next construction.
                    ActionPlaySound.AudioDeviceNumber = value.Key;
                    GlobalSettings.Instance.WaveOutProductGuid = value.Value.ProductGuid;
                    GlobalSettings.Instance.WaveOutName = value.Value.ProductName;
                    this.NotifyPropertyChanged( PropertyChanged, "WaveOutForArena" );
                }
            }

            /// <summary>
            /// Read-only here; the updater sends the same key as its UniqueClientId header.
            /// </summary>
            public string LicenceKey => GlobalSettings.Instance.LicenceKey;

            /// <summary>
            /// Exposes the shared updater for binding; first access to Instance creates it and
            /// starts its polling loop.
            /// </summary>
            public ApplicationUpdator Updator => ApplicationUpdator.Instance;

            /// <summary>
            /// One entry per monitor found at construction, numbered from 1.
            /// </summary>
            public ImmutableArray<ScreenSettings> Screens { get; private set; }

            // ReSharper disable InconsistentNaming
            public ObservableCollection<NetAdapter> Adapters => Core.Core.Instance.adapters;

            /// <summary>
            /// Plain auto-property with no link to GlobalSettings; the stored flag is read and
            /// written through ShowStatisticsDialog below.
            /// </summary>
            public bool showStatisticsDialog { get; set; }

            public bool ShowStatisticsDialog
            {
                get => GlobalSettings.Instance.ShowStatisticsDialog;
                set {
                    GlobalSettings.Instance.ShowStatisticsDialog = value;
                    this.NotifyPropertyChanged( PropertyChanged, "ShowStatisticsDialog" );

                }
            }
            /// <summary>
            /// Plain auto-property with no link to GlobalSettings; the stored flag is read and
            /// written through ShowRaiting below.
            /// </summary>
            public bool showRaiting { get; set; }

            public bool ShowRaiting
            {
                get => GlobalSettings.Instance.ShowRaiting;
                set
                {
                    GlobalSettings.Instance.ShowRaiting = value;
                    this.NotifyPropertyChanged( PropertyChanged, "ShowRaiting" );

                }
            }

            /// <summary>
            /// Stored exactly as entered, with no trimming or validation in this setter; Club below
            /// behaves the same way.
            /// </summary>
            public string City
            {
                get => GlobalSettings.Instance.City;
                set
                {
                    GlobalSettings.Instance.City = value;
                    this.NotifyPropertyChanged( PropertyChanged, "City" );
                }
            }

            public string Club
            {
                get => GlobalSettings.Instance.Club;
                set
                {
                    GlobalSettings.Instance.Club = value;
                    this.NotifyPropertyChanged( PropertyChanged, "Club" );
                }
            }


            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// All TeamColor values for the color pickers; Enum.GetValues returns an array of the
            /// enum type, so the as-cast succeeds, and a new array is built on each read.
            /// </summary>
            public Core.Scripts.Team.TeamColor[] availableColors => Enum.GetValues( typeof( Core.Scripts.Team.TeamColor ) ) as Core.Scripts.Team.TeamColor[];

            /// <summary>
            /// The notification name matches this lower-case property name, as with firstColor and
            /// secondColor below, so bindings to these names refresh.
            /// </summary>
            public Core.Scripts.Team.TeamColor sysColor
            {
                get => GlobalSettings.Instance.SysColor;
                set
                {
                    GlobalSettings.Instance.SysColor = value;
                    this.NotifyPropertyChanged( PropertyChanged, "sysColor" );
                }
            }

            public Core.Scripts.Team.TeamColor firstColor
            {
                get => GlobalSettings.Instance.FirstColor;
                set
                {
                    GlobalSettings.Instance.FirstColor = value;
                    this.NotifyPropertyChanged( PropertyChanged, "firstColor" );
                }
            }

            public Core.Scripts.Team.TeamColor secondColor
            {
                get => GlobalSettings.Instance.SecondColor;
                set
                {
                    GlobalSettings.Instance.SecondColor = value;
                    this.NotifyPropertyChanged( PropertyChanged, "secondColor" );
                }
            }
        }

        /// <summary>
        /// Compares the running version with the newest one known from the update server.
        /// AvailableVersion, FilePath, size and descriptions are filled from the database by
        /// updateInfoAsync. Two TaskCompletionSource fields let CheckUpdates end the ten-minute
        /// wait early and await the result of the next check.
        /// </summary>
        public class ApplicationUpdator : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// The beta channel is switched on by the -enablebetaupdates argument, matched
            /// case-insensitively; -enablealphaupdates switches on alpha, which takes precedence
            /// when both are given.
            /// </summary>
            public bool IsBetaEnabled => Environment.GetCommandLineArgs().Any( a => a.ToLower().Equals( "-enablebetaupdates" ) );
            public static bool IsAlphaEnabled => Environment.GetCommandLineArgs().Any(a => a.ToLower().Equals("-enablealphaupdates"));
            /// <summary>
            /// Version of the executing assembly, the one that contains this page.
            /// </summary>
            public Version CurrentVersion => Assembly.GetExecutingAssembly().GetName().Version;
            public Version AvailableVersion { get; protected set; }
            public DateTime UpdateDate { get; protected set; }
            public string FilePath { get; set; }
            /// <summary>
            /// Megabytes: updateInfoAsync divides the stored byte count by 1024 twice, so 5242880
            /// bytes becomes 5.0.
            /// </summary>
            public double FileSize { get; set; }
            public string DescriptionRu { get; set; }
            public string DescriptionEn { get; set; }

            /// <summary>
            /// With ru selected, DescriptionRu is preferred; with any other language, DescriptionEn
            /// is preferred. A blank preferred text yields the other one, even if that is null.
            /// </summary>
            public string Description {
                get {
                    if(GlobalSettings.Instance.Language == "ru") {
                        return !string.IsNullOrWhiteSpace(DescriptionRu) ? DescriptionRu : DescriptionEn;
                    } else {
                        return !string.IsNullOrWhiteSpace(DescriptionEn) ? DescriptionEn : DescriptionRu;
                    }
                }
            }

            /// <summary>
            /// Sent to the server as api=v2.1 with every request.
            /// </summary>
            private readonly string ApiVersion = "2.1";
            /// <summary>
            /// Replaced at the start of each loop pass; completing it ends that pass's wait early.
            /// </summary>
            private TaskCompletionSource<bool> tcsCheckerDelay;
            /// <summary>
            /// Created by CheckUpdates and completed by the loop once the next load ends, carrying
            /// the load's exception if it failed; null until CheckUpdates is first called.
            /// </summary>
            private TaskCompletionSource<bool> tcsCheckerDone;

            /// <summary>
            /// Version ordering compares Major, Minor, Build, Revision in turn; while
            /// AvailableVersion is still null the comparison yields false, so no update is reported
            /// before database info is loaded.
            /// </summary>
            public  bool IsUpdateAvailable => CurrentVersion < AvailableVersion;
            /// <summary>
            /// Reports a downloadable update as soon as a file path is known, independent of the
            /// version comparison.
            /// </summary>
            public  bool IsUpdateAvailableForDownload => !string.IsNullOrWhiteSpace( FilePath );

            /// <summary>
            /// Single shared instance created by the static initializer when the type is first
            /// used; its constructor starts the database load and the polling loop.
            /// </summary>
            public static ApplicationUpdator Instance { get; protected set; } = new ApplicationUpdator();

            private ApplicationUpdator() {
                try {
                    // The returned task is not awaited, so the constructor returns while the
                    // database read is in flight and the first server check may run alongside it.
                    updateInfoAsync(); 
                    runUpdateChecker();
                }
                catch {
                    xLog.LogMethod( this, ".ctor" );
                    throw;
                }
            }

            /// <summary>
            /// Reads the first settings row's update info in a database transaction and copies it
            /// into the properties, then calls NotifyPropertyChanged without naming a property.
            /// ContinueWith without options runs that continuation whether the read succeeded or
            /// failed.
            /// </summary>
            protected Task updateInfoAsync() {
                try {
                    return DatabaseContext.BeginTransactionAsyc( delegate( DatabaseContext db ) {
                        // First throws if the table has no settings row.
                        var settings = db.Settings.First();
                        AvailableVersion = settings.AvailableUpdateInfo.Version;
                        UpdateDate = settings.AvailableUpdateInfo.Date;
                        FilePath = settings.AvailableUpdateInfo.File;
                        FileSize = settings.AvailableUpdateInfo.Size/1024d/1024d;
                        DescriptionRu = settings.AvailableUpdateInfo.DescriptionRu;
                        DescriptionEn = settings.AvailableUpdateInfo.DescriptionEn;
                    } )
                       .ContinueWith( _ => {
                           this.NotifyPropertyChanged( PropertyChanged );
                       } );
                }
                catch {
                    xLog.LogMethod( this, "updateInfoAsync" );
                    throw;
                }
            }

            /// <summary>
            /// Background loop with no exit condition: each pass creates a new delay source,
            /// queries the server, reports the outcome to any waiting CheckUpdates call, then waits
            /// ten minutes or until CheckUpdates completes the delay source. A failed check is
            /// caught inside the pass, so the loop carries on.
            /// </summary>
            protected void runUpdateChecker() {
                try {
                    Task.Run( async () => {
                                  while (true) {
                                      tcsCheckerDelay = new TaskCompletionSource<bool>();
                                      try {
                                          await loadLastVersionInfo();
                                          tcsCheckerDone?.TrySetResult( true );
                                      }
                                      catch (Exception x) {
                                          tcsCheckerDone?.TrySetException( x );
                                      }

                                      // 10 * 60 * 1000 is 600000 ms, ten minutes; WhenAny returns
                                      // as soon as either the delay or the delay source finishes.
                                      await Task.WhenAny( Task.Delay( 10 * 60 * 1000 ), tcsCheckerDelay.Task );
                                  }
                              } );
                }
                catch {
                    xLog.LogMethod( this, "runUpdateChecker" );
                    throw;
                }
            }

            /// <summary>
            /// Forces an immediate check and returns a task that completes when it ends. The done
            /// source is created before the delay is released so the loop finds it when the check
            /// finishes. If a check is already running, that check completes the new task and the
            /// loop then starts another pass at once. Later automatic passes call TrySetResult on
            /// the finished source, which has no effect.
            /// </summary>
            public Task CheckUpdates() {
                try {
                    tcsCheckerDone = new TaskCompletionSource<bool>();
                    tcsCheckerDelay?.TrySetResult( true );
                    return tcsCheckerDone.Task;
                }
                catch {
                    xLog.LogMethod( this, "CheckUpdates" );
                    throw;
                }
            }

            protected async Task loadLastVersionInfo() {
                try {
                    // Alpha takes precedence over beta, and beta over the published channel; the
                    // matching Info command is chosen the same way below.
                    var command = IsAlphaEnabled ? "LastAlphaVersion" : IsBetaEnabled ? "LastBetaVersion" : "LastPublishedVersion";
                    // The query carries the command, the API version and the running version; the
                    // licence key travels in a UniqueClientId header.
                    var client = WebRequest.Create( $"{Properties.Settings.Default.UpdateServerUrl}?command={command}&api=v{ApiVersion}&version={CurrentVersion}" );
                    client.Headers.Add( "UniqueClientId", GlobalSettings.Instance.LicenceKey );
                    var response = await client.GetResponseAsync().ConfigureAwait( false );
                    // The body is read as UTF-8 and parsed as XML; a missing Major, Minor, Build
                    // or Revision element makes Element return null and reading its Value throws.
                    var xmlResponse = XDocument.Parse( new StreamReader( response.GetResponseStream(), System.Text.Encoding.UTF8 ).ReadToEnd() ).Root;
                    response.Dispose();
                    Version version = new Version( xmlResponse.Element( "Major" ).Value.ToInt32(), xmlResponse.Element( "Minor" ).Value.ToInt32(),
                                                   xmlResponse.Element( "Build" ).Value.ToInt32(), xmlResponse.Element( "Revision" ).Value.ToInt32() );
                    if ( AvailableVersion < version || ( AvailableVersion <= version && string.IsNullOrWhiteSpace( FilePath ) ) ) {
                        command = IsAlphaEnabled ? "LastAlphaVersionInfo" : IsBetaEnabled ? "LastBetaVersionInfo" : "LastPublishedVersionInfo";
                        client = WebRequest.Create( $"{Properties.Settings.Default.UpdateServerUrl}?command={command}&api=v{ApiVersion}&version={CurrentVersion}" );
                        client.Headers.Add( "UniqueClientId", GlobalSettings.Instance.LicenceKey );
                        response = await client.GetResponseAsync().ConfigureAwait( false );
                        xmlResponse = XDocument.Parse( new StreamReader( response.GetResponseStream(), System.Text.Encoding.UTF8 ).ReadToEnd() ).Root;
                        response.Dispose();
                        version = new Version( xmlResponse.Element( "Major" ).Value.ToInt32(), xmlResponse.Element( "Minor" ).Value.ToInt32(), xmlResponse.Element( "Build" ).Value.ToInt32(),
                                               xmlResponse.Element( "Revision" ).Value.ToInt32() );
                        var file = xmlResponse.Element( "FilePath" ).Value;
                        var size = xmlResponse.Element( "FileSize" ).Value.ToInt64();
                        var md5 = xmlResponse.Element( "MD5" ).Value;
                        var publishedDate = xmlResponse.Element( "PublishedDate" ).Value;
                        // PublishedDate is preferred and a blank one falls back to CreateDate;
                        // Convert.ToDateTime parses with the current culture's format rules.
                        var date = Convert.ToDateTime( string.IsNullOrWhiteSpace( publishedDate ) ? xmlResponse.Element( "CreateDate" ).Value : publishedDate );
                        string descriptionRu = null;
                        string descriptionEn = null;
                        // Id_Lang 1 fills the Russian description and 2 the English one; other ids
                        // are ignored, and a later entry with the same id overwrites an earlier
                        // one.
                        foreach (var history in xmlResponse.Element( "AppHistory" ).Elements( "LastVersionHistory" )) {
                            switch (history.Element( "Id_Lang" ).Value.ToInt32()) {
                            case 1:
                                descriptionRu = history.Element( "Value" ).Value;
                                break;
                            case 2:
                                descriptionEn = history.Element( "Value" ).Value;
                                break;
                            }
                        }

                        // Writes the server values into the first settings row, storing the size
                        // in bytes, and saves; updateInfoAsync then reloads them, so the
                        // properties are filled from the database rather than directly from the
                        // response.
                        await DatabaseContext.BeginTransactionAsyc( delegate( DatabaseContext db ) {
                            var updateInfo = db.Settings.First().AvailableUpdateInfo;
                            updateInfo.Version = version;
                            updateInfo.File = file;
                            updateInfo.Size = size;
                            updateInfo.MD5 = md5;
                            updateInfo.Date = date;
                            updateInfo.DescriptionRu = descriptionRu;
                            updateInfo.DescriptionEn = descriptionEn;
                            db.SaveChanges();
                        } );
                        await updateInfoAsync();
                    }
                }
                catch {
                    xLog.LogMethod( this, "loadLastVersionInfo" );
                    throw;
                }
            }
        }

        /// <summary>
        /// What a monitor shows: nothing, an info window, or an InfoWindow in PreviousGame mode;
        /// one value is stored per screen number in the database.
        /// </summary>
        public enum ScreenType
        {
            None,
            Info,
            PreviousGame
        }

        /// <summary>
        /// Wraps one monitor and its chosen ScreenType. The type is held in memory for the window
        /// logic and in the database row whose ScreenSettingsId equals Number; assigning Type both
        /// reopens the window and writes that row.
        /// </summary>
        public class ScreenSettings
        {
            public Screen Screen { get; private set; }
            public int Number { get; protected set; }
            /// <summary>
            /// Prefers the friendly device name from the DeviceFriendlyName extension and falls
            /// back to the system device name when it is blank.
            /// </summary>
            public string DisplayName {
                get {
                    var screenDeviceFriendlyName = Screen.DeviceFriendlyName();
                    if(!string.IsNullOrWhiteSpace(screenDeviceFriendlyName)) {
                        return screenDeviceFriendlyName;
                    } else {
                        return Screen.DeviceName;
                    }
                }
            }

            ScreenType _type;

            /// <summary>
            /// The field is set first because changeType reads Type; the window is then swapped
            /// synchronously, and the save runs as a transaction whose task is not awaited. Setting
            /// the same value again still closes and recreates the window and rewrites the row.
            /// </summary>
            public ScreenType Type {
                get => _type;
                set {
                    _type = value;
                    changeType();
                    DatabaseContext.BeginTransactionAsyc( delegate( DatabaseContext db ) {
                        var dbScreenSettings = db.ScreenSettings.FirstOrDefault( s => s.ScreenSettingsId == Number );
                        // A missing row is created with the screen number as its id, so the first
                        // change for a monitor inserts a row and later ones update it.
                        if (dbScreenSettings == null) {
                            dbScreenSettings = new Database.ScreenSettings {
                                ScreenSettingsId = Number
                            };
                            db.ScreenSettings.Add( dbScreenSettings );
                        }

                        // The lambda captures value, so the saved type is the one passed to this
                        // setter even if Type changes again before the transaction runs.
                        dbScreenSettings.ScreenType = value;
                        db.SaveChanges();
                    } );
                }
            }

            /// <summary>
            /// All enum values for the picker in value order: None, Info, PreviousGame.
            /// </summary>
            public ImmutableArray<ScreenType> ScreenTypes { get; private set; }
                = ImmutableArray.ToImmutableArray( Enum.GetValues( typeof( ScreenType ) ).Cast<ScreenType>() );

            public ScreenSettings( Screen screen, int number ) {
                try {
                    Screen = screen;
                    Number = number;
                    // Loads the saved type synchronously and assigns it through the Type setter,
                    // so construction opens the window for a stored Info or PreviousGame and
                    // writes the row back; a monitor with no row gets None, which inserts one.
                    Type = DatabaseContext.BeginTransaction( db => db.ScreenSettings.FirstOrDefault( s => s.ScreenSettingsId == number )?.ScreenType ?? ScreenType.None, ".ctor" );
                }
                catch {
                    xLog.LogMethod( this, ".ctor" );
                    throw;
                }
            }

            /// <summary>
            /// At most one open window per screen; changeType closes the existing one before
            /// creating the next.
            /// </summary>
            InfoWindow _infoWindow;

            /// <summary>
            /// Each branch closes the current window first, so switching types does not leave two
            /// windows on one monitor; Info and PreviousGame differ only in the mode passed to
            /// InfoWindow.
            /// </summary>
            void changeType() {
                try {
                    if (Type == ScreenType.None) {
                        closeWindow();
                        return;
                    }

                    if (Type == ScreenType.Info) {
                        closeWindow();
                        _infoWindow = new InfoWindow(Screen, ScreenType.Info );
                        _infoWindow.Show();
                        return;
                    }

                    if (Type == ScreenType.PreviousGame) {
                        closeWindow();
                        _infoWindow = new InfoWindow(Screen, ScreenType.PreviousGame );
                        _infoWindow.Show();
                    }
                }
                catch {
                    xLog.LogMethod( this, "changeType" );
                    throw;
                }
            }

            /// <summary>
            /// Does nothing when no window is open; clearing the field after Close lets changeType
            /// and closeAll call it repeatedly.
            /// </summary>
            public void closeWindow() {
                try {
                    if (_infoWindow != null) {
                        _infoWindow.Close();
                        _infoWindow = null;
                    }
                }
                catch {
                    xLog.LogMethod( this, "closeWindow" );
                    throw;
                }
            }
        }
    }
}
