using System;
using System.Collections.Immutable;
using System.Globalization;
using System.Windows.Data;
using GALMEZO.Core.Sounds;

namespace GALMEZO.Views.Controls.Converters
{
    /// <summary>
    /// The event types a sound row may take: those still free in its <see cref="SoundList.AvailableEventTypes"/> and its own.
    /// </summary>
    public class AvailableEventTypesConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values[0] is the set of still-free types and values[1] the row's own type. If either
            // is missing or of another type, as with an unset binding, the result is null. Add
            // returns a new set, so the shared free set is left as it is.
            return values[0] is ImmutableSortedSet<Sound.EventType> free && values[1] is Sound.EventType own ? free.Add(own) : null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
