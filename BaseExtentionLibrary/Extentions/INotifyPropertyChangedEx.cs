/*
 * Raises PropertyChanged once for each given name; with no names it raises one event with an empty
 * name, which WPF bindings take as all properties changed; a null handler raises nothing.
 */
using System.ComponentModel;

namespace BaseExtentionLibrary.Extentions
{
    public static class INotifyPropertyChangedEx
    {
        public static void NotifyPropertyChanged(this object sender, PropertyChangedEventHandler handler, params string[] propertyNames)
        {
            if (handler == null)
                return;
            if (propertyNames.Length == 0)
                handler(sender, new PropertyChangedEventArgs(string.Empty));
            foreach (var propertyName in propertyNames)
                handler(sender, new PropertyChangedEventArgs(propertyName));
        }
    }
}
