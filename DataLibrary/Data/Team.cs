using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

using System.ComponentModel.DataAnnotations;

namespace DataLibrary.Data
{
    [Table("Teams")]
    public class Team
    {
        private ICollection<Player> players;

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int TeamId {
            get;
            set;
        }

        public int GameId {
            get;
            set;
        }

        public int Number {
            get;
            set;
        }

        public string Name {
            get;
            set;
        }

        [ForeignKey("GameId")]
        public virtual Game Game {
            get;
            set;
        }

        public ICollection<Player> Players {
                get => players ?? (players = new HashSet<Player>());
        }
    }
}
