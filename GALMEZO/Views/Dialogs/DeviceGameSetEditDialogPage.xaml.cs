/*
 * Edits the volume, power, brightness, hand-sensor flag and default name of a gameset device. The
 * values can be written back to that device alone or to every device in Core.Core.Instance. The
 * constructor copies the device's current values into bindable properties, so edits stay on the
 * dialog until Save is pressed, and the Close button drops them. Save applies the values to each
 * target device in turn. It persists each one through a database transaction on the matching
 * Gamesets row, then closes the dialog.
 */
using BaseExtentionLibrary.Extentions;
using GALMEZO.Core;
using GALMEZO.Core.Devices;
using GALMEZO.Core.Sounds;
using GALMEZO.Database;
using GALMEZO.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace GALMEZO.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DeviceGameSetEditDialogPage.xaml
    /// </summary>
    public partial class DeviceGameSetEditDialogPage : CustomDialogPage, INotifyPropertyChanged
    {
        public string title { get; protected set; }
        public Device device { get; protected set; }

        private byte _volume;

        public byte volume
        {
            get => _volume;
            set
            {
                _volume = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(volume));
            }
        }

        private byte _power;

        public byte power
        {
            get => _power;
            set
            {
                _power = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(power));
            }
        }

        private byte _brightness;

        public byte brightness
        {
            get => _brightness;
            set
            {
                _brightness = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(brightness));
            }
        }

        private bool _handSensorUsed;

        public bool handSensorUsed
        {
            get => _handSensorUsed;
            set
            {
                _handSensorUsed = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(handSensorUsed));
            }
        }

        private string _defaultName;

        public string DefaultName
        {
            get => _defaultName;
            set
            {
                _defaultName = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(DefaultName));
            }
        }

        /// <summary>
        /// Fallback name read from resources with a key built from the dialog device's
        /// userFriendlyID padded to two digits; for example, ID 3 gives the key "gamesetName03".
        /// </summary>
        public string DefaultNameWatermark => Properties.Resources.ResourceManager.GetString("gamesetName" + device.userFriendlyID.ToString("D2"), Properties.Resources.Culture);
        private bool _isSetForAll;

        /// <summary>
        /// When true, Save targets every device and leaves each device's DefaultName as it was.
        /// </summary>
        public bool isSetForAll
        {
            get => _isSetForAll;
            set
            {
                _isSetForAll = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(isSetForAll));
            }
        }

        public DeviceGameSetEditDialogPage(string title, Device device)
        {
            InitializeComponent();
            this.title = title;
            this.device = device;
            volume = device.volume;
            power = device.power;
            brightness = device.brightness;
            handSensorUsed = device.isHandSensorEnabled;
            DefaultName = device.DefaultName;
            // DataContext is set last, after every bound property already holds the device's
            // values.
            DataContext = this;
        }

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            // The list is copied with ToList, and devices are saved one after another, each
            // awaited, so their transactions do not overlap.
            var items = isSetForAll ? Core.Core.Instance.devices.ToList() : new List<Device>() { device };
            foreach (var i in items)
            {
                await SaveDevice(i);
            }

            await CloseAsync();
        }

        /// <summary>
        /// The parameter shadows the dialog's device field, so this method works on the target
        /// device. The exception is DefaultNameWatermark, which reads the field; that only happens
        /// in the single-device case, where both are the same object.
        /// </summary>
        private Task SaveDevice(Device device)
        {
            device.volume = volume;
            device.power = power;
            device.brightness = brightness;
            device.isHandSensorEnabled = handSensorUsed;
            if (!isSetForAll)
            {
                // An empty or null name field stores the resource fallback name instead of an
                // empty string.
                device.DefaultName = string.IsNullOrEmpty(DefaultName) ? DefaultNameWatermark : DefaultName;
            }

            return DatabaseContext.BeginTransactionAndSaveAsync(db =>
            {
                // The row is found by GamesetId equal to the device ID, and First throws if no row
                // matches. Name is cleared. DefaultName is copied from the device, which in
                // set-for-all mode is the device's existing name.
                var gs = db.Gamesets.First(g => g.GamesetId == device.ID);
                gs.Volume = device.volume;
                gs.Power = device.power;
                gs.Brightness = device.brightness;
                gs.IsHandSensorEnabled = device.isHandSensorEnabled;
                gs.DefaultName = device.DefaultName;
                gs.Name = null;
            });
        }

        private async void Close_Click(object sender, RoutedEventArgs e)
        {
            await CloseAsync();
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
