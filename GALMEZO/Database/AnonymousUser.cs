/*
 * Supplies one shared User that is not mapped to storage, with an empty name, no password hash or
 * photo, and not deleted.
 */
using System.Reflection.Emit;

namespace GALMEZO.Database
{
    [System.ComponentModel.DataAnnotations.Schema.NotMapped]
    public sealed class AnonymousUser : User
    {

        public static AnonymousUser Instance { get; private set; } = new AnonymousUser();

        private AnonymousUser()
            : base()
        {
            Name = string.Empty;
            PasswordHash = null;
            Photo = null;
            IsDeleted = false;
        }
    }
}
