/*
 * Deletes a whole playlist when its button is clicked. The playlist is taken out of AllPlayLists,
 * the file of each of its sounds is deleted from disk if present, and ConfigurationSettings.Remove
 * is called for it last. Nothing happens when no Playlist is bound.
 */
using GALMEZO.Core.Scripts;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace GALMEZO.Views.Controls
{
    public class RemovePlaylistBehavior : Behavior<Button>
    {
        [Category("Galmezo")]
        [DisplayName(nameof(Playlist))]
        public Playlist Playlist
        {
            get { return (Playlist)GetValue(PlaylistProperty); }
            set { SetValue(PlaylistProperty, value); }
        }
        public static readonly DependencyProperty PlaylistProperty = DependencyProperty.Register(nameof(Playlist), typeof(Playlist), typeof(RemovePlaylistBehavior), new PropertyMetadata(null));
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
            if (Playlist != null)
            {
                Playlist.AllPlayLists.Remove(Playlist);
                // The playlist object is still iterated after leaving AllPlayLists, so its sound
                // entries stay available for locating their files.
                foreach (SoundFile soundFile in Playlist)
                {
                    // Checking existence first skips files that are already gone, so a playlist
                    // whose files are partly missing can still be removed.
                    if (File.Exists(soundFile.FullPath()))
                        File.Delete(soundFile.FullPath());
                }
                ConfigurationSettings.Remove(Playlist);
            }
        }
    }
}
