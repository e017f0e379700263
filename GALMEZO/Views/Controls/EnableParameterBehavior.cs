/*
 * Attaches to a button so that each click calls enable on the bound Parameter, and does nothing
 * when no parameter is bound. The click handler is subscribed in OnAttached and removed in
 * OnDetaching, so it lives only while the behavior is attached.
 */
using GALMEZO.Core.Scripts;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace GALMEZO.Views.Controls
{
    public class EnableParameterBehavior : Behavior<Button>
    {
        /// <summary>
        /// Dependency property behind Parameter, so the target parameter can be supplied by
        /// binding; it defaults to null.
        /// </summary>
        public static readonly DependencyProperty ParameterProperty =
            DependencyProperty.Register(nameof(Parameter), typeof(Parameter), typeof(EnableParameterBehavior), new PropertyMetadata(null));

        [Category("Galmezo"), DisplayName("Parameter")]
        public Parameter Parameter
        {
            get { return (Parameter)GetValue(ParameterProperty); }
            set { SetValue(ParameterProperty, value); }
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
            Parameter?.enable();
        }
    }
}
