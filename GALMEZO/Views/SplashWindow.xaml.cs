/*
 * Update makes the progress bar determinate with the given value, and leaves the bar or the text
 * unchanged when its argument is null.
 */
using System.Windows;

namespace GALMEZO.Views
{
    /// <summary>
    /// Interaction logic for SplashWindow.xaml
    /// </summary>
    public partial class SplashWindow : Window
    {
        public SplashWindow()
        {
            InitializeComponent();
        }

        public void Update(double? progress, string update)
        {
            if (progress.HasValue)
            {
                progressBar.IsIndeterminate = false;
                progressBar.Value = progress.Value;
            }

            if (update != null)
                updateText.Text = update;
        }
    }
}
