/*
 * Maps the Games table: a game's name, cost and duration, the two events that started and finished
 * it, and the teams and players taking part.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

using System.ComponentModel.DataAnnotations;

namespace DataLibrary.Data
{
    [Table("Games")]
    public class Game
    {
        private ICollection<Team> teams;
        private ICollection<Player> players;

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int GameId {
            get;
            set;
        }

        public string Name {
            get;
            set;
        }

        public double Cost {
            get;
            set;
        }

        public int Duration {
            get;
            set;
        }

        /// <summary>
        /// A non-nullable int foreign key makes this relationship required, so the start event must
        /// exist when the game row is saved. The same holds for GameFinishedEventId.
        /// </summary>
        public int GameStartedEventId {
            get;
            set;
        }

        [ForeignKey("GameStartedEventId")]
        public virtual Event StartedEvent {
            get;
            set;
        }

        public int GameFinishedEventId {
            get;
            set;
        }

        [ForeignKey("GameFinishedEventId")]
        public virtual Event FinishedEvent {
            get;
            set;
        }

        public ICollection<Team> Teams {
                get => teams ?? (teams = new HashSet<Team>());
        }

        /// <summary>
        /// Paired with Player.Game by convention, since Player has only that one Game reference.
        /// </summary>
        public ICollection<Player> Players {
                get => players ?? (players = new HashSet<Player>());
        }
    }
}
