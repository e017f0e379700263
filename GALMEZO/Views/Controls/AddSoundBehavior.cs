/*
 * Lets a button import sound files into the bound playlist. A click opens a multi-select file
 * dialog, and each chosen file is added to the playlist as a SoundFile and copied under a new
 * unique name. After all files are handled, the playlist is saved through ConfigurationSettings;
 * cancelling the dialog changes nothing.
 */
using GALMEZO.Core.Scripts;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using FileDialog = System.Windows.Forms.OpenFileDialog;
using DialogResult = System.Windows.Forms.DialogResult;
using System.IO;

namespace GALMEZO.Views.Controls
{
    public class AddSoundBehavior : Behavior<Button>
    {
        public static readonly DependencyProperty PlaylistProperty =
            DependencyProperty.Register(nameof(Playlist), typeof(Playlist), typeof(AddSoundBehavior), new PropertyMetadata(null));

        [Category("Galmezo"), DisplayName("Playlist")]
        public Playlist Playlist
        {
            get { return (Playlist)GetValue(PlaylistProperty); }
            set { SetValue(PlaylistProperty, value); }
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
            FileDialog fileDialog = new FileDialog();
            fileDialog.Multiselect = true;
            fileDialog.CheckFileExists = true;
            fileDialog.ShowReadOnly = false;
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                foreach (string f in fileDialog.FileNames)
                {
                    // The display name keeps the original file name, while the stored file name is
                    // a fresh GUID plus the original extension. A chosen song.mp3 is therefore
                    // stored as <guid>.mp3, and two imports with the same name get different
                    // stored names.
                    SoundFile soundFile = new SoundFile();
                    soundFile.Name = Path.GetFileName(f);
                    soundFile.FileName = string.Format("{0}{1}", Guid.NewGuid().ToString(), Path.GetExtension(f));
                    Playlist.Add(soundFile);
                    // The copy goes to the path that FullPath reports for the entry just created
                    // and added.
                    File.Copy(f, soundFile.FullPath());
                }
                ConfigurationSettings.Save(Playlist);
            }
        }
    }
}
