/*
 * Base class for WPF commands that are enabled only when the current thread principal holds a
 * given role. The constructor builds a PrincipalPermission for that role and subscribes to the
 * principal's PropertyChanged. Each change then re-runs the demand, caches the result in
 * IsDemanded and asks WPF to re-query CanExecute. CanExecute combines the cached result with the
 * subclass's OnCanExecute, while Execute demands the permission again before awaiting OnExecute.
 */
using System;
using System.Windows.Input;
using System.Security.Permissions;
using GALMEZO.Database;
using System.Threading.Tasks;
using System.Security;
using System.ComponentModel;
using BaseExtentionLibrary;
using System.Threading;

namespace GALMEZO.Commands
{
    public abstract class PermissionedCommand<P> : ICommand
    {
        public string Role { get; private set; }
        public PrincipalPermission Permission { get; private set; }
        public bool IsDemanded { get; private set; }
        /// <summary>
        /// When true, CanExecute disregards IsDemanded and Execute skips the demand.
        /// </summary>
        public bool IgnorePermission { get; private set; }

        public static GalmezoPrincipal Principal
        {
            get
            {
                // This is null when the thread principal is not a GalmezoPrincipal.
                return Thread.CurrentPrincipal as GalmezoPrincipal;
            }
        }

        protected PermissionedCommand(string role, bool ignorePermission = false)
        {
            try
            {
                this.Role = role;
                this.IgnorePermission = ignorePermission;

                // A null name accepts any user name, while the principal must be authenticated and
                // be in the role.
                this.Permission = new PrincipalPermission(null, role, true);

                // Only the principal that is current at construction is subscribed. Without one,
                // this class computes IsDemanded once here and does not refresh it.
                if (Principal != null)
                {
                    Principal.PropertyChanged += PermissionedCommand_PropertyChanged;
                }

                UpdateCanExecute();
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        private void PermissionedCommand_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                UpdateCanExecute();
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        protected void UpdateCanExecute()
        {
            try
            {
                try
                {
                    // Demand throws SecurityException when the principal lacks the role or is not
                    // authenticated. That exception becomes IsDemanded false rather than being
                    // propagated.
                    if(Permission != null)
                        Permission.Demand();

                    IsDemanded = true;
                }
                catch (SecurityException)
                {
                    IsDemanded = false;
                }

                // This makes WPF raise RequerySuggested, which reaches the CanExecuteChanged
                // handlers through the accessor below.
                CommandManager.InvalidateRequerySuggested();
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
        public bool CanExecute(object parameter)
        {
            try
            {
                // The cast throws InvalidCastException for a parameter of the wrong type, which is
                // logged and rethrown; null passes when P is a reference type.
                return (IsDemanded || IgnorePermission) && OnCanExecute((P)parameter);
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        public virtual bool OnCanExecute(P parameter)
        {
            return true;
        }

        public async void Execute(object parameter)
        {
            try
            {
                // The permission is demanded again because IsDemanded is only a cached value. A
                // SecurityException here is logged and rethrown.
                if(!IgnorePermission) Permission.Demand();
                await OnExecute((P)parameter);
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        protected abstract Task OnExecute(P parameter);
    }
}
