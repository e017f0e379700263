/*
 * Attaches to a Button and, on each click, asks the bound clause's own eventExecutor to remove
 * that clause. The clause is supplied through the Clause dependency property.
 */
using GALMEZO.Core.Scripts;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace GALMEZO.Views.Controls
{
    public class RemoveClauseBehavior : Behavior<Button>
    {
        public static readonly DependencyProperty ClauseProperty =
            DependencyProperty.Register("Clause", typeof(IClause), typeof(RemoveClauseBehavior),
                                        new PropertyMetadata(null));

        [System.ComponentModel.Category("Galmezo")]
        [System.ComponentModel.DisplayName("Clause")]
        public IClause Clause
        {
            get
            {
                return (IClause)GetValue(ClauseProperty);
            }
            set
            {
                SetValue(ClauseProperty, value);
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // The subscription lasts only while attached; OnDetaching removes it again.
            AssociatedObject.Click += OnClick;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.Click -= OnClick;
        }

        /// <summary>
        /// Nothing happens when Clause is null. Otherwise, removal is delegated to the executor the
        /// clause points to, so the clause must already be linked to one.
        /// </summary>
        private void OnClick(object sender, RoutedEventArgs e)
        {
            if (Clause != null)
            {
                Clause.eventExecutor.removeClause(Clause);
            }
        }
    }
}
