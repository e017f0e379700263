/*
 * Stores one screen type per row. The key is not generated, so code must set ScreenSettingsId
 * before inserting.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GALMEZO.Database
{
    [Table("ScreenSettings")]
    public class ScreenSettings
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Int32 ScreenSettingsId { get; set; }
        public Views.Pages.SettingsPage.ScreenType ScreenType { get; set; }
    }
}
