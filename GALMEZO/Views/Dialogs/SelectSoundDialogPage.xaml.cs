/*
 * Lets the user pick one of the built-in sound resources for a Sound, playing each one as it is
 * selected. On Save it converts the chosen resource and assigns it to the Sound. Embedded
 * resources are extracted to temporary files on demand and cached by name in a static dictionary
 * shared by all instances. Playback keeps one current WaveOutEvent: starting a new sound stops the
 * previous one, and players and readers are disposed when playback stops.
 */
using BaseExtentionLibrary.Extentions;
using GALMEZO.Core;
using GALMEZO.Core.Devices;
using GALMEZO.Core.Sounds;
using GALMEZO.Database;
using GALMEZO.Properties;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace GALMEZO.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for SelectSoundDialogPage.xaml
    /// </summary>
    public partial class SelectSoundDialogPage : CustomDialogPage, INotifyPropertyChanged
    {
        public const string ResourceSoundPlace = "GALMEZO.Resources.Sounds.";
        public static string[] ResourceSounds = { "01-power_up.wav", "02-timer.wav", "03-sonar.wav", "04-blaster.wav", "05-shutdown.wav", "06-hit.wav", "07-bang.wav", "08-ding.wav", "09-autofire.wav", "10-big_gun.wav", "11-grenade.wav", "12-miss.wav", "13-death.wav", "14-gameover_en.wav", "15-start_en.wav", "16-respawn_en.wav" };

        private static Dictionary<string, FileInfo> ResourceSounrsInTmpFolder = new Dictionary<string, FileInfo>();

        /// <summary>
        /// Returns the cached temp file for the resource at index. It extracts the file again
        /// through ConfigurationSettings.saveResourceToTmpFile when it was never extracted or its
        /// file no longer exists. An index outside ResourceSounds throws.
        /// </summary>
        public static FileInfo GetResourceSoundTmpFile(int index)
        {
            var resourceSound = ResourceSounds[index];
            FileInfo result = null;
            if (ResourceSounrsInTmpFolder.ContainsKey(resourceSound))
            {
                result = ResourceSounrsInTmpFolder[resourceSound];
                if (!result.Exists)
                {
                    result = null;
                }
            }
            if (result == null)
            {
                result = new FileInfo(ConfigurationSettings.saveResourceToTmpFile(ResourceSoundPlace + ResourceSounds[index]));
                ResourceSounrsInTmpFolder[resourceSound] = result;
            }

            return result;
        }


        /// <summary>
        /// Declared with new because the base class already has a member of this name; this class
        /// raises its notifications through this event.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        public string[] sounds => ResourceSounds;
        private int _selectedIndex;

        public int selectedIndex
        {
            get => _selectedIndex;
            set
            {
                _selectedIndex = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(selectedIndex));
            }
        }

        public Sound sound { get; protected set; }

        public SelectSoundDialogPage(Sound sound)
        {
            InitializeComponent();
            this.sound = sound;
            // IndexOf gives -1 when the sound's file name is not one of the resource names, which
            // leaves nothing selected.
            selectedIndex = Array.IndexOf(sounds, sound.UserFileName);
            DataContext = this;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            if (selectedIndex != -1)
            {
                var file = SoundsPage.ConvertSound(GetResourceSoundTmpFile(selectedIndex));
                sound.UserFileName = sounds[selectedIndex];
                // FileInfo is set to null when the converted file does not exist. With no
                // selection, the sound is left unchanged.
                sound.FileInfo = File.Exists(file.FullName) ? file : null;
            }

            Close();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private WaveOutEvent _wavePlayer;

        public void Play()
        {
            // Stopping the old player raises its PlaybackStopped, whose handlers dispose it and
            // its reader.
            _wavePlayer?.Stop();
            _wavePlayer = new WaveOutEvent();
            var reader = new MediaFoundationReader(GetResourceSoundTmpFile(selectedIndex).FullName);
            _wavePlayer.Init(reader);
            _wavePlayer.PlaybackStopped += WavePlayerOnPlaybackStopped;
            _wavePlayer.PlaybackStopped += (s, a) => reader.Dispose();
            _wavePlayer.Play();
        }

        private void WavePlayerOnPlaybackStopped(object sender, StoppedEventArgs stoppedEventArgs)
        {
            try
            {
                var player = sender as WaveOutEvent;

                player.PlaybackStopped -= WavePlayerOnPlaybackStopped;
                player.Dispose();
                // The field is cleared only if it still points to this player, because an old
                // player's stop event can arrive after Play has already assigned a new one.
                if (_wavePlayer == player)
                {
                    _wavePlayer = null;
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Play();
        }
    }
}
