using System.Threading.Tasks;
using System.Windows;
using BaseExtentionLibrary.Extentions;

namespace GALMEZO.Views.Dialogs
{
    /// <summary>
    /// Asks whether to share the game; shows and saves the account settings the sharing uses.
    /// </summary>
    public partial class SharingVKDialogPage : CustomDialogPage
    {
        public string title { get; private set; }
        public string message { get; private set; }
        public QuestionDialogPage.Answer Result { get; private set; } = QuestionDialogPage.Answer.Cancel;

        public static async Task<SharingVKDialogPage> ShowAndWaitAsync(string title, string message)
        {
            var dialog = ApplicationEx.InvokeOnUIThread(() => new SharingVKDialogPage(title, message));
            await dialog.ShowAndWaitAsync();
            return dialog;
        }

        private SharingVKDialogPage(string title, string message)
        {
            InitializeComponent();
            this.title = title;
            this.message = message;
            tbLogin.Text = Properties.Settings.Default.Login;
            tbGroupId.Text = Properties.Settings.Default.GroupId;
            tbAttach.Text = Properties.Settings.Default.Attach;
            tbComment.Text = Properties.Settings.Default.Comment;
            DataContext = this;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.Login = tbLogin.Text;
            Properties.Settings.Default.GroupId = tbGroupId.Text;
            Properties.Settings.Default.Attach = tbAttach.Text;
            Properties.Settings.Default.Comment = tbComment.Text;
            if (pswPass.Password.Length > 0)
                Properties.Settings.Default.Pass = pswPass.Password;
            Properties.Settings.Default.Save();
            Result = QuestionDialogPage.Answer.Yes;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Result = QuestionDialogPage.Answer.Cancel;
            Close();
        }
    }
}
