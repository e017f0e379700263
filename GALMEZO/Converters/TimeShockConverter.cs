/*
 * Formats a TimeShock value as display text for WPF bindings, one-way; the stored byte counts
 * steps of a quarter.
 */
using static GALMEZO.Core.Scripts.Team;
using GALMEZO.Properties;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;

namespace GALMEZO.Converters {
	[ValueConversion(typeof(TimeShock), typeof(string))]
	public class TimeShockConverter: IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			TimeShock? time = value as TimeShock?;
			if(time == null) return "";
			byte ts = (byte)time;

			if(ts != 0) {
				// Each step is 0.25, so code 6 is formatted as 1.5; code 0 shows the switch-off
				// label instead.
				return String.Format(Resources.timeShockStringFormat, ts * 0.25D);
			} else {
				return Resources.switchOff;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
