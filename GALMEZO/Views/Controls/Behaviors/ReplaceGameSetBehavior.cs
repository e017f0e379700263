/*
 * Lets a button replace one GameSet with another. The Previous and Replacement properties name the
 * two sets. A click closes the optional drop-down, then awaits
 * Previous.ReplaceByAsync(Replacement) when both are bound.
 */
using GALMEZO.Core.Devices;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows;
using Xceed.Wpf.Toolkit;
using System.ComponentModel;

namespace GALMEZO.Views.Controls.Behaviors
{
    public class ReplaceGameSetBehavior : Behavior<Button>
    {
        /// <summary>
        /// The game set being replaced; the call is made on this object.
        /// </summary>
        public static readonly DependencyProperty PreviousProperty =
            DependencyProperty.Register("Previous", 
                    typeof(GameSet), typeof(ReplaceGameSetBehavior), new PropertyMetadata(null));

        [Category("Galmezo"), DisplayName("Previous")]
        public GameSet Previous
        {
            get { return (GameSet)GetValue(PreviousProperty); }
            set { SetValue(PreviousProperty, value); }
        }



        /// <summary>
        /// The game set passed to ReplaceByAsync as the new one.
        /// </summary>
        public static readonly DependencyProperty ReplacementProperty =
            DependencyProperty.Register("Replacement", typeof(GameSet), typeof(ReplaceGameSetBehavior), new PropertyMetadata(null));

        [Category("Galmezo"), DisplayName("Replacement")]
        public GameSet Replacement
        {
            get { return (GameSet)GetValue(ReplacementProperty); }
            set { SetValue(ReplacementProperty, value); }
        }



        public static readonly DependencyProperty DropDownButtonProperty =
            DependencyProperty.Register("DropDownButton", typeof(DropDownButton), typeof(ReplaceGameSetBehavior), new PropertyMetadata(null));

        [Category("Galmezo"), DisplayName("Drop down button")]
        public DropDownButton DropDownButton
        {
            get { return (DropDownButton)GetValue(DropDownButtonProperty); }
            set { SetValue(DropDownButtonProperty, value); }
        }



        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Click += AssociatedObject_Click;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Click -= AssociatedObject_Click;
        }

        /// <summary>
        /// The handler is async void to fit the Click signature, so the click returns before the
        /// replacement completes.
        /// </summary>
        private async void AssociatedObject_Click(object sender, RoutedEventArgs e)
        {
            if (DropDownButton != null)
            {
                DropDownButton.IsOpen = false;
            }

            // If either set is missing, the click only closes the drop-down and nothing is
            // replaced.
            if (Previous != null && Replacement != null)
            {
                await Previous.ReplaceByAsync(Replacement);
            }
        }
    }
}
