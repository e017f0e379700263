/*
 * Exposes four user-management commands as shared singletons, each passing a permission constant
 * to its PermissionedCommand base. Add fills a new User with one disabled entry per known
 * permission, shows the settings dialog and raises AddedEvent only on a true result. Remove asks
 * for confirmation, flags the user deleted inside a transaction and raises RemovedEvent. Every
 * OnExecute logs through xLog and rethrows any exception.
 */
using System;
using System.Threading.Tasks;
using GALMEZO.Database;
using GALMEZO.Properties;
using GALMEZO.Views.Dialogs;
using GALMEZO.Views.Pages;
using BaseExtentionLibrary;
using static GALMEZO.Database.Permission;

namespace GALMEZO.Commands
{
    public static class Users
    {

        public static AddCommand Add => AddCommand.Instance;
        public static RemoveCommand Remove => RemoveCommand.Instance;
        public static EditCommand Edit => EditCommand.Instance;
        public static ChangePermissionCommand ChangePermission => ChangePermissionCommand.Instance;

        /// <summary>
        /// Static, so subscribers stay referenced until they unsubscribe; the sender passed is the
        /// affected User, not the command.
        /// </summary>
        public static event EventHandler AddedEvent;
        public static event EventHandler RemovedEvent;

        public class AddCommand : PermissionedCommand<object>
        {
            protected AddCommand() : base(USERS_CREATE_AND_EDIT) { }
            public static readonly AddCommand Instance = new AddCommand();

            protected override async Task OnExecute(object parameter)
            {
                try
                {
                    User newUser = new User();
                    // Nothing is granted up front: the new user gets one disabled entry per
                    // permission returned here.
                    var allPermissions = Database.Permission.GET_ALL_PERMISSIONS();
                    foreach (var item in allPermissions)
                        newUser.Permissions.Add(new Permission { PermissionGuid = item, IsEnabled = false });

                    UserSettingsDialogPage dialog = new UserSettingsDialogPage(newUser);
                    await dialog.ShowAndWaitAsync();

                    // A dismissed dialog drops the new user silently and raises no event.
                    if (dialog.Result)
                        AddedEvent?.Invoke(newUser, EventArgs.Empty);
                }
                catch { xLog.LogMethod(this, nameof(OnExecute)); throw; }
            }
        }

        public class RemoveCommand : PermissionedCommand<User>
        {
            protected RemoveCommand() : base(USERS_REMOVE) { }
            public static readonly RemoveCommand Instance = new RemoveCommand();

            /// <summary>
            /// Refuses null, any admin user, and the user equal to Principal.Identity, so no one
            /// can remove themselves.
            /// </summary>
            public override bool OnCanExecute(User parameter)
            {
                return parameter == null ? false : 
                    !parameter.IsAdmin && !parameter.Equals(Principal.Identity);
            }
            protected override async Task OnExecute(User parameter)
            {
                try
                {
                    // A refused user returns here without showing the confirmation dialog.
                    if (!OnCanExecute(parameter)) return;

                    UserValidationDialogPage validationDialog = new UserValidationDialogPage(
                        Resources.pageUsers_ValidationUserRemove_Title,
                        Resources.pageUsers_ValidationUserRemove_Question);
                    await validationDialog.ShowAndWaitAsync();
                    if (validationDialog.Validated)
                    {
                        // The row is not deleted, only flagged; the lambda ignores db.
                        // RemovedEvent fires only after the save completes, so a failing save
                        // skips the event and is logged and rethrown.
                        await DatabaseContext.BeginTransactionAndSaveAsync(db =>
                        {
                            parameter.IsDeleted = true;
                        });
                        RemovedEvent?.Invoke(parameter, EventArgs.Empty);
                    }
                }
                catch { xLog.LogMethod(this, nameof(OnExecute)); throw; }
            }
        }

        public class EditCommand : PermissionedCommand<User>
        {
            protected EditCommand() : base(USERS_CREATE_AND_EDIT, true) { }
            public static readonly EditCommand Instance = new EditCommand();

            public override bool OnCanExecute(User parameter)
            {
                // This command passes true to its base; IsDemanded lets any user be edited,
                // otherwise only the user equal to Principal.Identity.
                return parameter == null ? false :
                    IsDemanded || parameter.Equals(Principal.Identity);
            }
            protected override Task OnExecute(User parameter)
            {
                try
                {
                    if (!OnCanExecute(parameter)) return Task.FromResult(true);
                    // Show is not awaited, so the command finishes as soon as the dialog opens and
                    // raises no event.
                    new UserSettingsDialogPage(parameter).Show();
                    return Task.FromResult(true);
                }
                catch { xLog.LogMethod(this, nameof(OnExecute)); throw; }
            }
        }

        public class ChangePermissionCommand : PermissionedCommand<User>
        {
            protected ChangePermissionCommand() : base(USERS_PERMISSIONS_EDIT) { }
            public static readonly ChangePermissionCommand Instance = new ChangePermissionCommand();

            public override bool OnCanExecute(User parameter)
            {
                // Refuses null and admin users.
                return parameter == null ? false : !parameter.IsAdmin;
            }
            protected override Task OnExecute(User parameter)
            {
                try { OnCanExecute(parameter); return Task.FromResult(true); }
                catch { xLog.LogMethod(this, nameof(OnExecute)); throw; }
            }
        }
    }
}
