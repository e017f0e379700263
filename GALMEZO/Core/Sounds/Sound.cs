/*
 * Describes one sound clip that can be tied to a game event, and plays its file as raw 8-bit mono
 * audio at 14000 samples per second through NAudio. Property setters raise change notifications so
 * that bound views and the owning SoundList follow edits. A static field holds the instance
 * playing now, so starting any sound first stops the previous one. The PlaybackStopped handler
 * then disposes that player and its file stream and clears the playing state.
 */
using System.ComponentModel;
using System.IO;
using BaseExtentionLibrary;
using BaseExtentionLibrary.Extentions;
using NAudio.Wave;

namespace GALMEZO.Core.Sounds
{
    public class Sound : INotifyPropertyChanged
    {
        /// <summary>
        /// Values run from 0 in declaration order. SoundList writes them as 16-bit codes into the
        /// device sound table, so reordering or inserting members changes what devices receive.
        /// </summary>
        public enum EventType : ushort
        {
            NoRadioSignal,
            StartGame,
            FinishGame,
            RevivalPlayer,
            DeathPlayer,
            Shot,
            DamagedPlayer,
            Countdown,
            RoundStart,
            RoundFinish,
            Custom,
            Background,
        }

        #region Properties

        public EventType TypeOfEvent
        {
            get => typeOfEvent;
            set
            {
                typeOfEvent = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(TypeOfEvent));
            }
        }

        /// <summary>
        /// Custom is the default because SoundList lets any number of Custom sounds coexist, while
        /// it keeps every other type for a single sound when one is added.
        /// </summary>
        private EventType typeOfEvent = EventType.Custom;

        public int Number
        {
            get => number;
            set
            {
                number = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(Number));
            }
        }

        private int number = 1;

        public string Name
        {
            get => name;
            set
            {
                name = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(Name));
            }
        }

        private string name = string.Empty;

        public FileInfo FileInfo
        {
            get => fileInfo;
            set
            {
                fileInfo = value;
                // Playback reads the file as 14000 one-byte samples per second, so the byte length
                // over 14000 gives seconds. For example, 42000 bytes gives 3.0, and a null file
                // gives 0.
                Duration = (value?.Length ?? 0) / (double)14000;
                this.NotifyPropertyChanged(PropertyChanged, nameof(FileInfo), nameof(Duration));
            }
        }

        private FileInfo fileInfo;

        public string UserFileName
        {
            get => userFileName;
            set
            {
                userFileName = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(UserFileName));
            }
        }

        private string userFileName = string.Empty;

        public double Duration { get; protected set; }

        #endregion Properties

        #region Interface INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Interface INotifyPropertyChanged

        #region Player

        /// <summary>
        /// Shared by all instances: the sound whose player was started last. It is cleared only
        /// when that player reports it has stopped.
        /// </summary>
        private static Sound playing;

        private WaveOut _wavePlayer;

        public bool isPlaying
        {
            get => _isPlaying;
            set
            {
                _isPlaying = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(isPlaying));
            }
        }

        private bool _isPlaying;

        public void Stop()
        {
            try
            {
                // Stops whichever sound is playing, which need not be this one. isPlaying turns
                // false later, when the PlaybackStopped handler runs.
                playing?._wavePlayer.Stop();
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }// void Stop

        public void Play()
        {
            try
            {
                playing?._wavePlayer.Stop();

                // A null or missing file ends the call quietly, after the previous sound has
                // already been stopped.
                if (!FileInfo?.Exists ?? true)
                {
                    return;
                }

                var stream = FileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.Read);

                _wavePlayer = new WaveOut() ;
                _wavePlayer.PlaybackStopped += WavePlayerOnPlaybackStopped;
                // The file stream stays open for the whole playback and is closed only when
                // playback stops.
                _wavePlayer.PlaybackStopped += (s, a) => stream.Dispose();
                // Files carry no header, so this format must match the divisor used for Duration
                // in the FileInfo setter.
                var waveFormat = new NAudio.Wave.WaveFormat(14000, 8, 1);

                var waveStream = new RawSourceWaveStream(stream, waveFormat);

                _wavePlayer.Init(waveStream);
                _wavePlayer.Play();

                playing = this;
                isPlaying = true;
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        } // void Play

        private void WavePlayerOnPlaybackStopped(object sender, StoppedEventArgs stoppedEventArgs)
        {
            try
            {
                var player = (WaveOut)sender;
                player.PlaybackStopped -= WavePlayerOnPlaybackStopped;
                player.Dispose();
                // A player from an earlier Play of this same sound is only disposed here, because
                // the state now belongs to the newer player.
                if (player != _wavePlayer)
                {
                    return;
                }

                _wavePlayer = null;

                // Another sound may have started since then, so the shared field is cleared only
                // if it still points to this one.
                if (playing == this)
                {
                    playing = null;
                }

                isPlaying = false;
            }
            catch
            {
            }
        }// void WavePlayerOnPlaybackStopped

        #endregion Player
    }
}
