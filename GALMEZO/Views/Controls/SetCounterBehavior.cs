/*
 * On click, writes the bound Counter into the bound ParameterCounter's paramValue, so a button can
 * set which counter a script parameter refers to. Both values come from bindings. The click does
 * nothing when ParameterCounter is null, but a null Counter is still written and clears the
 * choice.
 */
using GALMEZO.Core.Scripts;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace GALMEZO.Views.Controls
{
    /// <summary>
    /// Attaching to ButtonBase rather than Button lets toggle and repeat buttons use this behavior
    /// as well.
    /// </summary>
    public class SetCounterBehavior : Behavior<ButtonBase>
    {
        [Category("Galmezo")]
        [DisplayName(nameof(Counter))]
        public Counter Counter
        {
            get { return (Counter)GetValue(CounterProperty); }
            set { SetValue(CounterProperty, value); }
        }
        /// <summary>
        /// The counter to assign, usually bound to the item the button represents.
        /// </summary>
        public static readonly DependencyProperty CounterProperty = DependencyProperty.Register(nameof(Counter), typeof(Counter), typeof(SetCounterBehavior), new PropertyMetadata(null));

        [Category("Galmezo")]
        [DisplayName(nameof(ParameterCounter))]
        public ParameterCounter ParameterCounter
        {
            get { return (ParameterCounter)GetValue(ParameterCounterProperty); }
            set { SetValue(ParameterCounterProperty, value); }
        }
        /// <summary>
        /// The parameter that receives the counter. Its paramValue field is overwritten on every
        /// click.
        /// </summary>
        public static readonly DependencyProperty ParameterCounterProperty = DependencyProperty.Register(nameof(ParameterCounter), typeof(ParameterCounter), typeof(SetCounterBehavior), new PropertyMetadata(null));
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
            if (ParameterCounter != null)
            {
                // The assignment happens on each click even if paramValue already holds this
                // counter. The write is made straight to the field, so nothing on this path raises
                // a change notification.
                ParameterCounter.paramValue = Counter;
            }
        }
    }
}
