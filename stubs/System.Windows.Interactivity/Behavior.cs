// Small stand-in for Behavior<T> of the Blend SDK's System.Windows.Interactivity, written here from its callers
// (the program's *Behavior classes), not the maker's code. A behaviour is attached to one element through
// Interaction.Behaviors: OnAttached runs when it is attached, OnDetaching before it is detached.
// No triggers, actions or design-time support.
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    public abstract class Behavior : Animatable
    {
        protected DependencyObject AssociatedObjectBase { get; private set; }

        internal void Attach(DependencyObject dependencyObject)
        {
            AssociatedObjectBase = dependencyObject;
            OnAttachedCore();
        }

        internal void Detach()
        {
            if (AssociatedObjectBase != null)
            {
                OnDetachingCore();
                AssociatedObjectBase = null;
            }
        }

        private protected abstract void OnAttachedCore();

        private protected abstract void OnDetachingCore();

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected T AssociatedObject
        {
            get { return (T)AssociatedObjectBase; }
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        private protected override void OnAttachedCore()
        {
            OnAttached();
        }

        private protected override void OnDetachingCore()
        {
            OnDetaching();
        }
    }
}
