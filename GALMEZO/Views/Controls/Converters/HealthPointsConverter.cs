/*
 * Maps a HealthPoints code to its resource text. Only the hp1, hp5, hp10 and hp15 codes have text;
 * every other value, null included, gives an empty string.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using GALMEZO.Properties;
using static GALMEZO.Core.Scripts.Team;

namespace GALMEZO.Views.Controls.Converters
{
    [ValueConversion(typeof(HealthPoints), typeof(string))]
    public class HealthPointsConverter : IValueConverter
    {
        public object Convert(
            object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // A value that is not a HealthPoints becomes null and falls through to the empty
            // string.
            HealthPoints? code = value as HealthPoints?;

            if (code != null)
            {
                switch (code)
                {
                    case HealthPoints.hp1:
                        return Resources.healthPoints_1;

                    case HealthPoints.hp5:
                        return Resources.healthPoints_5;

                    case HealthPoints.hp10:
                        return Resources.healthPoints_10;

                    case HealthPoints.hp15:
                        return Resources.healthPoints_15;

                    // An enum value outside the four listed codes ends up at the empty-string
                    // return below.
                    default:
                        break;
                }
            }

            return "";
        }

        public object ConvertBack(
            object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // One-way only; the view cannot write a HealthPoints back through this converter.
            throw new NotImplementedException();
        }
    }
}
