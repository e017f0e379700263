/*
 * Asks for a user name and password and closes only when User.LoginAsync accepts them. The close
 * button is hidden, and a rejected attempt shows the wrong-password text.
 */
using System.Windows;
using BaseExtentionLibrary;
using GALMEZO.Database;

namespace GALMEZO.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for LoginDialogPage.xaml
    /// </summary>
    public partial class LoginDialogPage : CustomDialogPage
    {
        public LoginDialogPage()
        {
            InitializeComponent();
            CloseButtonVisibility = Visibility.Collapsed;
        }

        private async void Login_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hides the message from an earlier failed attempt while this attempt runs.
                tbWrongPassword.Visibility = Visibility.Collapsed;

                if (await User.LoginAsync(tbUserName.Text, pswPassword.SecurePassword))
                    Close();
                else
                    tbWrongPassword.Visibility = Visibility.Visible;
            }
            catch
            {
                // Logs and rethrows. In an async void handler, the rethrown exception goes to the
                // dispatcher, not to a caller.
                xLog.LogMethod(this);
                throw;
            }
        }
    }
}
