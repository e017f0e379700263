/*
 * Formats an integer parameter for display, either as a plain number or as a count of seconds
 * split into minutes and seconds with localized format strings.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using GALMEZO.Properties;

namespace GALMEZO.Views.Controls
{
    [ValueConversion(typeof(int), typeof(string))]
    public class ParameterIntegerConverter : IValueConverter
    {
        private static ParameterIntegerConverter converter;
        public static ParameterIntegerConverter Converter
        {
            get
            {
                if (converter == null)
                {
                    converter = new ParameterIntegerConverter();
                }
                return converter;
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int? v = value as int?;
            // Null, or any value that isn't a boxed int, yields an empty string.
            if (v == null)
                return "";
            int t = v.Value;
            // Passing true as the converter parameter shows the raw number instead of a duration.
            if (parameter as bool? == true)
                return t.ToString();
            // Example: 125 gives 2 minutes and 5 seconds through time_minAndSec, while 45 has zero
            // minutes and uses time_sec. For negative input both parts come out negative, since C#
            // integer division truncates toward zero.
            int min = t / 60;
            int sec = t % 60;
            if (min != 0)
                return string.Format(Resources.time_minAndSec, min, sec);
            else
                return string.Format(Resources.time_sec, sec);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
