using System.ComponentModel;

namespace BaseExtentionLibrary.Extentions
{
    public static class INotifyPropertyChangedEx
    {
        public static void NotifyPropertyChanged(this object sender, PropertyChangedEventHandler handler, params string[] propertyNames)
        {
            if (handler == null)
                return;
            foreach (var propertyName in propertyNames)
                handler(sender, new PropertyChangedEventArgs(propertyName));
        }
    }
}
