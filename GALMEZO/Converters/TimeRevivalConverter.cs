/*
 * Formats a TimeRevival value as display text for WPF bindings, one-way; null or unrelated values
 * give the empty string.
 */
using static GALMEZO.Core.Scripts.Team;
using GALMEZO.Properties;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;

namespace GALMEZO.Converters {
	[ValueConversion(typeof(TimeRevival), typeof(string))]
	public class TimeRevivalConverter: IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			TimeRevival? time = value as TimeRevival?;
			if(time == null) return "";
			byte tr = (byte)time;

			// Code 0 shows the immediate label and 63 the switch-off label. Any other code, for
			// example 20, is inserted as-is into timeRevivalStringFormat.
			switch(tr) {
				case 0:
					return Resources.immediately;
				case 63:
					return Resources.switchOff;
				default:
					return String.Format(Resources.timeRevivalStringFormat, tr);
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
