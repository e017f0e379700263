/*
 * Asks the signed-in user for their password again. Ok checks it through the current thread's
 * GalmezoPrincipal; on success the dialog closes with Validated true and ValidationPassword set,
 * otherwise it stays open and shows the wrong-password text. Cancel closes with Validated false.
 */
using System.Security;
using System.Threading;
using System.Windows;
using GALMEZO.Database;

namespace GALMEZO.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for UserValidationDialogPage.xaml
    /// </summary>
    public partial class UserValidationDialogPage : CustomDialogPage
    {
        public string title { get; private set; }
        public string message { get; private set; }
        public bool Validated { get; private set; }
        public SecureString ValidationPassword { get; private set; }

        public UserValidationDialogPage(string title, string message)
        {
            InitializeComponent();
            this.title = title;
            this.message = message;
            DataContext = this;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            ValidationPassword = pswValidation.SecurePassword;
            // Requires Thread.CurrentPrincipal to be a GalmezoPrincipal, because the cast would
            // otherwise give null.
            Validated = (Thread.CurrentPrincipal as GalmezoPrincipal).Identity.validateUser(ValidationPassword);
            if (Validated)
                Close();
            else
                tbWrongPassword.Visibility = Visibility.Visible;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Validated = false;
            Close();
        }
    }
}
