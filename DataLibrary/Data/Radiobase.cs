/*
 * Maps the Radiobases table, keyed by a serial number the caller supplies. Every column, including
 * the channel, power and enable flag, is stored as text, so callers convert values themselves.
 */
using System.ComponentModel.DataAnnotations.Schema;

using System.ComponentModel.DataAnnotations;

namespace DataLibrary.Data
{
    [Table("Radiobases")]
    public class Radiobase
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public string SerialNumber {
            get;
            set;
        }

        public string Chanel {
            get;
            set;
        }

        public string Power {
            get;
            set;
        }

        public string Name {
            get;
            set;
        }

        public string IsEnabled {
            get;
            set;
        }
    }
}
