/*
 * Turns a Brightness value into display text: a nonzero level becomes a percentage string, and
 * zero or a missing value becomes the resource text switchOffPart. Conversion is one-way only.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using GALMEZO.Properties;
using static GALMEZO.Core.AUL;

namespace GALMEZO.Views.Controls.Converters
{
    [ValueConversion(typeof(Brightness), typeof(string))]
    public class BrightnessConverter : IValueConverter
    {
        /// <summary>
        /// Created lazily on first read of Converter and then reused as one shared instance.
        /// </summary>
        private static BrightnessConverter _Converter;

        public static BrightnessConverter Converter
        {
            get
            {
                if (_Converter == null)
                {
                    _Converter = new BrightnessConverter();
                }

                return _Converter;
            }
        }

        public object Convert(
           object value, Type targetType, object parameter,
           CultureInfo culture)
        {

            // The as-cast yields null for any value that is not a Brightness, and that case takes
            // the same path as zero.
            Brightness? bright = value as Brightness?;

            if (bright != null && 0 != (byte)bright)
            {
                // For example, a brightness of 40 gives "40%".
                return string.Format("{0}%", (byte)bright);
            }

            return Resources.switchOffPart;
        }

        public object ConvertBack(
            object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // Display only; writing back to the source is not supported.
            throw new NotImplementedException();
        }
    }
}
