/*
 * Turns a TimeUnbreakable value into text. Zero shows as switchOff, a missing value gives an empty
 * string, and any other value is scaled by 0.1 and formatted with timeUnbreakableStringFormat.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using GALMEZO.Properties;
using System.Windows.Controls;


using static GALMEZO.Core.Scripts.Team;

namespace GALMEZO.Views.Controls.Converters
{
    [ValueConversion(typeof(TimeUnbreakable), typeof(string))]
    public class TimeUnbreakableConverter : IValueConverter
    {
        public object Convert(
            object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            TimeUnbreakable? number = value as TimeUnbreakable?;

            if (number == null)
            {
                return "";
            }

            int byteValue = (byte)number;

            if (byteValue == 0)
            {
                return Resources.switchOff;
            }

            // Each unit counts as a tenth. For example, a stored 25 is passed to the format as
            // 2.5.
            return string.Format(Resources.timeUnbreakableStringFormat, byteValue * 0.1);
        }

        public object ConvertBack(
            object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
