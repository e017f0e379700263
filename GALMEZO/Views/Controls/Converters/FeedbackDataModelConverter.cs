using System;
using System.Globalization;
using System.Windows.Data;

namespace GALMEZO.Views.Controls.Converters
{
    /// <summary>
    /// Joins the e-mail and the text of the feedback form into the parameter of <see cref="Commands.Settings.SendFeedbackCommand"/>.
    /// </summary>
    public class FeedbackDataModelConverter : IMultiValueConverter
    {
        /// <summary>
        /// Expects at least two values, the e-mail first and the text second. A non-string value,
        /// such as an unset binding, becomes a null field instead of throwing.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return new Commands.Settings.FeedbackDataModel(values[0] as string, values[1] as string);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
