/*
 * Turns a HealthPoints value into its localized label from the resource table for WPF bindings;
 * the conversion is one-way.
 */
using static GALMEZO.Core.Scripts.Team;
using GALMEZO.Properties;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GALMEZO.Converters {
	[ValueConversion(typeof(HealthPoints), typeof(string))]
	public class HealtPointsConverter: IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			// A null or non-HealthPoints value becomes null here, and any member other than the
			// four listed falls through too, so both yield the empty string.
			HealthPoints? hp = value as HealthPoints?;
			if(hp != null) {
				switch(hp) {
					case HealthPoints.hp1:
						return (Resources.healthPoints_1);
					case HealthPoints.hp5:
						return (Resources.healthPoints_5);
					case HealthPoints.hp10:
						return (Resources.healthPoints_10);
					case HealthPoints.hp15:
						return (Resources.healthPoints_15);
				}
			}
			return "";
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
