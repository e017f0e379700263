/*
 * Maps one user account and serves as the identity that GalmezoPrincipal holds. It keeps a salted
 * PBKDF2 password hash and checks it. Changing or clearing the password first requires the
 * signed-in user's password. A stored JPEG photo is decoded lazily into a frozen bitmap.
 * LoginAsync and LogoutAsync look users up through DatabaseContext, swap the thread principal's
 * identity and record log-in and log-out events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using BaseExtentionLibrary;
using System.IO;
using BaseExtentionLibrary.Extentions;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using GALMEZO.Properties;

namespace GALMEZO.Database
{
    [Table("Users")]
    public class User : IIdentity, INotifyPropertyChanged
    {
        /// <summary>
        /// -1 marks an unsaved user. The user with id 0 is treated as the administrator.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public Int32 UserId { get; set; } = -1;
        [Required]
        public String Name { get; set; }
        /// <summary>
        /// A null value means the account has no password, and validateUser then accepts any input.
        /// </summary>
        public String PasswordHash { get; protected set; }
        public Byte[] Photo { get; protected set; }
        [Required]
        public Boolean IsDeleted { get; set; }
        private ICollection<Permission> _permissions;
        public virtual ICollection<Permission> Permissions
        {
            get { return _permissions ?? (_permissions = new HashSet<Permission>()); }
        }
        [NotMapped]
        public Boolean IsNoPassword
        {
            get
            {
                return PasswordHash == null;
            }
        }
        [NotMapped]
        public Boolean IsAdmin
        {
            get
            {
                return UserId == 0;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        [NotMapped]
        private BitmapImage _photoImage = null;
        [NotMapped]
        private Object _photoImageLocker = new Object();
        [NotMapped]
        public BitmapSource PhotoImage
        {
            get
            {
                // The first read decodes Photo once under the lock, and later reads return the
                // cached bitmap.
                lock (_photoImageLocker)
                {
                    if (_photoImage == null && Photo != null)
                    {
                        _photoImage = new BitmapImage();
                        using (var mem = new MemoryStream(Photo))
                        {
                            mem.Position = 0;
                            _photoImage.BeginInit();
                            _photoImage.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                            // OnLoad reads the whole stream during EndInit, so the MemoryStream
                            // can be disposed right after.
                            _photoImage.CacheOption = BitmapCacheOption.OnLoad;
                            _photoImage.UriSource = null;
                            _photoImage.StreamSource = mem;
                            _photoImage.EndInit();
                        }
                        // A frozen bitmap can be used from threads other than the one that decoded
                        // it.
                        _photoImage.Freeze();
                    }
                    return _photoImage;
                }
            }
            set
            {
                // Clearing the cache makes the next read decode the new bytes. A null value
                // removes the photo.
                _photoImage = null;
                Byte[] photoArray = null;
                if (value != null)
                    using (var mem = new MemoryStream())
                    {
                        var encoder = new JpegBitmapEncoder { Frames = { BitmapFrame.Create(value) } };
                        encoder.Save(mem);
                        photoArray = mem.ToArray();
                    }
                Photo = photoArray;
                this.NotifyPropertyChanged(PropertyChanged);
            }
        }

        public Boolean resetPassword(SecureString validationPassword)
        {
            try
            {
                // The check uses the password of the user signed in on this thread, not of this
                // account.
                if (!(Thread.CurrentPrincipal as GalmezoPrincipal).Identity.validateUser(validationPassword))
                    return false;
                PasswordHash = null;
                return true;
            }
            catch { xLog.LogMethod(this, nameof(resetPassword)); throw; }
        }
        public Boolean setPassword(SecureString password, SecureString validationPassword)
        {
            try
            {
                if (!(Thread.CurrentPrincipal as GalmezoPrincipal).Identity.validateUser(validationPassword))
                    return false;
                // Each call makes a fresh 16-byte random salt. The stored result is 24 Base64
                // characters of salt, a colon, then 88 Base64 characters of the 64-byte key, 113
                // characters in all.
                var salt = new Byte[16];
                using (var random = RandomNumberGenerator.Create())
                    random.GetBytes(salt);
                PasswordHash = ComputeHash(password, salt);
                return true;
            }
            catch { xLog.LogMethod(this, nameof(setPassword)); throw; }
        }
        [NotMapped]
        public string AuthenticationType { get { return "Galmezo password auth"; } }

        [NotMapped]
        public bool IsAuthenticated { get { return !String.IsNullOrEmpty(Name); } }

        public bool validateUser(SecureString password)
        {
            try
            {
                // A stored value with a colon is split, and its first part decoded as the salt to
                // recompute with. A value without one is compared as an unsalted hash. A null hash
                // makes the whole expression true.
                return PasswordHash?.Equals(ComputeHash(password, PasswordHash.Contains(":") ? Convert.FromBase64String(PasswordHash.Split(':')[0]) : null)) ?? true;
            }
            catch { xLog.LogMethod(this, nameof(validateUser)); throw; }
        }
        // with a salt: "salt:hash" by PBKDF2; without: the plain SHA-512 hash that passwords set before were kept as
        static String ComputeHash(SecureString password, Byte[] salt)
        {
            try
            {
                Byte[] plainTextBytes = new Byte[0];
                //secure string to array of bytes
                IntPtr ptr = Marshal.SecureStringToGlobalAllocUnicode(password);
                try
                {
                    int length = 0;
                    // The unmanaged copy is UTF-16 ending in a 16-bit zero. The loop counts bytes
                    // two at a time, so a password like "ab" gives length 4.
                    while (Marshal.ReadInt16(ptr, length) != 0)
                    {
                        length += 2;
                    }
                    plainTextBytes = new Byte[length];
                    for (int i = 0; i < length; i++)
                    {
                        plainTextBytes[i] = Marshal.ReadByte(ptr, i);
                    }
                }
                finally
                {
                    // The unmanaged copy is zeroed and freed even if copying fails.
                    Marshal.ZeroFreeGlobalAllocUnicode(ptr);
                }

                if (salt == null)
                    return Convert.ToBase64String(new SHA512Managed().ComputeHash(plainTextBytes));
                // PBKDF2 with SHA-512 runs 210000 iterations and yields 64 bytes, which are
                // prefixed with the salt that produced them.
                using (var pbkdf2 = new Rfc2898DeriveBytes(plainTextBytes, salt, 210000, HashAlgorithmName.SHA512))
                    return Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(pbkdf2.GetBytes(64));
            }
            catch { xLog.LogMethod(typeof(User), nameof(ComputeHash)); throw; }
        }

        public static async Task<bool> LoginAsync(String userName, SecureString password)
        {
            try
            {
                // Deleted users cannot log in. If several live users share the name, the first
                // match is used.
                var user = await DatabaseContext.BeginTransactionAsyc(db => db.Users.Where(u => u.Name == userName && !u.IsDeleted).FirstOrDefault());

                if (user?.validateUser(password) == true)
                {
                    (Thread.CurrentPrincipal as GalmezoPrincipal).Identity = user;
                    var logedInEvent = new LogedInUserEvent();
                    await DatabaseContext.BeginTransactionAndSaveAsync(db => db.Events.Add(logedInEvent));
                    return true;
                }
                return false;
            }
            catch { xLog.LogMethod(typeof(User), nameof(LoginAsync)); throw; }
        }
        public static async Task LogoutAsync()
        {
            try
            {
                // The event is built while the user is still signed in, so it records who logged
                // out. The identity is cleared only after the event is saved.
                var logedOutEvent = new LogedOutUserEvent();
                await DatabaseContext.BeginTransactionAndSaveAsync(db => db.Events.Add(logedOutEvent));
                (Thread.CurrentPrincipal as GalmezoPrincipal).Identity = null;
            }
            catch { xLog.LogMethod(typeof(User), nameof(LogoutAsync)); throw; }
        }
    }
}
