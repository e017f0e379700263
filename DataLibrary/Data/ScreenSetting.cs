using System.ComponentModel.DataAnnotations.Schema;

using System.ComponentModel.DataAnnotations;

namespace DataLibrary.Data
{
    [Table("ScreenSettings")]
    public class ScreenSetting
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int ScreenSettingsId {
            get;
            set;
        }

        public int ScreenType {
            get;
            set;
        }
    }
}
