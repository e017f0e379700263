/*
 * Shows an error message in a dialog and closes it when its button is clicked. The message sits in
 * a property that raises PropertyChanged, and the page is its own DataContext so the view can bind
 * to it.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using BaseExtentionLibrary.Extentions;

namespace GALMEZO.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for ErrorDialogPage.xaml
    /// </summary>
    public partial class ErrorDialogPage : CustomDialogPage, INotifyPropertyChanged
    {
        private string _message;

        public string message
        {
            get => _message;
            set
            {
                _message = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(message));
            }
        }

        public ErrorDialogPage(string message)
        {
            InitializeComponent();
            this.message = message;
            DataContext = this;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
