/*
 * Maps the Users table: each user has a name, password hash, photo bytes and a deleted flag, plus
 * the events and permissions that point back to it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

using System.ComponentModel.DataAnnotations;

namespace DataLibrary.Data
{
    [Table("Users")]
    public class User
    {
        private ICollection<Event> events;
        private ICollection<Permission> permissions;

        /// <summary>
        /// An unsaved User starts at -1. Because the key is database-generated, EF leaves this
        /// value out of the insert and replaces it with the generated id after SaveChanges.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int UserId { get; set; } = -1;
        public string Name { get; set; }
        public string PasswordHash { get; set; }
        public byte[] Photo { get; set; }
        public bool IsDeleted { get; set; }

        public virtual ICollection<Event> Events {
                get => events ?? (events = new HashSet<Event>());
        }

        public virtual ICollection<Permission> Permissions {
                get => permissions ?? (permissions = new HashSet<Permission>());
        }
    }
}
