/*
 * Modal window, given an exception, that lists the regular database backups in a combo box. The
 * restore button hands the selected backup (null if none) to ErrorWindow.RestoreFromBackup and
 * closes with true only when that returns true. Close gives false. ShowError returns the
 * ShowDialog result and logs and rethrows any exception.
 */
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
            if (ErrorWindow.RestoreFromBackup(this, cbBackups.SelectedItem as RegularDatabaseBackupItem))
                DialogResult = true;
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
