/*
 * Maps one game set row, keyed by a byte id that the application supplies and the database does
 * not generate.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using BaseExtentionLibrary;
using BaseExtentionLibrary.Extentions;
using GALMEZO.Database;
using System;

namespace GALMEZO.Database
{
    [Table("Gamesets")]
    public class Gameset
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Byte GamesetId { get; set; }
        /// <summary>
        /// Migration2 gives Volume, Power and Brightness a column default of 100 and turns the hand
        /// sensor on by default.
        /// </summary>
        public Byte Volume { get; set; }
        public Byte Power { get; set; }
        public Byte Brightness { get; set; }
        public Boolean IsHandSensorEnabled { get; set; }
        /// <summary>
        /// On a freshly created database, Migration fills DefaultName for ids 0 to 54 from
        /// resources, while Name is left for the user.
        /// </summary>
        public String DefaultName { get; set; }
        public String Name { get; set; }
      
    }
}
