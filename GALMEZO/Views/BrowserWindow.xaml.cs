/*
 * Modal sign-in window that watches each navigation of its browser control and closes with a true
 * DialogResult as soon as a navigated URL parses as a successful Facebook OAuth callback, leaving
 * the access token in Token. The tick handler stops the DispatcherTimer that raised it and closes
 * the dialog with false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace GALMEZO.Views
{
    /// <summary>
    /// Interaction logic for BrowserWindow.xaml
    /// </summary>
    public partial class BrowserWindow : Window
    {
        public bool Result { get; private set; }
        /// <summary>
        /// Stays an empty string unless a successful callback is seen.
        /// </summary>
        public string Token { get; set; } = "";
        public BrowserWindow()
        {
            InitializeComponent();
        }

        private void dispatcherTimerTick(object sender, EventArgs e)
        {
            try
            {
                (sender as System.Windows.Threading.DispatcherTimer).Stop();

                // Any exception here is swallowed, including the one WPF raises when DialogResult
                // is set on a window that is already closed or not shown modally.
                this.Dispatcher.Invoke(() =>
                {
                    DialogResult = false;
                });
            }
            catch (Exception)
            {
            }
        }

        private void Browser_Navigated(object sender, NavigationEventArgs e)
        {
            Facebook.FacebookOAuthResult oauthResult;
            var client = new Facebook.FacebookClient();
            // Ordinary page loads do not parse as callbacks, so they leave the window open. A
            // callback that reports failure also leaves it open.
            if (client.TryParseOAuthCallbackUrl(e.Uri, out oauthResult))
            {
                if (oauthResult.IsSuccess)
                {
                    Token = oauthResult.AccessToken;
                    DialogResult = true;
                }
            }
        }
    }
}
