/*
 * Turns a TeamColor into a brush. Each of the low three 4-bit fields of the value sets one
 * channel: red, then green, then blue. An optional parameter sets the opacity as a percentage, and
 * a missing color gives opaque white.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media;

using static GALMEZO.Core.Scripts.Team;

namespace GALMEZO.Views.Controls.Converters
{
    [ValueConversion(typeof(TeamColor), typeof(Brush))]
    public class TeamColorConverter : IValueConverter
    {
        public object Convert(
            object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            TeamColor? color = value as TeamColor?;

            if (color == null)
            {
                return new SolidColorBrush(Color.FromRgb(255, 255, 255));
            }

            // A field value is multiplied by 25.5, so 10 gives full intensity 255 and 5 gives
            // 127.5, which becomes 127 in the byte cast.
            double red = ((UInt16)color & 0x00f) * 25.5;
            double green = (((UInt16)color & 0x0f0) >> 4) * 25.5;
            double blue = (((UInt16)color & 0xf00) >> 8) * 25.5;

            // The parameter must parse as an integer percentage. For example, "50" gives alpha 255
            // * 50 / 100 = 127 under integer division.
            if (parameter != null)
            {
                return new SolidColorBrush(
                    Color.FromArgb((byte)(255 * int.Parse(parameter.ToString()) / 100), 
                    (byte)red, (byte)green, (byte)blue));
            }

            return new SolidColorBrush(Color.FromRgb((byte)red, (byte)green, (byte)blue));
        }

        public object ConvertBack(
            object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
