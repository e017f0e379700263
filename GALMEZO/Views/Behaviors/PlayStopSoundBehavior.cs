/*
 * Makes a button act as a play/stop toggle for the bound Sound. Each click checks the sound's
 * isPlaying flag and either starts or stops it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using GALMEZO.Core.Sounds;

namespace GALMEZO.Views.Behaviors
{
    public class PlayStopSoundBehavior : Behavior<Button>
    {
        public static readonly DependencyProperty SoundProperty =
             DependencyProperty.Register("Sound", typeof(Sound), typeof(PlayStopSoundBehavior), new PropertyMetadata(null));

        public Sound Sound
        {
            get { return (Sound)GetValue(SoundProperty); }
            set { SetValue(SoundProperty, value); }
        }


        protected override void OnAttached()
        {
            base.OnAttached();

            // The handler is paired with the removal in OnDetaching, so a detached button keeps no
            // reference to this behavior.
            AssociatedObject.Click += Button_Click;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Click -= Button_Click;

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // With no Sound bound, a click does nothing.
            if (Sound != null)
            {
                if (!Sound.isPlaying)
                {
                    Sound.Play();
                }
                else
                {
                    Sound.Stop();
                }
            }
        }
    }
}
