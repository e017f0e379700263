/*
 * Formats a TimeUnbreakable value as display text for WPF bindings, one-way; null or unrelated
 * values give the empty string.
 */
using static GALMEZO.Core.Scripts.Team;
using GALMEZO.Properties;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;

namespace GALMEZO.Converters {
	[ValueConversion(typeof(TimeUnbreakable), typeof(string))]
	public class TimeUnbreakableConverter: IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			TimeUnbreakable? time = value as TimeUnbreakable?;
			if(time == null) return "";
			byte tu = (byte)time;

			if(tu != 0) {
				// Each step is 0.1, so code 25 is formatted as 2.5; code 0 shows the switch-off
				// label.
				return String.Format(Resources.timeUnbreakableStringFormat, tu * 0.1D);
			} else {
				return Resources.switchOff;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
