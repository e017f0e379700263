// Small stand-in for Interaction.Behaviors and BehaviorCollection of the Blend SDK's System.Windows.Interactivity,
// written here from its callers (XAML `<i:Interaction.Behaviors>` on the program's views), not the maker's code.
// The collection is created on first access of an element's Interaction.Behaviors; each behaviour added to it is
// attached to that element, and detached when removed. Being a FreezableCollection, it passes the element's
// DataContext and names on to the behaviours' bindings.
using System.Collections.Specialized;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

namespace System.Windows.Interactivity
{
    public static class Interaction
    {
        // Registered under another name so that XAML goes through GetBehaviors, which creates the collection.
        private static readonly DependencyProperty ShadowBehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(ShadowBehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(ShadowBehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }

    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        public DependencyObject AssociatedObject { get; private set; }

        internal BehaviorCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        internal BehaviorCollection(DependencyObject associatedObject) : this()
        {
            AssociatedObject = associatedObject;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (AssociatedObject == null)
            {
                return;
            }
            if (e.OldItems != null)
            {
                foreach (Behavior behavior in e.OldItems)
                {
                    behavior.Detach();
                }
            }
            if (e.NewItems != null)
            {
                foreach (Behavior behavior in e.NewItems)
                {
                    behavior.Attach(AssociatedObject);
                }
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection();
        }
    }
}
