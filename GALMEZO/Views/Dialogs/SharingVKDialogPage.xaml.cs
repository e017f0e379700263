/*
 * Asks whether to share to a VK group and keeps the login, group id, attachment, comment and
 * password in the user settings. ShowAndWaitAsync creates the page on the UI thread and returns it
 * after it closes. Result becomes Yes only through Ok. The constructor fills every box except the
 * password box. Ok stores a password only when one was typed, encrypting it with DPAPI for the
 * current Windows user and encoding it as Base64, and the static Password reverses that.
 */
using System;
using System.Security.Cryptography;
using System.Text;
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

        // the saved account password, kept encrypted for the Windows user (one saved before in plain text is read as it is)
        public static string Password
        {
            get
            {
                // Reverses what Ok stores: Base64 decode, DPAPI unprotect with no extra entropy,
                // then UTF-8 decode. A value that is not Base64, or that this Windows user cannot
                // decrypt, is returned exactly as stored.
                try { return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(Properties.Settings.Default.Pass), null, DataProtectionScope.CurrentUser)); }
                catch (Exception e) when (e is FormatException || e is CryptographicException) { return Properties.Settings.Default.Pass; }
            }
        }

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
            // An empty password box leaves the saved password as it was.
            if (pswPass.Password.Length > 0)
                Properties.Settings.Default.Pass = Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(pswPass.Password), null, DataProtectionScope.CurrentUser));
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
