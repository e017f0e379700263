/*
 * Makes a button click remove the bound script Action from the event executor that the action
 * itself references.
 */
using GALMEZO.Core.Scripts;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace GALMEZO.Views.Controls
{
    public class RemoveActionBehavior : Behavior<Button>
    {
        [Category("Galmezo")]
        [DisplayName(nameof(Action))]
        public Action Action
        {
            get { return (Action)GetValue(ActionProperty); }
            set { SetValue(ActionProperty, value); }
        }
        public static readonly DependencyProperty ActionProperty = DependencyProperty.Register(nameof(Action), typeof(Action), typeof(RemoveActionBehavior), new PropertyMetadata(null));
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Click += OnClick;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.Click -= OnClick;
        }

        private void OnClick(object sender, RoutedEventArgs e)
        {
            // The owner is reached through the action's own eventExecutor field, so no second
            // binding is needed. A null Action skips the call entirely.
            Action?.eventExecutor.removeActions(Action);
        }
    }
}
