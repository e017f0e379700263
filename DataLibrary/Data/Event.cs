/*
 * Maps the Events table: each event records a time and the user it belongs to, and is referenced
 * by the games it started or finished and by the players it replaced or removed.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

using System.ComponentModel.DataAnnotations;

namespace DataLibrary.Data
{
    [Table("Events")]
    public class Event
    {
        private ICollection<Game> gamesStarted;
        private ICollection<Game> gamesFinished;
        private ICollection<Player> playersReplaced;
        private ICollection<Player> playersRemoved;

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int EventId {
            get;
            set;
        }

        public string Discriminator {
            get;
            set;
        }

        public long Time {
            get;
            set;
        }

        public int UserId {
            get;
            set;
        }

        [ForeignKey("UserId")]
        public virtual User User {
            get;
            set;
        }

        /// <summary>
        /// InverseProperty ties each collection to one specific reference on Game or Player. Both
        /// classes hold two Event references, so without it EF could not tell which foreign key a
        /// collection follows.
        /// </summary>
        [InverseProperty("StartedEvent")]
        public ICollection<Game> GamesStarted {
                // The backing set is created on first read, so callers and EF can Add to it
                // without a null check. Because the property is not virtual, it is filled only by
                // eager loading or by entities already tracked, never lazily.
                get => gamesStarted ?? (gamesStarted = new HashSet<Game>());
        }

        [InverseProperty("FinishedEvent")]
        public ICollection<Game> GamesFinished {
                get => gamesFinished ?? (gamesFinished = new HashSet<Game>());
        }

        [InverseProperty("ReplacedEvent")]
        public ICollection<Player> PlayersReplaced {
                get => playersReplaced ?? (playersReplaced = new HashSet<Player>());
        }

        [InverseProperty("RemovedEvent")]
        public ICollection<Player> PlayersRemoved {
                get => playersRemoved ?? (playersRemoved = new HashSet<Player>());
        }
    }
}
