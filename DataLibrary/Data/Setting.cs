/*
 * Maps the Settings table, a flat row of application settings in which related values share a name
 * prefix. The groups cover info window refresh, glow-on-idle lighting, language, background, logo
 * and print banner values, the audio output device, the saved main-window geometry, an available
 * update and the licence key. Flags are stored as ints, and nested groups are flattened into
 * underscore-named columns rather than owned types.
 */
using System.ComponentModel.DataAnnotations.Schema;

using System.ComponentModel.DataAnnotations;

namespace DataLibrary.Data
{
    [Table("Settings")]
    public class Setting
    {
        /// <summary>
        /// The database generates this key on insert, so a new Setting needs no id set.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int SettingsId {
            get;
            set;
        }

        public int InfoWindowUpdatePeriod {
            get;
            set;
        }

        /// <summary>
        /// These four ints hold the parts of the update's version number in the order
        /// System.Version uses: major, minor, build, revision.
        /// </summary>
        public int AvailableUpdateInfo_Major {
            get;
            set;
        }

        public int AvailableUpdateInfo_Minor {
            get;
            set;
        }

        public int AvailableUpdateInfo_Build {
            get;
            set;
        }

        public int AvailableUpdateInfo_Revision {
            get;
            set;
        }

        public int AvailableUpdateInfo_Date {
            get;
            set;
        }

        public int AvailableUpdateInfo_Size {
            get;
            set;
        }

        /// <summary>
        /// An int flag rather than a bool.
        /// </summary>
        public int IsGlowOnIdleEnabled {
            get;
            set;
        }

        public int GlowOnIdleBrightness {
            get;
            set;
        }

        public int GlowOnIdleColor {
            get;
            set;
        }

        public int GlowOnIdleFrequency {
            get;
            set;
        }

        public string Language {
            get;
            set;
        }

        public string InfoWindowBackground {
            get;
            set;
        }

        public string InfoWindowLogo {
            get;
            set;
        }

        public string PrintLogo {
            get;
            set;
        }

        public string PrintFooterBanner {
            get;
            set;
        }

        public string WaveOutProductGuid {
            get;
            set;
        }

        public string WaveOutName {
            get;
            set;
        }

        public string WindowSettings_State {
            get;
            set;
        }

        public string AvailableUpdateInfo_DescriptionRu {
            get;
            set;
        }

        public string AvailableUpdateInfo_DescriptionEn {
            get;
            set;
        }

        public string AvailableUpdateInfo_File {
            get;
            set;
        }

        public string AvailableUpdateInfo_MD5 {
            get;
            set;
        }

        public string LicenceKey {
            get;
            set;
        }

        /// <summary>
        /// Top, Left, Width and Height hold the window's saved bounds, and TopMax and LeftMax are
        /// stored alongside them. The window state itself is kept as text in WindowSettings_State.
        /// </summary>
        public double WindowSettings_Top {
            get;
            set;
        }

        public double WindowSettings_Left {
            get;
            set;
        }

        public double WindowSettings_Width {
            get;
            set;
        }

        public double WindowSettings_Height {
            get;
            set;
        }

        public double WindowSettings_TopMax {
            get;
            set;
        }

        public double WindowSettings_LeftMax {
            get;
            set;
        }
    }
}
