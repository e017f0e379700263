/*
 * Lets the user pick a team target from a drop-down as the second operand of a team clause.
 * Releasing the left mouse button over an item whose content is a TeamTarget passes that target to
 * the bound constant's setParentTarget and closes the drop-down. The handler is attached in
 * OnAttached and removed in OnDetaching.
 */
using GALMEZO.Core.Scripts;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using Xceed.Wpf.Toolkit;

namespace GALMEZO.Views.Controls
{
    public class ClauseSecondArgumentAsTeamTargetBehavior : Behavior<UIElement>
    {
        public static readonly DependencyProperty SecondArgumentProperty =
            DependencyProperty.Register(nameof(SecondArgument), typeof(ConstNullableValueTarget<Team>), typeof(ClauseSecondArgumentAsTeamTargetBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty DropDownButtonProperty =
            DependencyProperty.Register(nameof(DropDownButton), typeof(DropDownButton), typeof(ClauseSecondArgumentAsTeamTargetBehavior), new PropertyMetadata(null));

        [Category("Galmezo"), DisplayName("Second argument")]
        public ConstNullableValueTarget<Team> SecondArgument
        {
            get { return (ConstNullableValueTarget<Team>)GetValue(SecondArgumentProperty); }
            set { SetValue(SecondArgumentProperty, value); }
        }

        [Category("Galmezo"), DisplayName("Drop Down Button")]
        public DropDownButton DropDownButton
        {
            get { return (DropDownButton)GetValue(DropDownButtonProperty); }
            set { SetValue(DropDownButtonProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseLeftButtonUp += OnMouseLeftButtonUp;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MouseLeftButtonUp -= OnMouseLeftButtonUp;
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Climbs from the clicked element through its visual parents until a ContentPresenter
            // holding a TeamTarget is found, so clicks on inner parts of the item template count
            // too; clicks elsewhere do nothing and leave the drop-down open.
            for (DependencyObject current = e.OriginalSource as DependencyObject; current != null; current = VisualTreeHelper.GetParent(current))
            {
                if ((current as ContentPresenter)?.Content is TeamTarget)
                {
                    // Only the nearest matching ancestor is used, since the method returns right
                    // after handling it.
                    TeamTarget newValue = (current as ContentPresenter)?.Content as TeamTarget;
                    SecondArgument.setParentTarget(newValue);
                    DropDownButton.IsOpen = false;
                    return;
                }
            }
        }
    }
}
