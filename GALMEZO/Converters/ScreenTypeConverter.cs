/*
 * Maps a SettingsPage.ScreenType value to its localized name for display in WPF bindings; only the
 * forward direction works.
 */
using GALMEZO.Properties;
using GALMEZO.Views.Pages;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GALMEZO.Converters {
	[ValueConversion(typeof(SettingsPage.ScreenType), typeof(string))]
	public class ScreenTypeConverter: IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			SettingsPage.ScreenType? screen = value as SettingsPage.ScreenType?;
			// Unlike the converters here that return the empty string, this one returns null for a
			// null or non-ScreenType value, and again for any unlisted member.
			if(screen == null) return null;

			switch(screen) {
				case SettingsPage.ScreenType.None:
					return Resources.screenTypeNone;
				case SettingsPage.ScreenType.Info:
					return Resources.screenTypeInfo;
				case SettingsPage.ScreenType.PreviousGame:
					return Resources.screenTypePreviousGame;
				default:
					return null;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
