/*
 * Provides a dialog that edits one user's name, photo, password and permission flags and writes
 * them back to the database. The page builds a nested view model from the given User and passes
 * photo picks and password box text into it. It closes with Result set once the view model's Save
 * reports success. The view model checks the name and passwords as they change and reports
 * problems through INotifyDataErrorInfo, and Save does nothing while any error is recorded. Saving
 * may first ask for a validation password, then applies the name, photo, password and every
 * permission flag to the User in one database transaction.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Linq;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using GALMEZO.Database;
using System.Security;
using BaseExtentionLibrary.Extentions;

namespace GALMEZO.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for UserSettingsDialogPage.xaml
    /// </summary>
    public partial class UserSettingsDialogPage : CustomDialogPage
    {
        /// <summary>
        /// Becomes true only inside the success callback of Save_Click. Closing through Cancel, or
        /// a save that stops on errors or a failed validation, leaves it false, so the caller can
        /// tell a committed edit from a dismissed dialog.
        /// </summary>
        public bool Result { get; private set; }

        /// <summary>
        /// InitializeComponent must run before the view model is assigned, so the XAML-defined
        /// controls (including the password boxes compared in PasswordChanged) exist when the
        /// bindings pick up the new DataContext.
        /// </summary>
        public UserSettingsDialogPage(User user)
        {
            InitializeComponent();
            DataContext = new UserSettingsViewModel(user);
        }

        /// <summary>
        /// Hides the inherited DataContext with a typed version so handlers can reach the view
        /// model without casting. The setter still writes the base property, which is what WPF
        /// bindings read. Any other object assigned through the base type makes this getter return
        /// null.
        /// </summary>
        public new UserSettingsViewModel DataContext
        {
            get
            {
                return base.DataContext as UserSettingsViewModel;
            }
            set
            {
                base.DataContext = value;
            }
        }

        /// <summary>
        /// Loads one existing file as a bitmap and scales it so its shorter side becomes 200 units
        /// while keeping the aspect ratio. For example an 800 by 600 image gives scale 200 / 600 ≈
        /// 0.333 and a result of about 267 by 200. A cancelled dialog leaves the current photo
        /// unchanged.
        /// </summary>
        private void ChoosePhoto_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();

            dialog.Multiselect = false;
            dialog.CheckFileExists = true;
            dialog.ShowReadOnly = false;

            if (System.Windows.Forms.DialogResult.OK == dialog.ShowDialog())
            {
                var tempImage = new BitmapImage(new Uri(dialog.FileName));
                // Dividing by the smaller dimension, not the larger, means the shorter side is
                // exactly 200 and the longer side is at least 200.
                var scale = 200d / Math.Min(tempImage.Height, tempImage.Width);
                DataContext.Photo = new TransformedBitmap(tempImage, new ScaleTransform(scale, scale));
                // Freezing makes the bitmap immutable, so it can be held by the view model and
                // later assigned to the User without further change tracking from WPF.
                DataContext.Photo.Freeze();
            }
        }

        /// <summary>
        /// Clearing sets the photo to null, and Save later copies that null into User.PhotoImage.
        /// </summary>
        private void ClearPhoto_Click(object sender, RoutedEventArgs e)
        {
            DataContext.Photo = null;
        }

        /// <summary>
        /// One handler serves both password boxes. The sender is matched against the named controls
        /// so each box feeds its own view model property, and every keystroke re-runs the password
        /// check through that property's setter.
        /// </summary>
        private void PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (sender.Equals(pswFirst))
                DataContext.FirstPassword = (sender as PasswordBox).Password;
            else if (sender.Equals(pswSecond))
                DataContext.SecondPassword = (sender as PasswordBox).Password;
        }

        /// <summary>
        /// Closes without touching the view model's save path, so no database write happens and
        /// Result stays false.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The dialog closes only from the callback passed to Save, so when Save returns early
        /// (errors present or validation refused) the dialog stays open for correction.
        /// </summary>
        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            await DataContext.Save(() =>
            {
                Result = true;
                Close();
            });
        }

        /// <summary>
        /// View model for the dialog. It holds editable copies of the User's name, photo and
        /// password state plus one bool per permission, and writes them back to the User only in
        /// Save. Errors live in a dictionary keyed by property name, where a null or empty message
        /// means no error.
        /// </summary>
        public class UserSettingsViewModel : INotifyPropertyChanged, INotifyDataErrorInfo
        {
            /// <summary>
            /// Entries are never removed. RaiseError overwrites them, and a cleared error is stored
            /// as null rather than deleted, which is why HasErrors and GetErrors both test for
            /// empty values instead of key presence.
            /// </summary>
            private Dictionary<string, string> errors = new Dictionary<string, string>();
            public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

            #region INotifyDataErrorInfo
            /// <summary>
            /// True while at least one stored message is non-empty. For example {Name: null,
            /// FirstPassword: "…"} counts as having errors, while {Name: null, FirstPassword: null}
            /// does not.
            /// </summary>
            public bool HasErrors => errors.Any(p => !string.IsNullOrEmpty(p.Value));

            /// <summary>
            /// Returns a one-element array with the stored message, or null for an empty name, an
            /// unknown key or a cleared error, so bound controls show at most one message per
            /// property.
            /// </summary>
            public IEnumerable GetErrors(string propertyName)
            {
                if (string.IsNullOrEmpty(propertyName) || !errors.ContainsKey(propertyName))
                    return null;
                var error = errors[propertyName];
                if (!string.IsNullOrEmpty(error))
                    return new string[] { error };
                else
                    return null;
            }

            /// <summary>
            /// Stores or clears the message for a property, then raises ErrorsChanged for that name
            /// so bound controls fetch GetErrors again. It is called with a null message to clear.
            /// </summary>
            protected void RaiseError(string name, string error)
            {
                errors[name] = error;
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(name));
            }
            #endregion

            #region User Properties
            public User User { get; private set; }

            private BitmapSource _photo;
            /// <summary>
            /// Setting the photo only updates the editable copy and notifies bindings. The User's
            /// PhotoImage is overwritten in Save.
            /// </summary>
            public BitmapSource Photo
            {
                get
                {
                    return _photo;
                }
                set
                {
                    _photo = value;
                    this.NotifyPropertyChanged(PropertyChanged, nameof(Photo));
                }
            }

            private string _name;
            public string Name
            {
                get
                {
                    return _name;
                }
                // Checks the new value before storing it: blank or whitespace-only names get the
                // "enter a name" message. Otherwise, when the name differs from the user's stored
                // name, a database query checks whether any user already has it. Keeping the
                // user's own current name never triggers the duplicate check, so reopening and
                // saving an unchanged user passes.
                set
                {
                    string error = null;
                    if (string.IsNullOrWhiteSpace(value))
                        error = Properties.Resources.userName_EnterUserName;
                    else if (value != User.Name && DatabaseContext.BeginTransaction((db) => db.Users.Any(u => u.Name == value), nameof(Name)))
                        error = Properties.Resources.userName_AlreadyExists;

                    // The error is recorded but the value is still stored and announced, so the
                    // text box keeps what was typed while showing the message. Save is then
                    // blocked through HasErrors.
                    RaiseError(nameof(Name), error);
                    _name = value;
                    this.NotifyPropertyChanged(PropertyChanged, nameof(Name));
                }
            }

            private bool _isUsePassword;
            public bool IsUsePassword
            {
                get
                {
                    return _isUsePassword;
                }
                // Turning password use on or off changes which password rules apply, so the
                // password check runs again after the value is stored and notified.
                set
                {
                    _isUsePassword = value;
                    this.NotifyPropertyChanged(PropertyChanged, nameof(IsUsePassword));
                    OnPasswordSettingsChanged();
                }
            }

            private string _firstPassword;
            public string FirstPassword
            {
                get { return _firstPassword; }
                // No PropertyChanged is raised here because the value only flows in from the
                // password box. The setter just re-runs the password check with the new text.
                set
                {
                    _firstPassword = value;
                    OnPasswordSettingsChanged();
                }
            }

            private string _secondPassword;
            public string SecondPassword
            {
                get { return _secondPassword; }
                set
                {
                    _secondPassword = value;
                    OnPasswordSettingsChanged();
                }
            }
            
            private string _passwordError;
            public string PasswordError
            {
                get
                {
                    return _passwordError;
                }
                private set
                {
                    _passwordError = value;
                    this.NotifyPropertyChanged(PropertyChanged, nameof(PasswordError));
                }
            }

            /// <summary>
            /// Decides the password error in order of priority. Using a password with an existing
            /// one and both boxes empty is fine (the old password is kept). Using a password with
            /// an empty first box is rejected. Two boxes that differ are rejected. With password
            /// use off, every branch is skipped and the error is cleared. For example "abc" and
            /// "abd" give the not-equal message, and "abc" with a still-null second box also does,
            /// since Equals(null) is false.
            /// </summary>
            private void OnPasswordSettingsChanged()
            {
                string error = null;
                if (IsUsePassword && !User.IsNoPassword && string.IsNullOrEmpty(FirstPassword) && string.IsNullOrEmpty(SecondPassword))
                    error = null;
                else if (IsUsePassword && string.IsNullOrEmpty(FirstPassword))
                    error = Properties.Resources.passwordError_CantBeNull;
                else if (IsUsePassword && !FirstPassword.Equals(SecondPassword))
                    error = Properties.Resources.passwordError_NotEqual;

                // The error is stored under FirstPassword so HasErrors blocks Save, and it is also
                // copied to PasswordError, which notifies bindings. The password boxes themselves
                // are not bound to FirstPassword.
                RaiseError(nameof(FirstPassword), error);
                PasswordError = error;
            }
            #endregion

            #region User Permissions
            /// <summary>
            /// Collapses a group of flags into a three-state value: true when all are set, false
            /// when none are, and null when mixed. For example (true, false, true) gives null,
            /// which a three-state checkbox shows as indeterminate.
            /// </summary>
            private bool? stateFrom(params bool[] values)
            {
                if (values.All(v => v))
                    return true;
                else if (values.All(v => !v))
                    return false;
                else
                    return null;
            }

            #region Users Permissions
            /// <summary>
            /// The group value is always derived from the three flags and never stored. Writing it
            /// assigns the same value to every flag, and each flag's setter then reports the group
            /// as changed. The setter reads value.Value, so it expects true or false, and writing
            /// null throws.
            /// </summary>
            public bool? P_Users
            {
                get
                {
                    return stateFrom(_p_Users_Create_And_Edit, _p_Users_Remove, _p_Users_Permissions_Edit);
                }
                set
                {
                    P_Users_Create_And_Edit = P_Users_Remove = P_Users_Permissions_Edit = value.Value;
                }
            }
            private bool _p_Users_Create_And_Edit = false;
            public bool P_Users_Create_And_Edit
            {
                get { return _p_Users_Create_And_Edit; }
                set
                {
                    _p_Users_Create_And_Edit = value;
                    // Both names are announced because the group property is computed from this
                    // flag and has no setter-driven notification of its own.
                    this.NotifyPropertyChanged(PropertyChanged, nameof(P_Users_Create_And_Edit), nameof(P_Users));
                }
            }
            private bool _p_Users_Remove = false;
            public bool P_Users_Remove
            {
                get { return _p_Users_Remove; }
                set
                {
                    _p_Users_Remove = value;
                    this.NotifyPropertyChanged(PropertyChanged, nameof(P_Users_Remove), nameof(P_Users));
                }
            }
            private bool _p_Users_Permissions_Edit = false;
            public bool P_Users_Permissions_Edit
            {
                get { return _p_Users_Permissions_Edit; }
                set
                {
                    _p_Users_Permissions_Edit = value;
                    this.NotifyPropertyChanged(PropertyChanged, nameof(P_Users_Permissions_Edit), nameof(P_Users));
                }
            }
            #endregion

            #region Scenarios Permissions
            /// <summary>
            /// Same pattern as the users group: the summary is computed from the three scenario
            /// flags, and writing it pushes one non-null value into all three.
            /// </summary>
            public bool? P_Scenarios
            {
                get
                {
                    // Reads the public properties rather than the backing fields, which returns
                    // the same values since the getters have no extra logic.
                    return stateFrom(P_Scenarios_Create_And_Edit_And_Remove, P_Scenarios_Team_Settings, P_Scenarios_Gamebases_Create_And_Edit_And_Remove);
                }
                set
                {
                    P_Scenarios_Create_And_Edit_And_Remove = P_Scenarios_Team_Settings = P_Scenarios_Gamebases_Create_And_Edit_And_Remove = value.Value;
                }
            }
            private bool _p_Scenarios_Create_And_Edit_And_Remove = false;
            public bool P_Scenarios_Create_And_Edit_And_Remove
            {
                get { return _p_Scenarios_Create_And_Edit_And_Remove; }
                set
                {
                    _p_Scenarios_Create_And_Edit_And_Remove = value;
                    this.NotifyPropertyChanged(PropertyChanged, nameof(P_Scenarios_Create_And_Edit_And_Remove), nameof(P_Scenarios));
                }
            }
            private bool _p_Scenarios_Team_Settings = false;
            public bool P_Scenarios_Team_Settings
            {
                get { return _p_Scenarios_Team_Settings; }
                set
                {
                    _p_Scenarios_Team_Settings = value;
                    this.NotifyPropertyChanged(PropertyChanged, nameof(P_Scenarios_Team_Settings), nameof(P_Scenarios));
                }
            }
            private bool _p_Scenarios_Gamebases_Create_And_Edit_And_Remove = false;
            public bool P_Scenarios_Gamebases_Create_And_Edit_And_Remove
            {
                get { return _p_Scenarios_Gamebases_Create_And_Edit_And_Remove; }
                set
                {
                    _p_Scenarios_Gamebases_Create_And_Edit_And_Remove = value;
                    this.NotifyPropertyChanged(PropertyChanged, nameof(P_Scenarios_Gamebases_Create_And_Edit_And_Remove), nameof(P_Scenarios));
                }
            }
            #endregion

            #region Sounds Permissions
            /// <summary>
            /// Two-flag group, so the summary is null exactly when one sound flag is on and the
            /// other is off.
            /// </summary>
            public bool? P_Sounds
            {
                get
                {
                    return stateFrom(P_Sounds_Gamebases_Edit_And_Sync, P_Sounds_Gamesets_Edit_And_Sync);
                }
                set
                {
                    P_Sounds_Gamebases_Edit_And_Sync = P_Sounds_Gamesets_Edit_And_Sync = value.Value;
                }
            }
            private bool _p_Sounds_Gamebases_Edit_And_Sync = false;
            public bool P_Sounds_Gamebases_Edit_And_Sync
            {
                get { return _p_Sounds_Gamebases_Edit_And_Sync; }
                set
                {
                    _p_Sounds_Gamebases_Edit_And_Sync = value;
                    this.NotifyPropertyChanged(PropertyChanged, nameof(P_Sounds_Gamebases_Edit_And_Sync), nameof(P_Sounds));
                }
            }
            private bool _p_Sounds_Gamesets_Edit_And_Sync = false;
            public bool P_Sounds_Gamesets_Edit_And_Sync
            {
                get { return _p_Sounds_Gamesets_Edit_And_Sync; }
                set
                {
                    _p_Sounds_Gamesets_Edit_And_Sync = value;
                    this.NotifyPropertyChanged(PropertyChanged, nameof(P_Sounds_Gamesets_Edit_And_Sync), nameof(P_Sounds));
                }
            }
            #endregion

            #region MazeSettings Permissions
            /// <summary>
            /// Four-flag group. Writing the summary sets all four flags through their setters, so
            /// the group notification is raised four times, once per flag.
            /// </summary>
            public bool? P_MazeSettings
            {
                get
                {
                    return stateFrom(P_MazeSettings_Net_Devices_On_And_Off, P_MazeSettings_Net_Devices_Edit, P_MazeSettings_Gamesets_Edit, P_MazeSettings_Gamesets_Change_Number);
                }
                set
                {
                    P_MazeSettings_Net_Devices_On_And_Off = P_MazeSettings_Net_Devices_Edit = P_MazeSettings_Gamesets_Edit = P_MazeSettings_Gamesets_Change_Number = value.Value;
                }
            }
            private bool _p_MazeSettings_Net_Devices_On_And_Off = false;
            public bool P_MazeSettings_Net_Devices_On_And_Off
            {
                get { return _p_MazeSettings_Net_Devices_On_And_Off; }
                set
                {
                    _p_MazeSettings_Net_Devices_On_And_Off = value;
                    this.NotifyPropertyChanged(PropertyChanged, nameof(P_MazeSettings_Net_Devices_On_And_Off), nameof(P_MazeSettings));
                }
            }
            private bool _p_MazeSettings_Net_Devices_Edit = false;
            public bool P_MazeSettings_Net_Devices_Edit
            {
                get { return _p_MazeSettings_Net_Devices_Edit; }
                set
                {
                    _p_MazeSettings_Net_Devices_Edit = value;
                    this.NotifyPropertyChanged(PropertyChanged, nameof(P_MazeSettings_Net_Devices_Edit), nameof(P_MazeSettings));
                }
            }
            private bool _p_MazeSettings_Gamesets_Edit = false;
            public bool P_MazeSettings_Gamesets_Edit
            {
                get { return _p_MazeSettings_Gamesets_Edit; }
                set
                {
                    _p_MazeSettings_Gamesets_Edit = value;
                    this.NotifyPropertyChanged(PropertyChanged, nameof(P_MazeSettings_Gamesets_Edit), nameof(P_MazeSettings));
                }
            }
            private bool _p_MazeSettings_Gamesets_Change_Number = false;
            public bool P_MazeSettings_Gamesets_Change_Number
            {
                get { return _p_MazeSettings_Gamesets_Change_Number; }
                set
                {
                    _p_MazeSettings_Gamesets_Change_Number = value;
                    this.NotifyPropertyChanged(PropertyChanged, nameof(P_MazeSettings_Gamesets_Change_Number), nameof(P_MazeSettings));
                }
            }
            #endregion

            #region Settings Permissions
            /// <summary>
            /// Ten-flag group. It reads true only when every settings flag is on, and a single flag
            /// turned off makes it indeterminate.
            /// </summary>
            public bool? P_Settings
            {
                get
                {
                    return stateFrom(P_Settings_Appearance, P_Settings_Listing, P_Settings_Scenarios_Reset, P_Settings_Sounds, P_Settings_Dashboards, P_Settings_Application_Update, P_Settings_Dhcp_On_Off, P_Settings_Dhcp_Edit, P_Settings_Recovery, P_Settings_Sharing);
                }
                set
                {
                    // Each assignment in the chain goes through the flag's setter, so every flag
                    // raises its own notification plus one for P_Settings.
                    P_Settings_Appearance = P_Settings_Listing = P_Settings_Scenarios_Reset = P_Settings_Sounds = P_Settings_Dashboards = P_Settings_Application_Update = P_Settings_Dhcp_On_Off = P_Settings_Dhcp_Edit = P_Settings_Recovery = P_Settings_Sharing = value.Value;
                }
            }
            private bool _p_Settings_Appearance = false;
            public bool P_Settings_Appearance
            {
                get { return _p_Settings_Appearance; }
                set
                {
                    _p_Settings_Appearance = value;
                    this.NotifyPropertyChanged(PropertyChanged, nameof(P_Settings_Appearance), nameof(P_Settings));
                }
            }
            private bool _p_Settings_Listing = false;
            public bool P_Settings_Listing
            {
                get { return _p_Settings_Listing; }
                set
                {
                    _p_Settings_Listing = value;
                    this.NotifyPropertyChanged(PropertyChanged, nameof(P_Settings_Listing), nameof(P_Settings));
                }
            }
            private bool _p_Settings_Scenarios_Reset = false;
            public bool P_Settings_Scenarios_Reset
            {
                get { return _p_Settings_Scenarios_Reset; }
                set
                {
                    _p_Settings_Scenarios_Reset = value;
                    this.NotifyPropertyChanged(PropertyChanged, nameof(P_Settings_Scenarios_Reset), nameof(P_Settings));
                }
            }
            private bool _p_Settings_Sounds = false;
            public bool P_Settings_Sounds
            {
                get { return _p_Settings_Sounds; }
                set
                {
                    _p_Settings_Sounds = value;
                    this.NotifyPropertyChanged(PropertyChanged, nameof(P_Settings_Sounds), nameof(P_Settings));
                }
            }
            private bool _p_Settings_Dashboards = false;
            public bool P_Settings_Dashboards
            {
                get { return _p_Settings_Dashboards; }
                set
                {
                    _p_Settings_Dashboards = value;
                    this.NotifyPropertyChanged(PropertyChanged, nameof(P_Settings_Dashboards), nameof(P_Settings));
                }
            }
            private bool _p_Settings_Application_Update = false;
            public bool P_Settings_Application_Update
            {
                get { return _p_Settings_Application_Update; }
                set
                {
                    _p_Settings_Application_Update = value;
                    this.NotifyPropertyChanged(PropertyChanged, nameof(P_Settings_Application_Update), nameof(P_Settings));
                }
            }
            private bool _p_Settings_Dhcp_On_Off = false;
            public bool P_Settings_Dhcp_On_Off
            {
                get { return _p_Settings_Dhcp_On_Off; }
                set
                {
                    _p_Settings_Dhcp_On_Off = value;
                    this.NotifyPropertyChanged(PropertyChanged, nameof(P_Settings_Dhcp_On_Off), nameof(P_Settings));
                }
            }
            private bool _p_Settings_Dhcp_Edit = false;
            public bool P_Settings_Dhcp_Edit
            {
                get { return _p_Settings_Dhcp_Edit; }
                set
                {
                    _p_Settings_Dhcp_Edit = value;
                    this.NotifyPropertyChanged(PropertyChanged, nameof(P_Settings_Dhcp_Edit), nameof(P_Settings));
                }
            }
            private bool _p_Settings_Recovery = false;
            public bool P_Settings_Recovery
            {
                get { return _p_Settings_Recovery; }
                set
                {
                    _p_Settings_Recovery = value;
                    this.NotifyPropertyChanged(PropertyChanged, nameof(P_Settings_Recovery), nameof(P_Settings));
                }
            }
            private bool _p_Settings_Sharing = false;
            public bool P_Settings_Sharing
            {
                get { return _p_Settings_Sharing; }
                set
                {
                    _p_Settings_Sharing = value;
                    this.NotifyPropertyChanged(PropertyChanged, nameof(P_Settings_Sharing), nameof(P_Settings));
                }
            }
            #endregion
            #endregion
            /// <summary>
            /// Copies the user's current state into the editable properties. Name, Photo and
            /// IsUsePassword go through their setters, so the name and password checks run once
            /// here. The name equals User.Name at this point, so no duplicate query is made. With
            /// both password boxes still empty, the password check clears its error whether or not
            /// the user had a password.
            /// </summary>
            public UserSettingsViewModel(User user)
            {
                User = user;
                // User must be assigned before Name, because the Name setter compares against
                // User.Name.
                Name = user.Name;
                Photo = user.PhotoImage;
                IsUsePassword = !user.IsNoPassword;

                // Permission flags are written to backing fields directly, so no change
                // notifications are raised while the object is still being built.
                _p_Users_Create_And_Edit = isEnabledPermission(Permission.USERS_CREATE_AND_EDIT);
                _p_Users_Remove = isEnabledPermission(Permission.USERS_REMOVE);
                _p_Users_Permissions_Edit = isEnabledPermission(Permission.USERS_PERMISSIONS_EDIT);

                _p_Scenarios_Create_And_Edit_And_Remove = isEnabledPermission(Permission.SCENARIOS_CREATE_AND_EDIT_AND_REMOVE);
                _p_Scenarios_Team_Settings = isEnabledPermission(Permission.SCENARIOS_TEAM_SETTINGS);
                _p_Scenarios_Gamebases_Create_And_Edit_And_Remove = isEnabledPermission(Permission.SCENARIOS_GAMEBASES_CREATE_AND_EDIT_AND_REMOVE);

                _p_Sounds_Gamebases_Edit_And_Sync = isEnabledPermission(Permission.SOUNDS_GAMEBASES_EDIT_AND_SYNC);
                _p_Sounds_Gamesets_Edit_And_Sync = isEnabledPermission(Permission.SOUNDS_GAMESETS_EDIT_AND_SYNC);

                _p_MazeSettings_Net_Devices_On_And_Off = isEnabledPermission(Permission.MAZESETTINGS_NET_DEVICES_ON_AND_OFF);
                _p_MazeSettings_Net_Devices_Edit = isEnabledPermission(Permission.MAZESETTINGS_NET_DEVICES_EDIT);
                _p_MazeSettings_Gamesets_Edit = isEnabledPermission(Permission.MAZESETTINGS_GAMESETS_EDIT);
                _p_MazeSettings_Gamesets_Change_Number = isEnabledPermission(Permission.MAZESETTINGS_GAMESETS_CHANGE_NUMBER);

                _p_Settings_Appearance = isEnabledPermission(Permission.SETTINGS_APPEARANCE);
                _p_Settings_Listing = isEnabledPermission(Permission.SETTINGS_LISTING);
                _p_Settings_Scenarios_Reset = isEnabledPermission(Permission.SETTINGS_SCENARIOS_RESET);
                _p_Settings_Sounds = isEnabledPermission(Permission.SETTINGS_SOUNDS);
                _p_Settings_Dashboards = isEnabledPermission(Permission.SETTINGS_DASHBOARDS);
                _p_Settings_Application_Update = isEnabledPermission(Permission.SETTINGS_APPLICATION_UPDATE);
                _p_Settings_Dhcp_On_Off = isEnabledPermission(Permission.SETTINGS_DHCP_ON_AND_OFF);
                _p_Settings_Dhcp_Edit = isEnabledPermission(Permission.SETTINGS_DHCP_EDIT);
                _p_Settings_Recovery = isEnabledPermission(Permission.SETTINGS_RECOVERY);
                _p_Settings_Sharing = isEnabledPermission(Permission.SETTINGS_SHARING);
            }

            /// <summary>
            /// An explicit permission record decides the flag. Without one, the default is the
            /// user's admin status. For example an admin with no SETTINGS_SHARING record reads as
            /// enabled, a non-admin reads as disabled, and an admin whose record has IsEnabled
            /// false reads as disabled.
            /// </summary>
            private bool isEnabledPermission(string permission)
            {
                var selectedPermission = User.Permissions.FirstOrDefault(p => p.PermissionGuid.Equals(permission));
                if (selectedPermission != null)
                    return selectedPermission.IsEnabled;
                return User.IsAdmin;
            }

            /// <summary>
            /// Updates the matching permission record in place, or appends a new one for this
            /// user's id when none exists. After Save every listed permission therefore has an
            /// explicit record, and admin defaults no longer apply to them.
            /// </summary>
            private void changePermission(string permission, bool isEnabled)
            {
                var selectedPermission = User.Permissions.FirstOrDefault(p => p.PermissionGuid.Equals(permission));
                if (selectedPermission != null)
                    selectedPermission.IsEnabled = isEnabled;
                else
                    User.Permissions.Add(new Permission() { PermissionGuid = permission, UserId = User.UserId, IsEnabled = isEnabled });
            }

            /// <summary>
            /// Set by the public Save before any write and read by the private Save inside the
            /// transaction, so the private overload depends on the public one having run first.
            /// </summary>
            private SecureString passwordToSave;

            /// <summary>
            /// Copies the characters into a new SecureString and makes it read-only, so later code
            /// cannot append to or change the password being saved.
            /// </summary>
            public static SecureString ToSecureString(char[] chars)
            {
                SecureString result = new SecureString();
                foreach (var c in chars)
                    result.AppendChar(c);
                result.MakeReadOnly();
                return result;
            }
            
            /// <summary>
            /// Entry point for committing the dialog. It stops silently when any validation error
            /// is recorded. It asks for a validation password only when a new non-empty password is
            /// set or an existing password is being removed. onSuccess runs only after the database
            /// save completes, and not at all when validation is refused.
            /// </summary>
            public async Task Save(Action onSuccess)
            {
                if (HasErrors)
                    return;

                // A null first password becomes an empty SecureString, so the Length tests here
                // and in the private Save work without null checks.
                passwordToSave = ToSecureString((FirstPassword ?? string.Empty).ToCharArray());

                // Example: password use on with both boxes empty gives length 0, and password use
                // off for a user who already has none makes the second test false, so neither
                // needs validation. Password use off for a user who has a password does need it,
                // because resetPassword receives the validation password.
                bool isNeedValidation = (IsUsePassword && passwordToSave.Length > 0) || (!IsUsePassword && !User.IsNoPassword);
                var validationUserIdentity = (Thread.CurrentPrincipal as GalmezoPrincipal).Identity;
                if (isNeedValidation)
                {
                    UserValidationDialogPage validationDialog = new UserValidationDialogPage(Properties.Resources.dialogUserSettings_ValidationPasswordChange_Title, Properties.Resources.dialogUserSettings_ValidationPasswordChange_Question);
                    await validationDialog.ShowAndWaitAsync();
                    // Only a confirmed validation continues to the save. Otherwise the method
                    // returns without calling onSuccess, which leaves the dialog open.
                    if (validationDialog.Validated)
                    {
                        await Save(validationDialog.ValidationPassword);
                        onSuccess();
                    }
                }
                else
                {
                    // The cast chooses the SecureString overload, since a bare null would also fit
                    // Save(Action). The private save then runs with no validation password, which
                    // matches the cases isNeedValidation excluded.
                    await Save((SecureString)null);
                    onSuccess();
                }
            }

            /// <summary>
            /// Applies all edits to the User inside one database transaction and save. A UserId of
            /// -1 marks a user not yet in the database, which is added before its fields are
            /// filled. The password branches mirror the isNeedValidation rule in the public Save,
            /// so a non-null validation password reaches exactly the calls that needed one.
            /// </summary>
            private Task Save(SecureString validationPassword)
            {
                return DatabaseContext.BeginTransactionAndSaveAsync((db) =>
                {
                    if (User.UserId == -1)
                        db.Users.Add(User);
                    User.Name = Name;
                    User.PhotoImage = Photo;

                    if (IsUsePassword)
                    {
                        // An empty new password with password use on means the existing password
                        // is kept, which is the case the password check allowed with both boxes
                        // empty.
                        if (passwordToSave.Length > 0)
                            User.setPassword(passwordToSave, validationPassword);
                    }
                    else if (!User.IsNoPassword)
                    {
                        User.resetPassword(validationPassword);
                    }

                    // Every permission flag is written back, whether it changed or not, through
                    // changePermission, so records are created for any permission the user did not
                    // yet have stored.
                    changePermission(Permission.USERS_CREATE_AND_EDIT, P_Users_Create_And_Edit);
                    changePermission(Permission.USERS_REMOVE, P_Users_Remove);
                    changePermission(Permission.USERS_PERMISSIONS_EDIT, P_Users_Permissions_Edit);

                    changePermission(Permission.SCENARIOS_CREATE_AND_EDIT_AND_REMOVE, P_Scenarios_Create_And_Edit_And_Remove);
                    changePermission(Permission.SCENARIOS_TEAM_SETTINGS, P_Scenarios_Team_Settings);
                    changePermission(Permission.SCENARIOS_GAMEBASES_CREATE_AND_EDIT_AND_REMOVE, P_Scenarios_Gamebases_Create_And_Edit_And_Remove);

                    changePermission(Permission.SOUNDS_GAMEBASES_EDIT_AND_SYNC, P_Sounds_Gamebases_Edit_And_Sync);
                    changePermission(Permission.SOUNDS_GAMESETS_EDIT_AND_SYNC, P_Sounds_Gamesets_Edit_And_Sync);

                    changePermission(Permission.MAZESETTINGS_NET_DEVICES_ON_AND_OFF, P_MazeSettings_Net_Devices_On_And_Off);
                    changePermission(Permission.MAZESETTINGS_NET_DEVICES_EDIT, P_MazeSettings_Net_Devices_Edit);
                    changePermission(Permission.MAZESETTINGS_GAMESETS_EDIT, P_MazeSettings_Gamesets_Edit);
                    changePermission(Permission.MAZESETTINGS_GAMESETS_CHANGE_NUMBER, P_MazeSettings_Gamesets_Change_Number);

                    changePermission(Permission.SETTINGS_APPEARANCE, P_Settings_Appearance);
                    changePermission(Permission.SETTINGS_LISTING, P_Settings_Listing);
                    changePermission(Permission.SETTINGS_SCENARIOS_RESET, P_Settings_Scenarios_Reset);
                    changePermission(Permission.SETTINGS_SOUNDS, P_Settings_Sounds);
                    changePermission(Permission.SETTINGS_DASHBOARDS, P_Settings_Dashboards);
                    changePermission(Permission.SETTINGS_APPLICATION_UPDATE, P_Settings_Application_Update);
                    changePermission(Permission.SETTINGS_DHCP_ON_AND_OFF, P_Settings_Dhcp_On_Off);
                    changePermission(Permission.SETTINGS_DHCP_EDIT, P_Settings_Dhcp_Edit);
                    changePermission(Permission.SETTINGS_RECOVERY, P_Settings_Recovery);
                    changePermission(Permission.SETTINGS_SHARING, P_Settings_Sharing);

                    // When the edited user is the signed-in identity, the principal raises its
                    // change notification after the permission records above have been updated.
                    if(Thread.CurrentPrincipal.Identity.Equals(User))
                    {
                        ((Thread.CurrentPrincipal as GalmezoPrincipal)).NotifyPropertyChanged();
                    }
                });
            }

            /// <summary>
            /// Raised through the NotifyPropertyChanged extension from the property setters,
            /// including the group names that are recomputed from their flags.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;
        }
    }
}
