/*
 * Maps one played game. A game links a required start event, an optional finish event, and its
 * players and teams.
 */
using System;
using System.Collections.Generic;
using BaseExtentionLibrary;
using BaseExtentionLibrary.Extentions;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GALMEZO.Database
{
    [Table("Games")]
    public class Game
    {
        /// <summary>
        /// -1 marks an unsaved game; the database assigns the key on insert.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public Int32 GameId { get; set; } = -1;
        [Required]
        public String Name { get; set; }
        [Required]
        public Double Cost { get; set; }
        [Required]
        public Int32 Duration { get; set; }
        [Required]
        public Int32 GameStartedEventId { get; set; }
        /// <summary>
        /// This stays null until a GameFinishedEvent is linked, so a null value means the game has
        /// not finished.
        /// </summary>
        public Int32? GameFinishedEventId { get; set; }
        private ICollection<Player> _players;
        private ICollection<TeamInfo> _teams;

        [ForeignKey("GameStartedEventId")]
        public virtual GameStartedEvent StartEvent { get; set; }
        [ForeignKey("GameFinishedEventId")]
        public virtual GameFinishedEvent FinishEvent { get; set; }
        /// <summary>
        /// The set is created on first read, so callers can add to it without a null check even
        /// before Entity Framework has loaded it.
        /// </summary>
        public virtual ICollection<Player> Players
        {
            get { return _players ?? (_players = new HashSet<Player>()); }
        }
        public virtual ICollection<TeamInfo> Teams
        {
            get { return _teams ?? (_teams = new HashSet<TeamInfo>()); }
        }
    }
}
