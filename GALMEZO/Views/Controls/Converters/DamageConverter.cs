/*
 * Turns a Damage value into display text. A missing value gives an empty string, zero gives the
 * switchOff resource, and any other value gives its number as a string.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using GALMEZO.Properties;
using System.Windows.Controls;


using static GALMEZO.Core.Scripts.Team;

namespace GALMEZO.Views.Controls.Converters
{
    [ValueConversion(typeof(Damage), typeof(string))]
    public class DamageConverter : IValueConverter
    {
        /// <summary>
        /// Created on first read of Converter and then shared by every use.
        /// </summary>
        private static DamageConverter _Converter;
        
        public static DamageConverter Converter
        {
            get
            {
                if (_Converter == null)
                {
                    _Converter = new DamageConverter();
                }

                return _Converter;
            }
        }

        public object Convert(
           object value, Type targetType, object parameter,
           CultureInfo culture)
        {
            // Any value that is not a Damage yields null here and so shows as an empty string.
            Damage? number = value as Damage?;

            if (number == null)
            {
                return "";
            }

            int byteValue = (byte)number;

            if (byteValue == 0)
            {
                return Resources.switchOff;
            }

            // For example, a damage of 3 displays as "3".
            return byteValue.ToString();
            
        }

        public object ConvertBack(
            object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
