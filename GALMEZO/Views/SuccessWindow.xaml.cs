/*
 * Success notice that closes itself: the constructor starts a two-second DispatcherTimer, and the
 * first tick stops it and ends the dialog with false. The close button and the second geometry
 * button also return false, and the first geometry button returns true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace GALMEZO.Views
{
    /// <summary>
    /// Interaction logic for SuccessWindow.xaml
    /// </summary>
    public partial class SuccessWindow : Window
    {
        public bool Result { get; private set; }
        public SuccessWindow()
        {
            InitializeComponent();
            System.Windows.Threading.DispatcherTimer dt = new System.Windows.Threading.DispatcherTimer();
            dt.Tick += dispatcherTimerTick;
            // TimeSpan(0, 0, 2) is 0 hours, 0 minutes and 2 seconds.
            dt.Interval = new TimeSpan(0, 0, 2);
            dt.Start();
        }

        private void dispatcherTimerTick(object sender, EventArgs e)
        {
            try
            {
                (sender as System.Windows.Threading.DispatcherTimer).Stop();

                // A DispatcherTimer ticks on the UI thread, so Invoke runs the lambda at once. If
                // a button has already closed the window, setting DialogResult throws, and the
                // empty catch swallows it. The timer was stopped first, so the tick does not
                // repeat.
                this.Dispatcher.Invoke(() =>
                {
                    DialogResult = false;
                });
            }
            catch (Exception)
            {
            }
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
