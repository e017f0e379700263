/*
 * Defines the event log. Every subclass shares the Events table through Entity Framework's
 * table-per-hierarchy mapping, so the class name picks the kind of event. Time holds a Unix
 * timestamp taken when the object is built. User events also capture whoever is signed in at that
 * moment.
 */
using System;
using BaseExtentionLibrary;
using BaseExtentionLibrary.Extentions;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Threading;

namespace GALMEZO.Database
{
    [Table("Events")]
    public abstract class Event
    {
        /// <summary>
        /// This is a view of Time and is not stored. Both directions go through DatTimeEx.
        /// </summary>
        [NotMapped]
        public DateTime TimeAsDateTime
        {
            get { return DatTimeEx.UnixTimestampToDateTime(Time); }
            set { Time = DatTimeEx.DateTimeToUnixTimestamp(value); }
        }

        /// <summary>
        /// -1 marks an unsaved event; the database assigns the real key on insert.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int EventId { get; set; } = -1;
        [Required]
        public long Time { get; set; } = DatTimeEx.DateTimeToUnixTimestamp(DateTime.Now);
    }
    public class AppStartedEvent : Event
    {
    }

    public class AppClosedEvent : Event
    {
    }

    public abstract class UserEvent : Event
    {
        public Int32? UserId { get; set; }
        [ForeignKey("UserId")]
        public virtual User User { get; set; } = (Thread.CurrentPrincipal as GalmezoPrincipal).Identity is AnonymousUser ? null : (Thread.CurrentPrincipal as GalmezoPrincipal).Identity;
    }

    public class LogedInUserEvent : UserEvent
    {

    }

    public class LogedOutUserEvent : UserEvent
    {

    }

    public class GameStartedEvent : UserEvent
    {
    }

    public class GameFinishedEvent : UserEvent
    {
    }

    public class GamesetReplacedEvent : UserEvent
    {
    }

    public class GamesetRemovedEvent : UserEvent
    {
    }
}
