/*
 * Asks whether to share to a Facebook group and keeps the group id and comment in the user
 * settings. ShowAndWaitAsync builds the page on the UI thread, waits for it to close and returns
 * it so the caller can read Result. The text boxes start from the saved settings. Ok saves both
 * back and sets Result to Yes; any other way of closing leaves Result at Cancel.
 */
using System.Threading.Tasks;
using System.Windows;
using BaseExtentionLibrary.Extentions;

namespace GALMEZO.Views.Dialogs
{
    /// <summary>
    /// Asks whether to share the game; shows and saves the account settings the sharing uses.
    /// </summary>
    public partial class SharingFBDialogPage : CustomDialogPage
    {
        public string title { get; private set; }
        public string message { get; private set; }
        public QuestionDialogPage.Answer Result { get; private set; } = QuestionDialogPage.Answer.Cancel;

        public static async Task<SharingFBDialogPage> ShowAndWaitAsync(string title, string message)
        {
            // The constructor is private, so this is the only way to get the page; it is created
            // through the UI thread because it holds WPF controls.
            var dialog = ApplicationEx.InvokeOnUIThread(() => new SharingFBDialogPage(title, message));
            await dialog.ShowAndWaitAsync();
            return dialog;
        }

        private SharingFBDialogPage(string title, string message)
        {
            InitializeComponent();
            this.title = title;
            this.message = message;
            tbGroupId.Text = Properties.Settings.Default.FBGroupId;
            tbComment.Text = Properties.Settings.Default.FBComment;
            DataContext = this;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.FBGroupId = tbGroupId.Text;
            Properties.Settings.Default.FBComment = tbComment.Text;
            // Saved before Result is set, so the settings stay saved whatever the caller does
            // next.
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
