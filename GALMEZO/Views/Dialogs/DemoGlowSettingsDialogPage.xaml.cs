/*
 * Dialog for the idle glow colour frequency and brightness. Values are loaded from GlobalSettings
 * into notifying properties bound to the page itself, are written back only on Save, and are
 * dropped on Close.
 */
using System;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;


using System.Runtime.CompilerServices;
using System.Windows.Markup;
using BaseExtentionLibrary.Extentions;
using static GALMEZO.Core.Scripts.Team;
using GALMEZO.Properties;

namespace GALMEZO.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DemoGlowSettingsDialogPage.xaml
    /// </summary>
    public partial class DemoGlowSettingsDialogPage : CustomDialogPage, INotifyPropertyChanged
    {
      

        /// <summary>
        /// Raises PropertyChanged through the library extension so the bound controls refresh.
        /// </summary>
        public TeamColorFrequency frequency
        {
            get
            {
                return _frequency;
            }
            set
            {
                _frequency = value;
                this.NotifyPropertyChanged(PropertyChanged, "frequency");
            }
        }
        public byte brightness
        {
            get
            {
                return _brightness;
            }
            set
            {
                _brightness = value;
                this.NotifyPropertyChanged(PropertyChanged, "brightness");
            }
        }
        TeamColorFrequency _frequency;
        byte _brightness;
        /// <summary>
        /// Values are loaded through the properties first, then the page becomes its own
        /// DataContext.
        /// </summary>
        public DemoGlowSettingsDialogPage()
        {
            InitializeComponent();
            this.frequency = GlobalSettings.Instance.GlowOnIdleFrequency;
            this.brightness = GlobalSettings.Instance.GlowOnIdleBrightness;
            this.DataContext = this;
        }
        
        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            // Writes to GlobalSettings before closing. Close_Click skips this step, so
            // GlobalSettings keeps its old values.
            GlobalSettings.Instance.GlowOnIdleFrequency = frequency;
            GlobalSettings.Instance.GlowOnIdleBrightness = brightness;
            await CloseAsync();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
