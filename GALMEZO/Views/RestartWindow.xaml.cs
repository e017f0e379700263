/*
 * Modal window that shows a message and restarts the application from its button. Windows Forms
 * starts a new instance, and then the WPF application shuts down. Show and the click handler both
 * log the method through xLog on any exception and rethrow it.
 */
using System.Windows;
using BaseExtentionLibrary;

namespace GALMEZO.Views
{
    /// <summary>
    /// Says why the program must restart and restarts it.
    /// </summary>
    public partial class RestartWindow : Window
    {
        public static void Show(string message)
        {
            try
            {
                new RestartWindow(message).ShowDialog();
            }
            catch
            {
                xLog.LogMethod(typeof(RestartWindow), "Show");
                throw;
            }
        }

        private RestartWindow(string message)
        {
            InitializeComponent();
            tbMessage.Text = message;
        }

        private void ButtonRestart_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Restart comes first; the shutdown that follows ends this instance.
                System.Windows.Forms.Application.Restart();
                Application.Current.Shutdown();
            }
            catch
            {
                xLog.LogMethod(this, "ButtonRestart_Click");
                throw;
            }
        }
    }
}
