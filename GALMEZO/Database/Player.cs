/*
 * Entity Framework mapping of one row in the Players table. It holds a player's per-game
 * statistics and links to the game, an optional team, a preceding player, and the events that
 * replaced or removed it. Rating scores awards from its Rating, Frags, Captures, Accuracy and
 * DeathsCount.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GALMEZO.Database
{
    [Table("Players")]
    public class Player
    {
        /// <summary>
        /// Identity column assigned by the database on insert; -1 is the value an object holds
        /// until then.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public Int32 PlayerId { get; set; } = -1;
        public String SerialNumber { get; set; }
        public Byte GamesetId { get; set; }
        [Required]
        public Int32 GameId { get; set; }
        /// <summary>
        /// These nullable keys make the relations optional. Each one pairs with a
        /// ForeignKey-attributed navigation property below, and virtual lets Entity Framework
        /// proxies load those properties lazily when that is enabled.
        /// </summary>
        public Int32? TeamId { get; set; }
        public Int32? PreviousPlayerId { get; set; }
        public Int32? ReplacedEventId { get; set; }
        public Int32? RemovedEventId { get; set; }
        public String Name { get; set; }
        public Int32 Shoots { get; set; }
        public Int32 Hits { get; set; }
        public Byte Accuracy { get; set; }
        public Int32 DeathsCount { get; set; }
        public Int32 Frags { get; set; }
        public Int32 Captures { get; set; }
        public Int32 Rating { get; set; }
        public Int64 Penalty { get; set; }
        public Int32 PenaltyCount { get; set; }

        [ForeignKey("GameId")]
        public virtual Game Game { get; set; }
        [ForeignKey("TeamId")]
        public virtual TeamInfo Team { get; set; }
        [ForeignKey("PreviousPlayerId")]
        public virtual Player PreviousPlayer { get; set; }
        [ForeignKey("ReplacedEventId")]
        public virtual GamesetReplacedEvent ReplacedEvent { get; set; }
        [ForeignKey("RemovedEventId")]
        public virtual GamesetRemovedEvent RemovedEvent { get; set; }
    }
}
