/*
 * Runs a Storyboard each time the bound GameSet raises RatingChangedEvent. Setting the GameSet
 * property moves the event subscription from the old GameSet to the new one. Detaching removes the
 * subscription from the current GameSet. Each event is marshalled to the behavior's dispatcher
 * thread before the storyboard begins.
 */
using GALMEZO.Core.Devices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media.Animation;

namespace GALMEZO.Views.Behaviors
{
    public class PlaySoundOnEventBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Changing this value runs OnGameSetChanged, so the subscription is made when the property
        /// is set, not in OnAttached.
        /// </summary>
        public static readonly DependencyProperty GameSetProperty =
            DependencyProperty.Register("GameSet",
                typeof(GameSet), typeof(PlaySoundOnEventBehavior),
                    new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnGameSetChanged)));

        public GameSet GameSet
        {
            get { return (GameSet)GetValue(GameSetProperty); }
            set { SetValue(GameSetProperty, value); }
        }



        public static readonly DependencyProperty StoryboardProperty =
             DependencyProperty.Register("Storyboard", typeof(Storyboard), typeof(PlaySoundOnEventBehavior), new PropertyMetadata(null));

        public Storyboard Storyboard
        {
            get { return (Storyboard)GetValue(StoryboardProperty); }
            set { SetValue(StoryboardProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            // A null GameSet was never subscribed, so there is nothing to remove.
            if (GameSet != null)
            {
                GameSet.RatingChangedEvent -= onRatingChangedEvent;
            }
        }

        /// <summary>
        /// The old value is unsubscribed before the new one is subscribed, so each GameSet holds at
        /// most one handler from this behavior.
        /// </summary>
        private static void OnGameSetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null)
            {
                (e.OldValue as GameSet).RatingChangedEvent -= (d as PlaySoundOnEventBehavior).onRatingChangedEvent;
            }

            if (e.NewValue != null)
            {
                (e.NewValue as GameSet).RatingChangedEvent += (d as PlaySoundOnEventBehavior).onRatingChangedEvent;
            }
        }

        /// <summary>
        /// The delta and action arguments are ignored; any rating change, up or down, plays the
        /// same storyboard.
        /// </summary>
        private void onRatingChangedEvent(GameSet sender, int delta, GameSet.ScoreAction action)
        {
            // Invoke is synchronous, so the thread that raised the event waits until Begin has
            // been called on the dispatcher thread.
            Dispatcher.Invoke(() =>
            {
                Storyboard?.Begin();
            });            
        }
    }
}
