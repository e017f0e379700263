/*
 * Turns a TimeShock value into text. Zero shows as switchOff, a missing value gives an empty
 * string, and any other value is scaled by 0.25 and formatted with timeShockStringFormat.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using GALMEZO.Properties;
using System.Windows.Controls;


using static GALMEZO.Core.Scripts.Team;

namespace GALMEZO.Views.Controls.Converters
{
    [ValueConversion(typeof(TimeShock), typeof(string))]
    public class TimeShockConverter : IValueConverter
    {
        public object Convert(
            object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            TimeShock? number = value as TimeShock?;

            if (number == null)
            {
                return "";
            }

            int byteValue = (byte)number;

            if (byteValue == 0)
            {
                return Resources.switchOff;
            }

            // Each unit counts as a quarter. For example, a stored 6 is passed to the format as
            // 1.5.
            return string.Format(Resources.timeShockStringFormat, byteValue * 0.25);
        }

        public object ConvertBack(
            object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
