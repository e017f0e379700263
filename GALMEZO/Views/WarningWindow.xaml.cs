using System.Windows;

namespace GALMEZO.Views
{
    /// <summary>
    /// Warning before the DHCP server of a network adapter is switched on: ShowDialog() is false when cancelled.
    /// </summary>
    public partial class WarningWindow : Window
    {
        public WarningWindow()
        {
            InitializeComponent();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing by the title bar also gives false.
            DialogResult = false;
        }
    }
}
