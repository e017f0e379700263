/*
 * Converts an ActionPlaySound.SoundType to a localized label for display. Background and Event
 * have resource strings, while null, a value of another type or any other member yields
 * string.Empty. One shared instance is created on the first read of Converter and reused
 * afterwards. ConvertBack throws NotImplementedException, so bindings that use it must be one-way.
 */
using GALMEZO.Core.Scripts;
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Interactivity;
using System.Windows.Controls;
using System.Windows;

namespace GALMEZO.Views.Controls
{
    [ValueConversion(typeof(ActionPlaySound.SoundType), typeof(string))]
    public class SoundTypeConverter : IValueConverter
    {
        #region Static

        private static SoundTypeConverter converter;
        /// <summary>
        /// Lazily created and then reused, so code can call Converter.Convert directly.
        /// </summary>
        public static SoundTypeConverter Converter {
            get {
                if (converter == null) {
                    converter = new SoundTypeConverter();
                }
                return converter;
            }
        }

        #endregion

        #region IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ActionPlaySound.SoundType? type = value as ActionPlaySound.SoundType?;
            if (type != null) {
                switch (type) {
                    case ActionPlaySound.SoundType.Background: return Properties.Resources.sound_type_background;
                    case ActionPlaySound.SoundType.Event: return Properties.Resources.sound_type_event;
                }
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
