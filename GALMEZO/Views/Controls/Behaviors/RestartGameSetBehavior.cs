/*
 * Lets a button restart the bound GameSet. A click closes the optional drop-down and then awaits
 * RestartAsync on the game set.
 */
using GALMEZO.Core.Devices;
using System;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows;
using Xceed.Wpf.Toolkit;
using System.ComponentModel;

namespace GALMEZO.Views.Controls.Behaviors
{
    public class RestartGameSetBehavior : Behavior<Button>
    {
        public static readonly DependencyProperty GameSetProperty =
            DependencyProperty.Register("GameSet", 
                    typeof(GameSet), typeof(RestartGameSetBehavior), 
                        new PropertyMetadata(null));

        [Category("Galmezo"), DisplayName("Game set")]
        public GameSet GameSet
        {
            get { return (GameSet)GetValue(GameSetProperty); }
            set { SetValue(GameSetProperty, value); }
        }



        /// <summary>
        /// Optional; when set, it is closed on every click so the menu that holds this button goes
        /// away.
        /// </summary>
        public static readonly DependencyProperty DropDownButtonProperty =
            DependencyProperty.Register("DropDownButton", 
                    typeof(DropDownButton), typeof(RestartGameSetBehavior), 
                        new PropertyMetadata(null));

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
        /// The handler is async void to fit the Click signature, so the restart runs on after the
        /// click handler returns.
        /// </summary>
        private async void AssociatedObject_Click(object sender, RoutedEventArgs e)
        {
            if (DropDownButton != null)
            {
                DropDownButton.IsOpen = false;
            }

            // With no GameSet bound, the click only closes the drop-down.
            if (GameSet != null)
            {
                await GameSet.RestartAsync();
            }
        }
    }
}
