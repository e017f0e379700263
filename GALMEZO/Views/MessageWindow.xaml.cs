/*
 * Modal yes/no window: the first geometry button ends ShowDialog with true, while the close button
 * and the second geometry button end it with false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace GALMEZO.Views
{
    /// <summary>
    /// Interaction logic for MessageWindow.xaml
    /// </summary>
    public partial class MessageWindow : Window
    {
        public bool Result { get; private set; }
        public MessageWindow()
        {
            InitializeComponent();
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Setting DialogResult closes the modal window and becomes ShowDialog's return value.
        /// </summary>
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
