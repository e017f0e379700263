/*
 * Gives the localized name of a TeamColor. Each named color maps to its resource string, and off
 * maps to switchOff. A null or unmatched value gives null.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using GALMEZO.Properties;
using System.Windows.Controls;


using static GALMEZO.Core.Scripts.Team;

namespace GALMEZO.Views.Controls.Converters
{
    [ValueConversion(typeof(TeamColor), typeof(string))]
    public class TeamColorToStringConverter : IValueConverter
    {
        public object Convert(
            object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // A value that is not a TeamColor yields null, and so does the result.
            TeamColor? color = value as TeamColor?;

            if (color == null)
            {
                return null;
            }

            switch (color)
            {
                case TeamColor.aqua:
                    return Resources.teamColor_Aqua;

                case TeamColor.blue:
                    return Resources.teamColor_Blue;

                case TeamColor.fuchsia:
                    return Resources.teamColor_Fuchsia;

                case TeamColor.green:
                    return Resources.teamColor_Green;

                case TeamColor.lime:
                    return Resources.teamColor_Lime;

                case TeamColor.orange:
                    return Resources.teamColor_Orange;

                case TeamColor.pervenche:
                    return Resources.teamColor_Pervenche;

                case TeamColor.red:
                    return Resources.teamColor_Red;

                case TeamColor.white:
                    return Resources.teamColor_White;

                case TeamColor.yellow:
                    return Resources.teamColor_Yellow;

                // off is the only case that shares a resource with other converters and does not
                // name a color.
                case TeamColor.off:
                    return Resources.switchOff;

                // A numeric value with no named member falls through to the null return below.
                default:
                    break;
            }

            return null;
        }

        public object ConvertBack(
            object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // One-way only; a localized color name cannot be turned back into a TeamColor.
            throw new NotImplementedException();
        }
    }
}
