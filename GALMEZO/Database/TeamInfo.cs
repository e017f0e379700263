/*
 * Maps a team row of a game, with its players held in a lazily created set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GALMEZO.Database
{
    [Table("Teams")]
    public class TeamInfo
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public Int32 TeamId { get; set; } = -1;
        [Required]
        public Int32 GameId { get; set; }
        public Byte Number { get; set; }
        public String Name { get; set; }
        private ICollection<Player> _players;

        public virtual ICollection<Player> Players
        {
            // Creates the empty set on first read, so Players is never null; there is no setter.
            get { return _players ?? (_players = new HashSet<Player>()); }
        }

        public TeamInfo CloneAsStatistic()
        {
            // Copies only the scalar fields, so the copy's Players starts empty.
            return new TeamInfo { TeamId = TeamId, GameId = GameId, Number = Number, Name = Name };
        }
    }
}
