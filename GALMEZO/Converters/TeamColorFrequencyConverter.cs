/*
 * Converts TeamColorFrequency both ways: forward to its byte value, and back from a double rounded
 * to a whole number and cast to the enum.
 */
using static GALMEZO.Core.Scripts.Team;
using System;
using System.Globalization;
using System.Windows.Data;

namespace GALMEZO.Converters {
	[ValueConversion(typeof(TeamColorFrequency), typeof(byte))]
	public class TeamColorFrequencyConverter: IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			TeamColorFrequency? tcf = value as TeamColorFrequency?;
			return (byte)((tcf == null) ? TeamColorFrequency.tcfOff : tcf);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			double? d = value as double?;
			// Non-double input falls back to tcfOff, as null does going forward.
			if(d == null) return TeamColorFrequency.tcfOff;

			// Math.Round uses banker's rounding, so 2.5 becomes 2 and 3.5 becomes 4.
			return (TeamColorFrequency)(byte)Math.Round(d.Value);
		}
	}
}
