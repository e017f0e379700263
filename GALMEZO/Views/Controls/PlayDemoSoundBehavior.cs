/*
 * Makes a click on a GeometryButton toggle playback of the bound SoundFile. The first click starts
 * the sound and swaps the button's icon to a stop glyph. A second click on the same sound stops
 * it. The cancellation source and the marker for the playing sound are static, so all instances
 * share them, and starting any demo cancels whichever one is running. When playback returns, the
 * icon goes back to the play glyph, and the marker is cleared if it still names this sound.
 */
using GALMEZO.Core.Scripts;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace GALMEZO.Views.Controls
{
    public class PlayDemoSoundBehavior : Behavior<GeometryButton>
    {
        [Category("Galmezo")]
        [DisplayName(nameof(Sound))]
        public SoundFile Sound
        {
            get { return (SoundFile)GetValue(SoundProperty); }
            set { SetValue(SoundProperty, value); }
        }
        public static readonly DependencyProperty SoundProperty = DependencyProperty.Register(nameof(Sound), typeof(SoundFile), typeof(PlayDemoSoundBehavior), new PropertyMetadata(null));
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

        private static CancellationTokenSource PlayerCancellation = null;
        private static SoundFile PlayingSoundFile = null;
        private static Object PlayingSoundFileLocker = new Object();

        private async void OnClick(object sender, RoutedEventArgs e)
        {
            // Cancelling first signals the player holding the shared token to stop, whether it
            // plays this sound or another one.
            PlayerCancellation?.Cancel();
            lock (PlayingSoundFileLocker)
            {
                // If this sound is already marked as playing, the click is a stop request. The
                // marker is cleared and no new player starts.
                if (PlayingSoundFile == Sound)
                {
                    PlayingSoundFile = null;
                    return;
                }
            }

            if (Sound != null)
            {
                PlayingSoundFile = Sound;
                AssociatedObject.Geometry = AssociatedObject.FindResource("StreamGeometry.Stop.Mini") as System.Windows.Media.Geometry;
                PlayerCancellation = new CancellationTokenSource();
                ActionPlaySound.SoundPlayer player = new ActionPlaySound.SoundPlayer(Sound.FullPath(), PlayerCancellation.Token)
                {
                    Volume = 1
                };
                await player.Play();
                AssociatedObject.Geometry = AssociatedObject.FindResource("StreamGeometry.Play.Mini") as System.Windows.Media.Geometry;
                // The marker is cleared only if it still names this sound, because a click made
                // during the await may have marked a different sound as playing.
                lock (PlayingSoundFileLocker)
                {
                    if (PlayingSoundFile == Sound)
                    {
                        PlayingSoundFile = null;
                    }
                }
            }
        }
    }
}
