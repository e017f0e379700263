/*
 * Turns a play-sound volume into display text for WPF bindings. A non-zero volume becomes its byte
 * value followed by a percent sign. Null or zero shows the switchOffPart resource string.
 */
using GALMEZO.Core.Scripts;
using System;
using System.Globalization;
using System.Windows.Data;
using GALMEZO.Properties;

namespace GALMEZO.Views.Controls
{
    [ValueConversion(typeof(ActionPlaySound.Volume), typeof(string))]
    public class ActionPlaySoundVolumeConverter : IValueConverter
    {
        /// <summary>
        /// Shared instance, created on the first read of Converter and returned on every later
        /// read.
        /// </summary>
        private static ActionPlaySoundVolumeConverter converter;
        public static ActionPlaySoundVolumeConverter Converter
        {
            get
            {
                if (converter == null)
                {
                    converter = new ActionPlaySoundVolumeConverter();
                }
                return converter;
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The as-cast yields null for null or for anything that isn't a boxed Volume, and that
            // case falls to the switchOffPart text. Example: a Volume whose underlying value is 40
            // renders as "40%".
            var v = value as ActionPlaySound.Volume?;
            if (v!=null && v.Value != 0)
                return $"{(byte)v.Value}%";
            else
                return Resources.switchOffPart;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
