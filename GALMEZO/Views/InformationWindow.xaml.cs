using System.Windows;

namespace GALMEZO.Views
{
    /// <summary>
    /// Close confirmation: ShowDialog() is true when the program may close.
    /// </summary>
    public partial class InformationWindow : Window
    {
        public InformationWindow()
        {
            InitializeComponent();
        }

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            // Assigning DialogResult closes this modal window and becomes the value ShowDialog()
            // returns to Window_Closing.
            DialogResult = true;
        }

        private void No_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
