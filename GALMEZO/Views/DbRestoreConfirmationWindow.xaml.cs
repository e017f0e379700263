/*
 * Yes/no confirmation dialog whose texts are filled by the three-string constructor. The first
 * geometry button ends ShowDialog with true, while the close button and the second geometry button
 * end it with false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace GALMEZO.Views
{
    /// <summary>
    /// Interaction logic for DbRestoreConfirmationWindow.xaml
    /// </summary>
    public partial class DbRestoreConfirmationWindow : Window
    {
        public bool Result { get; private set; }
        public DbRestoreConfirmationWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// RestoreFromBackup in ErrorWindow passes resource strings here and restores only when
        /// ShowDialog returns true.
        /// </summary>
        public DbRestoreConfirmationWindow(string title, string message, string additionalMessage)
        {
            InitializeComponent();

            this.tbTitle.Text = title;
            this.tbMessage.Text = message;
            this.tbAdditionalMessage.Text = additionalMessage;            
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void GeometryButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;

        }

        private void GeometryButton_Click_1(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
