/*
 * Attaches to a button so that each click asks the bound action creator to create an action; with
 * no creator bound, the click does nothing. The Click handler is subscribed in OnAttached and
 * removed in OnDetaching, so the behavior stops reacting to the button once detached.
 */
using GALMEZO.Core.Scripts;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace GALMEZO.Views.Controls
{
    public class AddActionBehavior : Behavior<Button>
    {
        /// <summary>
        /// Dependency property behind ActionCreator, so the creator can be supplied by binding; it
        /// defaults to null.
        /// </summary>
        public static readonly DependencyProperty ActionCreatorProperty =
            DependencyProperty.Register(nameof(ActionCreator), typeof(CustomEventExecutor.ActionCreator), typeof(AddActionBehavior), new PropertyMetadata(null));

        [Category("Galmezo"), DisplayName("Action creator")]
        public CustomEventExecutor.ActionCreator ActionCreator
        {
            get { return (CustomEventExecutor.ActionCreator)GetValue(ActionCreatorProperty); }
            set { SetValue(ActionCreatorProperty, value); }
        }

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
            ActionCreator?.createAction();
        }
    }
}
