/*
 * Shows a TimeSpan as minutes and seconds, or, with any parameter, as two-digit hundredths. It
 * also parses "m:s" text back into a TimeSpan.
 */
using GALMEZO.Properties;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace GALMEZO.Converters {
	[ValueConversion(typeof(TimeSpan), typeof(string))]
	public class TimeSpanConverter: IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			TimeSpan? time = value as TimeSpan?;
			if(time == null) {
				if(parameter == null) {
					return Resources.timeSpanNullValue;
				} else {
					return "00";
				}
			}
			if(parameter == null) {
				return String.Format(Resources.timeSpanStringFormat, time.Value.Minutes, time.Value.Seconds);
			} else {
				// Dividing by 10 truncates to hundredths, so 457 ms gives "45".
				return String.Format("{0:D2}", time.Value.Milliseconds / 10);
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			string[] time = value.ToString().Split(':');
			// Only the first two fields are read, as minutes and seconds; fewer fields or
			// non-numeric text throw.
			return new TimeSpan(0, int.Parse(time[0]), int.Parse(time[1]));
		}
	}
}
