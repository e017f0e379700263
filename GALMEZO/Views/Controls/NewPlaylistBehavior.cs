/*
 * Creates a new playlist on each button click, named from PlayListName and given a new GUID as its
 * folder name. The playlist is saved through ConfigurationSettings and then appended to
 * Playlist.AllPlayLists. Each click makes a separate playlist even when the name repeats, because
 * only the GUID differs.
 */
using GALMEZO.Core.Scripts;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace GALMEZO.Views.Controls
{
    public class NewPlaylistBehavior : Behavior<Button>
    {
        public static readonly DependencyProperty PlayListNameProperty =
            DependencyProperty.Register(nameof(PlayListName), typeof(string), typeof(NewPlaylistBehavior), new PropertyMetadata(null));

        [Category("Galmezo"), DisplayName("PlayListName")]
        public string PlayListName
        {
            get { return (string)GetValue(PlayListNameProperty); }
            set { SetValue(PlayListNameProperty, value); }
        }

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
            Playlist playlist = new Playlist();
            // The GUID keeps each playlist's folder name distinct even when display names are
            // equal.
            playlist.FolderName = Guid.NewGuid().ToString();
            playlist.Name = PlayListName;
            ConfigurationSettings.Save(playlist);
            Playlist.AllPlayLists.Add(playlist);
        }
    }
}
