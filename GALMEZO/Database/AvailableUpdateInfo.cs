/*
 * Describes an available update as flat storable fields: the version as four integers and the date
 * as ticks. The unmapped Version and Date properties convert to and from those fields, beside the
 * descriptions, file, MD5 and size.
 */
using GALMEZO.Database;
using System;

namespace GALMEZO.Database
{
    public class AvailableUpdateInfo
    {
        public int Major { get; set; }
        public int Minor { get; set; }
        public int Build { get; set; }
        public int Revision { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public Version Version
        {
            get => new Version(Major, Minor, Build, Revision);
            set { Major = value.Major; Minor = value.Minor; Build = value.Build; Revision = value.Revision; }
        }

        [System.ComponentModel.DataAnnotations.Schema.Column("AvailableUpdateInfo_Date")]
        public long DateLong { get; set; }
        /// <summary>
        /// Date round-trips through Ticks only, so the DateTimeKind is not kept and a value read
        /// back has Kind Unspecified.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public DateTime Date { get => new DateTime(DateLong); set => DateLong = value.Ticks; }

        public string DescriptionRu { get; set; }
        public string DescriptionEn { get; set; }
        public string File { get; set; }
        public string MD5 { get; set; }
        public long Size { get; set; }
    }
}
