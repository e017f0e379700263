/*
 * Attaches to a Button and, on click, removes the bound CustomEventExecutor from the rules object
 * it references. The executor arrives through the EventExecutor dependency property.
 */
using GALMEZO.Core.Scripts;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace GALMEZO.Views.Controls
{
    public class RemoveEventFromRulesBehavior : Behavior<Button>
    {
        public static readonly DependencyProperty EventExecutorProperty =
            DependencyProperty.Register("EventExecutor", typeof(CustomEventExecutor), typeof(RemoveEventFromRulesBehavior),
                                        new PropertyMetadata(null));

        [System.ComponentModel.Category("Galmezo")]
        [System.ComponentModel.DisplayName("EventExecutor")]
        public CustomEventExecutor EventExecutor
        {
            get
            {
                return (CustomEventExecutor)GetValue(EventExecutorProperty);
            }
            set
            {
                SetValue(EventExecutorProperty, value);
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Click += OnClick;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            // Unsubscribing here means a detached behaviour no longer removes events when the
            // button is clicked.
            AssociatedObject.Click -= OnClick;
        }

        /// <summary>
        /// Does nothing when EventExecutor is null. removeEvents takes a collection, so the single
        /// executor is wrapped in a one-element array.
        /// </summary>
        private void OnClick(object sender, RoutedEventArgs e)
        {
            if (EventExecutor != null)
            {
                EventExecutor.rules.removeEvents(new CustomEventExecutor[] { EventExecutor });
            }
        }
    }
}
