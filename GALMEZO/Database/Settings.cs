/*
 * Maps the Settings table, with window geometry embedded as a complex type. Some properties are
 * not mapped but derived from stored columns: file names cut from stored paths, an enum view over
 * an integer colour column, and a window state parsed from its stored text.
 */
using System;
using System.IO;
using System.Windows;
using BaseExtentionLibrary.Extentions;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GALMEZO.Database
{
    [Table("Settings")]
    public class Settings
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public Int32 SettingsId { get; set; }
        public String Language { get; set; }
        public String LicenceKey { get; set; }
        public Int32 InfoWindowUpdatePeriod { get; set; }
        public String InfoWindowBackground { get; set; }
        public String InfoWindowLogo { get; set; }
        public String PrintLogo { get; set; }
        public String PrintFooterBanner { get; set; }
        [NotMapped]
        public String InfoWindowBackgroundFileName { get { return Path.GetFileName(InfoWindowBackground); } }
        [NotMapped]
        public String InfoWindowLogoFileName { get { return Path.GetFileName(InfoWindowLogo); } }
        [NotMapped]
        public String PrintLogoFileName { get { return Path.GetFileName(PrintLogo); } }
        [NotMapped]
        public String PrintFooterBannerFileName { get { return Path.GetFileName(PrintFooterBanner); } }
        public Boolean IsGlowOnIdleEnabled { get; set; }
        public Byte GlowOnIdleBrightness { get; set; }
        [Column("GlowOnIdleColor")]
        public Int32 GlowOnIdleColorInt { get; set; }
        [NotMapped]
        public Core.Scripts.Team.TeamColor GlowOnIdleColor { get { return (Core.Scripts.Team.TeamColor)GlowOnIdleColorInt; } set { GlowOnIdleColorInt = (Int32)value; } }
        public Core.Scripts.Team.TeamColorFrequency GlowOnIdleFrequency { get; set; }
        public Guid WaveOutProductGuid { get; set; }
        public String WaveOutName { get; set; }
        public WindowSettings WindowSettings { get; set; }
        public AvailableUpdateInfo AvailableUpdateInfo { get; set; }
    }

    [ComplexType]
    public class WindowSettings
    {
        public Double Top { get; set; }
        public Double Left { get; set; }
        public Double TopMax { get; set; }
        public Double LeftMax { get; set; }
        public Double Height { get; set; }
        public Double Width { get; set; }
        [Column("WindowSettings_State")]
        public String StateString { get; set; }
        [NotMapped]
        public WindowState State { get { return StateString.TryParseOrNull<WindowState>().GetValueOrDefault(); } set { StateString = value.ToString(); } }
    }
}
