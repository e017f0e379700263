/*
 * Produces the localized name of a sound event code for WPF bindings, upper-cased on request. The
 * code arrives as a ushort and selects one of eleven resource strings; the "U" parameter hands the
 * result on to the shared CharacterCaseConverter instance.
 */
using GALMEZO.Properties;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GALMEZO.Converters {
	[ValueConversion(typeof(Core.Sounds.Sound.EventType), typeof(string))]
	public class SoundEventTypeConverter: IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			// Unboxing needs a boxed ushort-compatible value; null or another numeric type throws
			// instead of falling back.
			ushort et = (ushort)value;
			string ret = "";

			switch(et) {
				case 0:
					ret = Resources.soundEventType0;
					break;
				case 1:
					ret = Resources.soundEventType1;
					break;
				case 2:
					ret = Resources.soundEventType2;
					break;
				case 3:
					ret = Resources.soundEventType3;
					break;
				case 4:
					ret = Resources.soundEventType4;
					break;
				case 5:
					ret = Resources.soundEventType5;
					break;
				case 6:
					ret = Resources.soundEventType6;
					break;
				case 7:
					ret = Resources.soundEventType7;
					break;
				case 8:
					ret = Resources.soundEventType8;
					break;
				case 9:
					ret = Resources.soundEventType9;
					break;
				case 10:
					ret = Resources.soundEventType10;
					break;
				default:
					// Codes above 10 reuse the label for code 10.
					ret = Resources.soundEventType10;
					break;
			}
			// Any other parameter, or none, leaves the text as it is.
			if(parameter != null && parameter.Equals("U")) {
				ret = CharacterCaseConverter.Converter.Convert(ret, targetType, parameter, culture) as string;
			}

			return ret;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
