/*
 * Maps the Gamesets table: one row per game set with its volume, power, brightness and hand-sensor
 * flag, a default name and a current name, and the players linked to it through Player.GamesetId.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

using System.ComponentModel.DataAnnotations;

namespace DataLibrary.Data
{
    [Table("Gamesets")]
    public class Gameset
    {
        private ICollection<Player> players;

        /// <summary>
        /// The database does not generate this id, so each insert must carry its own unique value.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int GamesetId {
            get;
            set;
        }

        public int Volume {
            get;
            set;
        }

        public int Power {
            get;
            set;
        }

        public int Brightness {
            get;
            set;
        }

        public int IsHandSensorEnabled {
            get;
            set;
        }

        public string DefaultName {
            get;
            set;
        }

        public string Name {
            get;
            set;
        }

        public ICollection<Player> Players {
                get => players ?? (players = new HashSet<Player>());
        }
    }
}
