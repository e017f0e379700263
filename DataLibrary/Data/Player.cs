/*
 * Maps the Players table: one row per player in a game, with its scores and its links to the game
 * set used, the game, the team, the events that replaced or removed it, and an earlier player
 * entry. The reference navigations are virtual and so can load lazily, while PreviousPlayers is a
 * plain collection created on first read.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

using System.ComponentModel.DataAnnotations;

namespace DataLibrary.Data
{
    [Table("Players")]
    public class Player
    {
        private ICollection<Player> previousPlayers;

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int PlayerId {
            get;
            set;
        }

        public string SerialNumber {
            get;
            set;
        }

        /// <summary>
        /// Every foreign key in this class is a non-nullable int, which makes each of these
        /// relationships required in the EF model.
        /// </summary>
        public int GamesetId {
            get;
            set;
        }

        public int GameId {
            get;
            set;
        }

        public int ReplacedEventId {
            get;
            set;
        }

        public int RemovedEventId {
            get;
            set;
        }

        public int PreviousPlayerId {
            get;
            set;
        }

        public int TeamId {
            get;
            set;
        }

        public string Name {
            get;
            set;
        }

        public int Shoots {
            get;
            set;
        }

        public int Hits {
            get;
            set;
        }

        /// <summary>
        /// Stored as its own column. Nothing in this class derives it from Shoots and Hits, so
        /// whoever writes the row must keep the three consistent.
        /// </summary>
        public int Accuracy {
            get;
            set;
        }

        public int DeathsCount {
            get;
            set;
        }

        public int Frags {
            get;
            set;
        }

        public int Captures {
            get;
            set;
        }

        public int Rating {
            get;
            set;
        }

        [ForeignKey("GamesetId")]
        public virtual Gameset Gameset {
            get;
            set;
        }

        [ForeignKey("GameId")]
        public virtual Game Game {
            get;
            set;
        }

        [ForeignKey("PreviousPlayerId")]
        public virtual Player PreviousPlayer {
            get;
            set;
        }

        [ForeignKey("TeamId")]
        public virtual Team Team {
            get;
            set;
        }

        /// <summary>
        /// Paired with Event.PlayersReplaced through the InverseProperty on that side; RemovedEvent
        /// is paired with Event.PlayersRemoved in the same way.
        /// </summary>
        [ForeignKey("ReplacedEventId")]
        public virtual Event ReplacedEvent {
            get;
            set;
        }

        [ForeignKey("RemovedEventId")]
        public virtual Event RemovedEvent {
            get;
            set;
        }

        public ICollection<Player> PreviousPlayers {
                get => previousPlayers ?? (previousPlayers = new HashSet<Player>());
        }
    }
}
