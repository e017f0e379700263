/*
 * Attaches to a button so that each click asks the bound Script to create a counter named by
 * CounterName. Nothing happens when no script is bound, and a null name is passed through
 * unchanged. The click handler is added in OnAttached and removed in OnDetaching.
 */
using GALMEZO.Core;
using GALMEZO.Core.Scripts;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace GALMEZO.Views.Controls
{
    public class NewCounterBehavior : Behavior<Button>
    {
        /// <summary>
        /// The name is read only at click time, so whatever value is bound at that moment is used;
        /// it defaults to null.
        /// </summary>
        public static readonly DependencyProperty CounterNameProperty =
            DependencyProperty.Register(nameof(CounterName), typeof(string), typeof(NewCounterBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty ScriptProperty =
            DependencyProperty.Register(nameof(Script), typeof(Script), typeof(NewCounterBehavior), new PropertyMetadata(null));

        [Category("Galmezo"), DisplayName("CounterName")]
        public string CounterName
        {
            get { return (string)GetValue(CounterNameProperty); }
            set { SetValue(CounterNameProperty, value); }
        }

        [Category("Galmezo"), DisplayName("Script")]
        public Script Script
        {
            get { return (Script)GetValue(ScriptProperty); }
            set { SetValue(ScriptProperty, value); }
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
            // The null-conditional call skips creation entirely when Script is unset.
            Script?.createCounter(CounterName);
        }
    }
}
