/*
 * Maps one row of DHCP settings per network card, keyed by NetworkCardId. Addresses are stored as
 * Int64 columns and exposed as IPAddress wrappers that convert on every get and set.
 */
using System;
using BaseExtentionLibrary;
using BaseExtentionLibrary.Extentions;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Net;

namespace GALMEZO.Database
{
    [Table("DhcpSettings")]
    public class DhcpSetting
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public String NetworkCardId { get; set; }
        [Column("StaticIP")]
        public Int64 StaticIPLong { get; set; }
        [Column("SubnetMask")]
        public Int64 SubnetMaskLong { get; set; }
        [Column("StartAddress")]
        public Int64 StartAddressLong { get; set; }
        [Column("EndAddress")]
        public Int64 EndAddressLong { get; set; }

        /// <summary>
        /// Each read builds a new IPAddress from the stored number, so changing the returned object
        /// does not change the row; assign it back instead. The setter stores IPAddress.Address,
        /// which holds IPv4 addresses only.
        /// </summary>
        [NotMapped]
        public IPAddress StaticIP { get { return new IPAddress(StaticIPLong); } set { StaticIPLong = value.Address; } }
        [NotMapped]
        public IPAddress SubnetMask { get { return new IPAddress(SubnetMaskLong); } set { SubnetMaskLong = value.Address; } }
        [NotMapped]
        public IPAddress StartAddress { get { return new IPAddress(StartAddressLong); } set { StartAddressLong = value.Address; } }
        [NotMapped]
        public IPAddress EndAddress { get { return new IPAddress(EndAddressLong); } set { EndAddressLong = value.Address; } }
        public Boolean IsEnabled { get; set; }
    }
}
