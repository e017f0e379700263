/*
 * Fills one whole screen with an InfoWindowModel. For PreviousGame it shows a separate statistics
 * core built from a clone of the selected script. It rebuilds that core each time the shared
 * core's state changes to Idle, closing the old model first. Any other type shows the shared core
 * itself. When the window closes, its model is closed and, for PreviousGame, the handler is
 * removed from the shared core.
 */
using System.ComponentModel;
using System.Windows;
using GALMEZO.Views.Pages;
using Screen = System.Windows.Forms.Screen;

namespace GALMEZO.Views
{
    /// <summary>
    /// Interaction logic for InfoWindow.xaml: the info screen shown on an additional monitor.
    /// </summary>
    public partial class InfoWindow : Window
    {
        private readonly SettingsPage.ScreenType type;

        public InfoWindow(Screen screen, SettingsPage.ScreenType type)
        {
            InitializeComponent();
            this.type = type;
            // The window takes the screen's bounds, so it covers that monitor.
            Left = screen.Bounds.Left;
            Top = screen.Bounds.Top;
            Width = screen.Bounds.Width;
            Height = screen.Bounds.Height;

            if (type == SettingsPage.ScreenType.PreviousGame)
            {
                DataContext = new InfoWindowModel(new Core.Core(true, Core.Core.Instance.selectedScript.CloneAsStatistic()));
                Core.Core.Instance.PropertyChanged += Core_PropertyChanged;
            }
            else
            {
                DataContext = new InfoWindowModel(Core.Core.Instance);
            }
        }

        private void Core_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Core.Core.state) && Core.Core.Instance.state == Core.Core.SystemState.Idle)
            {
                Dispatcher.Invoke(() => (DataContext as InfoWindowModel).Close());
                // Dispatcher.Invoke runs both steps on the window's thread, which owns
                // DataContext; the old model is closed before the new one replaces it.
                Dispatcher.Invoke(() => DataContext = new InfoWindowModel(new Core.Core(true, Core.Core.Instance.selectedScript.CloneAsStatistic())));
            }
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            (DataContext as InfoWindowModel).Close();
            if (type == SettingsPage.ScreenType.PreviousGame)
            {
                Core.Core.Instance.PropertyChanged -= Core_PropertyChanged;
            }
        }
    }
}
