/*
 * Maps one row of the DhcpSettings table, keyed by a network card identifier, holding that card's
 * static address, subnet mask, address pool bounds and an on/off flag stored as an int.
 */
using System.ComponentModel.DataAnnotations.Schema;

using System.ComponentModel.DataAnnotations;

namespace DataLibrary.Data
{
    [Table("DhcpSettings")]
    public class DhcpSetting
    {
        /// <summary>
        /// The database does not generate this key, so the caller must supply a unique value before
        /// insert.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public string NetworkCardId {
            get;
            set;
        }

        public int StaticIP {
            get;
            set;
        }

        public int SubnetMask {
            get;
            set;
        }

        public int StartAddress {
            get;
            set;
        }

        public int EndAddress {
            get;
            set;
        }

        public int IsEnabled {
            get;
            set;
        }
    }
}
