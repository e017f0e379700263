/*
 * Maps the Permissions table, which grants one permission identifier to one user, with an enable
 * flag stored as an int.
 */
using System.ComponentModel.DataAnnotations.Schema;

using System.ComponentModel.DataAnnotations;

namespace DataLibrary.Data
{
    [Table("Permissions")]
    public class Permission
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int PermissionId {
            get;
            set;
        }

        /// <summary>
        /// Together with UserId this forms a single unique index, so a user can hold a given
        /// permission identifier only once. A second equal pair fails on save.
        /// </summary>
        [Index("IX_PermissionGuid_UserId", 1, IsUnique = true)]
        public string PermissionGuid {
            get;
            set;
        }

        [Index("IX_PermissionGuid_UserId", 2, IsUnique = true)]
        public int UserId {
            get;
            set;
        }

        public int IsEnabled {
            get;
            set;
        }

        [ForeignKey("UserId")]
        public virtual User User {
            get;
            set;
        }
    }
}
