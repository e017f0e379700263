/*
 * Acts as the thread principal. It holds the signed-in User, falls back to the anonymous user,
 * answers role checks from that user's permissions, and raises change notifications when the user
 * changes.
 */
using System;
using System.Linq;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using BaseExtentionLibrary;
using System.Data.Entity;
using BaseExtentionLibrary.Extentions;

namespace GALMEZO.Database
{
    public class GalmezoPrincipal : IPrincipal, INotifyPropertyChanged
    {
        User _identity;
        public static User CurrentUser;
        /// <summary>
        /// Reads never return null: with no user set, AnonymousUser.Instance is returned. The
        /// setter also updates the static CurrentUser, which every instance shares.
        /// </summary>
        public User Identity
        { get { return _identity ?? AnonymousUser.Instance; } set { _identity = value; CurrentUser = value; NotifyPropertyChanged(nameof(Identity)); } }
        IIdentity IPrincipal.Identity { get { return Identity; } }
        public event PropertyChangedEventHandler PropertyChanged;
        bool IPrincipal.IsInRole(string role)
        {
            try
            {
                // The role string is matched against PermissionGuid. If the user has no such
                // permission, the role counts as granted; only a permission row with IsEnabled
                // false denies it.
                var permission = Identity.Permissions.FirstOrDefault(p => p.PermissionGuid == role);
                return permission == null ? true : permission.IsEnabled;
            }
            catch { xLog.LogMethod(this, nameof(IPrincipal.IsInRole)); throw; }
        }
        public void NotifyPropertyChanged(params String[] properties)
        {
            INotifyPropertyChangedEx.NotifyPropertyChanged(this, PropertyChanged, properties);
        }
    }
}
