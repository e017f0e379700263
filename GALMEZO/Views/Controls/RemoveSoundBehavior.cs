/*
 * Removes one sound from its playlist on click. It then saves that playlist through
 * ConfigurationSettings and deletes the sound's file from disk.
 */
using GALMEZO.Core.Scripts;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace GALMEZO.Views.Controls
{
    public class RemoveSoundBehavior : Behavior<Button>
    {
        [Category("Galmezo")]
        [DisplayName(nameof(Sound))]
        public SoundFile Sound
        {
            get { return (SoundFile)GetValue(SoundProperty); }
            set { SetValue(SoundProperty, value); }
        }
        public static readonly DependencyProperty SoundProperty = DependencyProperty.Register(nameof(Sound), typeof(SoundFile), typeof(RemoveSoundBehavior), new PropertyMetadata(null));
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
            if (Sound != null)
            {
                // The path and the owning playlist are read before Remove runs, so the save and
                // the delete use values taken while the sound still belonged to the playlist.
                string fileName = Sound.FullPath();
                Playlist pl = Sound.Playlist;
                pl.Remove(Sound);
                // Saving comes before the file delete. The stored playlist therefore stops listing
                // the sound even when no file is deleted because it is absent.
                ConfigurationSettings.Save(pl);
                if (File.Exists(fileName))
                    File.Delete(fileName);
            }
        }
    }
}
