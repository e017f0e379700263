/*
 * A user control that carries a Device reference as a bindable dependency property, defaulting to
 * null. How the device is shown depends entirely on the control's content.
 */
using GALMEZO.Core.Devices;
using System.Windows;
using System.Windows.Controls;

namespace GALMEZO.Views.Controls
{
    public class DeviceNumber : UserControl
    {
        public static readonly DependencyProperty DeviceProperty =
            DependencyProperty.Register("Device", typeof(Device), typeof(DeviceNumber),
                                        new PropertyMetadata(null));

        /// <summary>
        /// The Category and DisplayName attributes group the property under "Galmezo" in designer
        /// property grids.
        /// </summary>
        [System.ComponentModel.Category("Galmezo")]
        [System.ComponentModel.DisplayName("Device")]
        public Device Device
        {
            get
            {
                return (Device)GetValue(DeviceProperty);
            }
            set
            {
                SetValue(DeviceProperty, value);
            }
        }
    }
}
