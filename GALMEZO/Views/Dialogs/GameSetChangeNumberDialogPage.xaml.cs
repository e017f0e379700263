/*
 * Lets the user pick a new number for a device. newNumber holds the zero-based value, starting at
 * the device's ID, and newNumberUserFriendly shows it one-based. Save closes and keeps the choice;
 * Close sets it to null, which marks cancellation.
 */
using System;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using BaseExtentionLibrary.Extentions;
using GALMEZO.Database;
using GALMEZO.Core.Devices;
using System.Runtime.CompilerServices;
using System.Windows.Markup;

namespace GALMEZO.Views.Dialogs
{
    /// <summary>
    /// Логика взаимодействия для GameSetChangeNumberDialogPage.xaml
    /// </summary>
    public partial class GameSetChangeNumberDialogPage : CustomDialogPage, INotifyPropertyChanged
    {
        public string title { get; protected set; }
        public Core.Devices.Device device { get; protected set; }
        public byte? newNumber
        {
            get
            {
                return _newNumber;
            }
            set
            {
                _newNumber = value;
                // Notifies both names because the friendly value is derived from newNumber.
                this.NotifyPropertyChanged(PropertyChanged, "newNumber", "newNumberUserFriendly");
            }
        }
        /// <summary>
        /// ID 0 shows as 1. Null also shows as 1, since it falls back to 0.
        /// </summary>
        public int newNumberUserFriendly { get { return (newNumber ?? 0) + 1; } }
        byte? _newNumber;
        public GameSetChangeNumberDialogPage(string title , Core.Devices.Device device)
        {
            InitializeComponent();
            this.title = title;
            this.device = device;
            // Sets the field directly, with no notification, before DataContext is assigned.
            this._newNumber = device.ID;
            this.DataContext = this;
            
        }
     
        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            await CloseAsync();
        }

        private async void Close_Click(object sender, RoutedEventArgs e)
        {
            // Null is how a reader of newNumber tells Close apart from Save.
            newNumber = null;
            await CloseAsync();
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
