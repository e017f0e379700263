/*
 * Modal window with three exits: the first geometry button ends ShowDialog with true, while the
 * close button and the second geometry button end it with false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace GALMEZO.Views
{
    /// <summary>
    /// Interaction logic for ReleaseNotesWindow.xaml
    /// </summary>
    public partial class ReleaseNotesWindow : Window
    {
        public bool Result { get; private set; }
        public ReleaseNotesWindow()
        {
            InitializeComponent();
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        /// <summary>
        /// Setting DialogResult closes the window, and the value becomes ShowDialog's return value.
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
