/*
 * A one-way converter that turns any enum value into the array of all values of that enum type,
 * for example to fill a list from a bound enum property. It returns null for null or non-enum
 * input.
 */
using System;
using System.Windows.Data;

namespace GALMEZO.Views.Controls
{
    public class EnumValuesConverter : IValueConverter
    {
        /// <summary>
        /// Created on first read of Converter and reused afterwards. The converter holds no state,
        /// so one instance serves every binding.
        /// </summary>
        private static EnumValuesConverter _Converter;
        public static EnumValuesConverter Converter
        {
            get
            {
                if (_Converter == null)
                {
                    _Converter = new EnumValuesConverter();
                }
                return _Converter;
            }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((value == null) || (!value.GetType().IsEnum))
            {
                return null;
            }
            // The result is based on the runtime type of the value, so the target type and
            // parameter play no part.
            return Enum.GetValues(value.GetType());
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }  

    } 
}
