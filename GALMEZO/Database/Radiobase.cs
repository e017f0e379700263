/*
 * Maps one radio base, keyed by serial number. Its channel and power enums are stored as text
 * columns.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using BaseExtentionLibrary;
using BaseExtentionLibrary.Extentions;
using GALMEZO.Database;
using System;
using static GALMEZO.Core.Base;

namespace GALMEZO.Database
{
    [Table("Radiobases")]
    public class Radiobase
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public String SerialNumber { get; set; }
        [Column("Chanel")]
        public String ChanelString { get; set; }
        /// <summary>
        /// A null or unparsable string yields the enum's default value instead of throwing. The
        /// setter stores the enum name.
        /// </summary>
        [NotMapped]
        public Core.Base.Chanel Chanel { get { return ChanelString.TryParseOrNull<Core.Base.Chanel>().GetValueOrDefault(); } set { ChanelString = value.ToString(); } }
        [Column("Power")]
        public String PowerString { get; set; }
        [NotMapped]
        public Core.Base.Power Power { get { return PowerString.TryParseOrNull<Core.Base.Power>().GetValueOrDefault(); } set { PowerString = value.ToString(); } }
        public String Name { get; set; }
        public Boolean IsEnabled { get; set; }
    }
}
