/*
 * Converts an int number of seconds into minutes and seconds text for WPF bindings and returns an
 * empty string for any other input; converting back is not supported.
 */
using System;

namespace GALMEZO {
    public class IntToDurationConverter: System.Windows.Data.IValueConverter {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) { 
            
            if(value is int) {
                int dur = (int)value;
                // Only the minutes and seconds parts are shown, so 75 gives 01:15 and hours are
                // dropped: 3700 gives 01:40.
                return TimeSpan.FromSeconds(dur).ToString(@"mm\:ss");;
            }

            else { 
                return ""; 
            }
        
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();

        }

        #endregion
    }
}
