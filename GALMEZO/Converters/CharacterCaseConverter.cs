using System;
using System.Globalization;
using System.Windows.Data;

namespace GALMEZO.Converters {
	public class CharacterCaseConverter: IValueConverter {
		private static CharacterCaseConverter _Converter;

		public static CharacterCaseConverter Converter {
			get {
				if(_Converter == null) {
					_Converter = new CharacterCaseConverter();
				}
				return _Converter;
			}
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			// Null input stays null; casing follows the binding culture, so the same text can
			// upper-case differently between locales.
			return value?.ToString().ToUpper(culture);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
