/*
 * A one-way converter that maps Operand comparison values to their mathematical symbols for
 * display.
 */
using GALMEZO.Core.Scripts;
using System;
using System.Windows.Data;

namespace GALMEZO.Views.Controls
{
    [ValueConversion(typeof(Operand), typeof(string))]
    public class OperandConverter : IValueConverter
    {
        /// <summary>
        /// Created on first access and shared; the converter keeps no state.
        /// </summary>
        private static OperandConverter _Converter;
        public static OperandConverter Converter
        {
            get
            {
                if (_Converter == null)
                {
                    _Converter = new OperandConverter();
                }
                return _Converter;
            }
        }


        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The as-cast to a nullable Operand yields null for null or non-Operand input, so
            // those fall through to the empty string.
            var operand = value as Operand?;
            if (operand != null)
            {
                switch (operand)
                {
                    case Operand.Equal:
                        return "=";
                    case Operand.NotEqual:
                        return "≠";
                    case Operand.Greater:
                        return ">";
                    case Operand.GreaterOrEqual:
                        return "≥";
                    case Operand.Less:
                        return "<";
                    case Operand.LessOrEqual:
                        return "≤";
                }
            }
            // Also returned for an Operand value not listed in the switch.
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
