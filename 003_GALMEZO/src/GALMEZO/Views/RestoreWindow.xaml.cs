using System;
using System.Windows;
using BaseExtentionLibrary;

namespace GALMEZO.Views
{
    /// <summary>
    /// Restores the database or the scenarios from one of the regular backups.
    /// </summary>
    public partial class RestoreWindow : Window
    {
        public static bool? ShowError(Exception exception)
        {
            try
            {
                return new RestoreWindow() { Exception = exception }.ShowDialog();
            }
            catch
            {
                xLog.LogMethod(typeof(RestoreWindow), "ShowError");
                throw;
            }
        }

        public Exception Exception { get; protected set; }

        private RestoreWindow()
        {
            InitializeComponent();
            cbBackups.ItemsSource = RegularDatabaseBackup.Instance.BackupModel.Items;
        }

        private void ButtonRestoreFromBackup_Click(object sender, RoutedEventArgs e)
        {
            var backup = cbBackups.SelectedItem as RegularDatabaseBackupItem;
            if (backup == null)
                return;

            string title, message, additionalMessage;

            if (backup.Type == RegularDatabaseBackupItemType.Database)
            {
                title = Properties.Resources.DatabaseRestoreTitle;
                message = Properties.Resources.DatabaseRestoreMessage;
                additionalMessage = Properties.Resources.DatabaseOverwrittenMessage;
            }
            else if (backup.Type == RegularDatabaseBackupItemType.Scenarios)
            {
                title = Properties.Resources.ScenariosRestoreTitle;
                message = Properties.Resources.ScenariosRestoreMessage;
                additionalMessage = Properties.Resources.ScenariosOverwrittenMessage;
            }
            else
                return;

            var result = new DbRestoreConfirmationWindow(title, message, additionalMessage)
            { Owner = this }.ShowDialog();

            if (result == true)
            {
                RegularDatabaseBackup.Instance.Restore(backup);
                DialogResult = true;
            }
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
