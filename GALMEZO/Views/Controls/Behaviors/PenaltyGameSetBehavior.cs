/*
 * Lets a button apply a penalty to the bound GameSet. A click first closes the optional drop-down,
 * then uses the current script's penalty value to raise the accumulated penalty, add one to the
 * penalty count and lower the rating.
 */
using GALMEZO.Core.Devices;
using System.Windows.Controls;
using System.Windows;
using Xceed.Wpf.Toolkit;
using System.Windows.Interactivity;
using System.ComponentModel;
using GALMEZO.Core.Scripts;
using System.Threading.Tasks;

namespace GALMEZO.Views.Controls.Behaviors
{
    public class PenaltyGameSetBehavior : Behavior<Button>
    {
        public static readonly DependencyProperty GameSetProperty =
            DependencyProperty.Register("GameSet", 
                    typeof(GameSet), typeof(PenaltyGameSetBehavior), new PropertyMetadata(null));

        [Category("Galmezo"), DisplayName("Game set")]
        public GameSet GameSet
        {
            get { return (GameSet)GetValue(GameSetProperty); }
            set { SetValue(GameSetProperty, value); }
        }


        public static readonly DependencyProperty DropDownButtonProperty =
            DependencyProperty.Register("DropDownButton", typeof(DropDownButton), typeof(PenaltyGameSetBehavior), new PropertyMetadata(null));

        [Category("Galmezo"), DisplayName("Drop down button")]
        public DropDownButton DropDownButton
        {
            get { return (DropDownButton)GetValue(DropDownButtonProperty); }
            set { SetValue(DropDownButtonProperty, value); }
        }



        /// <summary>
        /// Stored as an int; the default is the integer value of PenaltyType's default, normally 0.
        /// </summary>
        public static readonly DependencyProperty PenaltyTypeProperty =
            DependencyProperty.Register("PenaltyType", typeof(int), typeof(PenaltyGameSetBehavior), new PropertyMetadata((int)default(PenaltyType)));

        [Category("Galmezo"), DisplayName("PenaltyType")]
        public int PenaltyType
        {
            get { return (int)GetValue(PenaltyTypeProperty); }
            set { SetValue(PenaltyTypeProperty, value); }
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
        /// GameSet and its CurrentScript are used without null checks, so both must be set before
        /// the button is clicked.
        /// </summary>
        private async void AssociatedObject_Click(object sender, RoutedEventArgs e)
        {
            // Closing the drop-down first dismisses the menu even if the later steps throw.
            if (DropDownButton != null)
            {
                DropDownButton.IsOpen = false;
            }

            // The same amount is added to penalty and taken from rating. For example, with penalty
            // 0, rating 100 and a script penalty of 5, one click gives penalty 5, penaltyCount 1
            // and rating 95.
            GameSet.penalty = GameSet.penalty + GameSet.CurrentScript.Penalty;
            GameSet.penaltyCount++;
            GameSet.rating = GameSet.rating - GameSet.CurrentScript.Penalty;
            await Task.Delay(5);
        }
    }
}
