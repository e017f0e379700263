/*
 * Turns a TeamColor into a WPF brush by reading its numeric value as three 4-bit channel levels,
 * with an optional opacity percentage given as the converter parameter.
 */
using static GALMEZO.Core.Scripts.Team;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace GALMEZO.Converters {
	[ValueConversion(typeof(TeamColor), typeof(Brush))]
	public class TeamColorConverter: IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			TeamColor? tc = value as TeamColor?;
			if(tc == null) return new SolidColorBrush(Color.FromRgb(255, 255, 255));

			// Levels 0 to 10 scale by 25.5 onto 0 to 255; for example, value 0x0A5 gives r = 5 *
			// 25.5 = 127, g = 10 * 25.5 = 255 and b = 0.
			double r = ((ushort)tc & 15) * 25.5;
			double g = (((ushort)tc & 240) >> 4) * 25.5;
			double b = (((ushort)tc & 3840) >> 8) * 25.5;

			if(parameter != null) {
				// The parameter is a percentage: "50" gives alpha 255 * 50 / 100 = 127 by integer
				// division.
				return new SolidColorBrush(Color.FromArgb((byte)(255 * int.Parse(parameter.ToString()) / 100), (byte)r, (byte)g, (byte)b));
			} else {
				return new SolidColorBrush(Color.FromRgb((byte)r, (byte)g, (byte)b));
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
