/*
 * Application-wide settings exposed as one bindable object. The first read of Instance loads the
 * first row of the database Settings table and caches it. Most setters backed by that row change
 * the cached row, raise PropertyChanged, then call DatabaseContext.BeginTransactionAndSaveAsync.
 * Other values live in the per-user Properties.Settings.Default store and are saved at once with
 * Save(). Abort and DhcpOn live only in memory. Setters of the idle-glow values also ask
 * Core.Core.Instance to reapply the gamesets' idle state.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using BaseExtentionLibrary.Extentions;
using static GALMEZO.Core.Scripts.Team;
using GALMEZO.Database;
using GALMEZO.Properties;
using MessageBox = System.Windows.MessageBox;
using Settings = GALMEZO.Database.Settings;
using System.ComponentModel;

namespace GALMEZO
{
    public sealed class GlobalSettings : INotifyPropertyChanged
    {
        private Settings settings;
        private static object locker = new object();
        private static GlobalSettings _Instance = null;
        /// <summary>
        /// Being static, changes to this raise no PropertyChanged; Language and the two visibility
        /// properties read it each time they are evaluated.
        /// </summary>
        public static bool IsOnlyEnglishVersion { get; set; } = false;
        private bool abort = false;
        private bool dhcpOn = false;
        /// <summary>
        /// Double-checked locking. The outer null test avoids the lock once the instance exists.
        /// The inner test stops two threads that both passed the outer one from each building an
        /// instance and loading the settings row twice.
        /// </summary>
        public static GlobalSettings Instance
        {
            get
            {
                if (_Instance == null)
                {
                    lock (locker)
                    {
                        if (_Instance == null)
                            _Instance = new GlobalSettings();
                    }

                }
                return _Instance;
            }
        }

        /// <summary>
        /// Collapsed removes the element from layout in the English-only build. The Hidden variant
        /// below keeps the element's space reserved, so the surrounding layout does not shift.
        /// </summary>
        public static Visibility IsOnlyEnglishVersionVisibility
        {
            get
            {
                if (!IsOnlyEnglishVersion)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public static Visibility IsOnlyEnglishVersionVisibilityHidden
        {
            get
            {
                if (!IsOnlyEnglishVersion)
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Hands the event and the names to the NotifyPropertyChanged extension, so one setter can
        /// refresh several bindings, such as a path together with its FileName companion.
        /// </summary>
        private void NotifyPropertiesChanged(params string[] properties)
        {
            this.NotifyPropertyChanged(PropertyChanged, properties);
        }

        /// <summary>
        /// First() throws when the Settings table has no row, so the singleton cannot be built
        /// against an empty table. The loaded row is kept and read by every database-backed getter.
        /// </summary>
        private GlobalSettings()
        {
            this.settings = DatabaseContext.BeginTransaction(db => db.Settings.First());
        }
        public bool Abort
        {
            get { return abort; }
            set
            {
                abort = value;
            }
        }

        /// <summary>
        /// In English-only mode the getter returns "en" whatever is stored. The setter still writes
        /// the row, so the stored choice survives for when the switch is off.
        /// </summary>
        public string Language
        {
            get
            {
                if (!IsOnlyEnglishVersion)
                    return settings.Language;
                else
                    return "en";
            }
            // Every database-backed setter follows this order: update the cached row, notify
            // bindings, then start the save. The save call's return value is not used, so the
            // setter does not wait for it.
            set
            {
                settings.Language = value;
                NotifyPropertiesChanged("Language");
                DatabaseContext.BeginTransactionAndSaveAsync();
            }
        }

        public string InfoWindowBackground
        {
            get { return settings.InfoWindowBackground; }
            set
            {
                settings.InfoWindowBackground = value;
                // The FileName companion is read from the row and has no setter, so it is raised
                // here alongside the path to make bindings re-read it.
                NotifyPropertiesChanged("InfoWindowBackground", "InfoWindowBackgroundFileName");
                DatabaseContext.BeginTransactionAndSaveAsync();
            }
        }

        public string InfoWindowBackgroundFileName
        {
            get { return settings.InfoWindowBackgroundFileName; }
        }

        public string InfoWindowLogo
        {
            // A null stored value falls back to the logo built into the application resources.
            // Since the setter stores what it is given, assigning null brings the fallback back.
            get { return settings.InfoWindowLogo?? "/GALMEZO;component/Resources/infoWindow_logo.png"; }
            set
            {
                settings.InfoWindowLogo = value;
                NotifyPropertiesChanged("InfoWindowLogo", "InfoWindowLogoFileName");
                DatabaseContext.BeginTransactionAndSaveAsync();
            }
        }

        public string InfoWindowLogoFileName
        {
            get { return settings.InfoWindowLogoFileName; }
        }

        public int InfoWindowUpdatePeriod
        {
            get { return settings.InfoWindowUpdatePeriod; }
            set
            {
                settings.InfoWindowUpdatePeriod = value;
                NotifyPropertiesChanged("InfoWindowUpdatePeriod");
                DatabaseContext.BeginTransactionAndSaveAsync();
            }
        }

        public string PrintLogo
        {
            get { return settings.PrintLogo ?? "/GALMEZO;component/Resources/print_logo_head.jpg"; }
            set
            {
                settings.PrintLogo = value;
                NotifyPropertiesChanged("PrintLogo", "PrintLogoFileName");
                DatabaseContext.BeginTransactionAndSaveAsync();
            }
        }

        /// <summary>
        /// This group is kept in Properties.Settings.Default rather than the database row. Save()
        /// writes each change immediately, and a null string reads back as empty.
        /// </summary>
        public string ExportImage
        {
            get { return Properties.Settings.Default.ExportImage ?? ""; }
            set
            {                
                Properties.Settings.Default.ExportImage = value;
                Properties.Settings.Default.Save();
                NotifyPropertiesChanged("ExportImage");
            }
        }
        public string City
        {
            get { return Properties.Settings.Default.City ?? ""; }
            set
            {
                Properties.Settings.Default.City = value;
                Properties.Settings.Default.Save();
                NotifyPropertiesChanged("City");
            }
        }

        /// <summary>
        /// Stored as a ushort and cast back. The enum cast accepts any stored number, even one that
        /// names no TeamColor member.
        /// </summary>
        public TeamColor SysColor
        {
            get { return (TeamColor)Properties.Settings.Default.SysColor; }
            set
            {
                Properties.Settings.Default.SysColor = (ushort)value;
                Properties.Settings.Default.Save();
                NotifyPropertiesChanged("SysColor");
            }
        }
        public TeamColor FirstColor
        {
            get { return (TeamColor)Properties.Settings.Default.FirstColor; }
            set
            {
                Properties.Settings.Default.FirstColor = (ushort)value;
                Properties.Settings.Default.Save();
                NotifyPropertiesChanged("FirstColor");
            }
        }
        public TeamColor SecondColor
        {
            get { return (TeamColor)Properties.Settings.Default.SecondColor; }
            set
            {
                Properties.Settings.Default.SecondColor = (ushort)value;
                Properties.Settings.Default.Save();
                NotifyPropertiesChanged("SecondColor");
            }
        }
        public string Club
        {
            get { return Properties.Settings.Default.Club ?? ""; }
            set
            {
                Properties.Settings.Default.Club = value;
                Properties.Settings.Default.Save();
                NotifyPropertiesChanged("Club");
            }
        }

        public string PrintLogoFileName
        {
            get { return settings.PrintLogoFileName; }
        }

        public string PrintFooterBanner
        {
            get { return settings.PrintFooterBanner; }
            set
            {
                settings.PrintFooterBanner = value;
                NotifyPropertiesChanged("PrintFooterBanner", "PrintFooterBannerFileName");
                DatabaseContext.BeginTransactionAndSaveAsync();
            }
        }

        public string PrintFooterBannerFileName
        {
            get { return settings.PrintFooterBannerFileName; }
        }

        public Guid WaveOutProductGuid
        {
            get { return settings.WaveOutProductGuid; }
            set
            {
                settings.WaveOutProductGuid = value;
                NotifyPropertiesChanged("WaveOutProductGuid");
                DatabaseContext.BeginTransactionAndSaveAsync();
            }
        }

        public string WaveOutName
        {
            get { return settings.WaveOutName; }
            set
            {
                settings.WaveOutName = value;
                NotifyPropertiesChanged("WaveOutName");
                DatabaseContext.BeginTransactionAndSaveAsync();
            }
        }
        
        /// <summary>
        /// The flag is stored before TrySwitchOnGamesetsIdle is called, and the call happens for
        /// both true and false. The brightness, colour and frequency setters, by contrast, call it
        /// only while glow is enabled.
        /// </summary>
        public bool IsGlowOnIdleEnabled
        {
            get { return settings.IsGlowOnIdleEnabled; }
            set
            {
                settings.IsGlowOnIdleEnabled = value;
                Core.Core.Instance.TrySwitchOnGamesetsIdle();
                NotifyPropertiesChanged("IsGlowOnIdleEnabled");
                DatabaseContext.BeginTransactionAndSaveAsync();
            }
        }

        public byte GlowOnIdleBrightness
        {
            get { return settings.GlowOnIdleBrightness; }
            set
            {
                settings.GlowOnIdleBrightness = value;
                // Checks the already-updated row, so a change made while glow is off is only
                // stored and saved.
                if (IsGlowOnIdleEnabled)
                {
                    Core.Core.Instance.TrySwitchOnGamesetsIdle();
                }
                NotifyPropertiesChanged("GlowOnIdleBrightness");
                DatabaseContext.BeginTransactionAndSaveAsync();
            }
        }

        public TeamColor GlowOnIdleColor
        {
            get { return settings.GlowOnIdleColor; }
            set
            {
                settings.GlowOnIdleColor = value;
                if (IsGlowOnIdleEnabled)
                {
                    Core.Core.Instance.TrySwitchOnGamesetsIdle();
                }
                NotifyPropertiesChanged("GlowOnIdleColor");
                DatabaseContext.BeginTransactionAndSaveAsync();
            }
        }

        public TeamColorFrequency GlowOnIdleFrequency
        {
            get { return settings.GlowOnIdleFrequency; }
            set
            {
                settings.GlowOnIdleFrequency = value;
                if (IsGlowOnIdleEnabled)
                {
                    Core.Core.Instance.TrySwitchOnGamesetsIdle();
                }
                NotifyPropertiesChanged("GlowOnIdleFrequency");
                DatabaseContext.BeginTransactionAndSaveAsync();
            }
        }

        /// <summary>
        /// Read-only here: the key comes from the database row, and nothing in this class writes
        /// it.
        /// </summary>
        public string LicenceKey
        {
            get { return this.settings.LicenceKey; }
        }

        public bool ShowStatisticsDialog
        {
            get { return Properties.Settings.Default.ShowStatisticsDialog; }
            set
            {
                Properties.Settings.Default.ShowStatisticsDialog = value;
                NotifyPropertiesChanged("ShowStatisticsDialog");
                Properties.Settings.Default.Save();
            }
        }
        
        public bool ShowRaiting
        {
            get { return Properties.Settings.Default.ShowRaiting; }
            set
            {
                Properties.Settings.Default.ShowRaiting = value;
                NotifyPropertiesChanged("ShowRaiting");
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Neither this nor Abort is persisted; both start false in each new process. Abort also
        /// raises no PropertyChanged.
        /// </summary>
        public bool DhcpOn
        {
            get { return dhcpOn; }
            set
            {
                dhcpOn = value;
                NotifyPropertiesChanged("DhcpOn");
            }
        }
    }
}
