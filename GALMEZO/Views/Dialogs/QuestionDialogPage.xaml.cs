/*
 * Asks the user a yes/no question and reports the choice through Result. The static
 * ShowAndWaitAsync creates the dialog through ApplicationEx.InvokeOnUIThread, waits for it to
 * close and returns it, so callers read Result afterwards.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using BaseExtentionLibrary.Extentions;

namespace GALMEZO.Views.Dialogs
{
    public partial class QuestionDialogPage : CustomDialogPage
    {
        public enum Answer
        {
            Yes,
            No,
            Cancel
        }

        public string title { get; private set; }
        public string message { get; private set; }
        /// <summary>
        /// Result is only changed by the Yes and No buttons, so if neither is clicked it remains
        /// Cancel.
        /// </summary>
        public Answer Result { get; set; } = Answer.Cancel;

        public static async Task<QuestionDialogPage> ShowAndWaitAsync(string title, string message)
        {
            var dialog = ApplicationEx.InvokeOnUIThread(() => new QuestionDialogPage(title, message));
            await dialog.ShowAndWaitAsync();
            return dialog;
        }

        private QuestionDialogPage(string title, string message)
        {
            InitializeComponent();
            this.title = title;
            this.message = message;
            DataContext = this;
        }

        private void No_Click(object sender, RoutedEventArgs e)
        {
            Result = Answer.No;
            Close();
        }

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            Result = Answer.Yes;
            Close();
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
