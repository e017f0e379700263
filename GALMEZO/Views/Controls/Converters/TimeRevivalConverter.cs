/*
 * Turns a TimeRevival value into text. Zero shows as immediately, 63 shows as switchOff, any other
 * number is put into the timeRevivalStringFormat resource, and a missing value gives an empty
 * string.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using GALMEZO.Properties;
using System.Windows.Controls;


using static GALMEZO.Core.Scripts.Team;

namespace GALMEZO.Views.Controls.Converters
{
    [ValueConversion(typeof(TimeRevival), typeof(string))]
    public class TimeRevivalConverter : IValueConverter
    {
        public object Convert(
            object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            TimeRevival? number = value as TimeRevival?;

            if (number == null)
            {
                return "";
            }

            // The raw byte value is used as it stands; no scaling is applied to it.
            int byteValue = (byte)number;
            
            switch(byteValue)
            {
                case 0:
                    return Resources.immediately;

                // 63 is matched before the general case, so it never reaches the format string.
                case 63:
                    return Resources.switchOff;

                default:
                    // For example, 10 is passed to the format as 10.
                    return string.Format(Resources.timeRevivalStringFormat, byteValue);
            }            
        }

        public object ConvertBack(
            object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
