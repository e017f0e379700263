/*
 * Plays a chosen sound file through NAudio at a chosen volume, as either a one-off event sound or
 * a background sound. executeAsync gives each background run its own linked cancellation source.
 * executeActionAsync then cancels whatever background sound was playing before and records the new
 * source in a static field, so at most one background sound set up this way plays at a time.
 * SoundPlayer drives the playback and returns a task that completes when playback ends, the file
 * is missing or the token is cancelled.
 */
using NAudio.Dsp;
using NAudio.Gui;
using NAudio.Wave;
using DataLibrary;
using Newtonsoft.Json;
using ScriptLibrary;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ConstrainedExecution;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using GALMEZO.Core.Devices;
using BaseExtentionLibrary;

namespace GALMEZO.Core.Scripts
{
    public class ActionPlaySound : ActionNoTargetCustom
    {
        /// <summary>
        /// Background sounds replace one another through the shared static source; Event sounds are
        /// not tracked and can overlap.
        /// </summary>
        public enum SoundType
        {
            Background,
            Event
        }
        /// <summary>
        /// Each member's byte value equals its percentage, from 0 to 100, which is why the cast and
        /// division by 100 give the player gain.
        /// </summary>
        public enum Volume : byte
        {
            volume0,
            volume1,
            volume2,
            volume3,
            volume4,
            volume5,
            volume6,
            volume7,
            volume8,
            volume9,
            volume10,
            volume11,
            volume12,
            volume13,
            volume14,
            volume15,
            volume16,
            volume17,
            volume18,
            volume19,
            volume20,
            volume21,
            volume22,
            volume23,
            volume24,
            volume25,
            volume26,
            volume27,
            volume28,
            volume29,
            volume30,
            volume31,
            volume32,
            volume33,
            volume34,
            volume35,
            volume36,
            volume37,
            volume38,
            volume39,
            volume40,
            volume41,
            volume42,
            volume43,
            volume44,
            volume45,
            volume46,
            volume47,
            volume48,
            volume49,
            volume50,
            volume51,
            volume52,
            volume53,
            volume54,
            volume55,
            volume56,
            volume57,
            volume58,
            volume59,
            volume60,
            volume61,
            volume62,
            volume63,
            volume64,
            volume65,
            volume66,
            volume67,
            volume68,
            volume69,
            volume70,
            volume71,
            volume72,
            volume73,
            volume74,
            volume75,
            volume76,
            volume77,
            volume78,
            volume79,
            volume80,
            volume81,
            volume82,
            volume83,
            volume84,
            volume85,
            volume86,
            volume87,
            volume88,
            volume89,
            volume90,
            volume91,
            volume92,
            volume93,
            volume94,
            volume95,
            volume96,
            volume97,
            volume98,
            volume99,
            volume100
        }
        public ParameterEnum<SoundType> paramSoundType => parameters["paramSoundType"] as ParameterEnum<SoundType>;

        public ParameterEnum<Volume> paramVolume => parameters["paramVolume"] as ParameterEnum<Volume>;

        public ParameterSoundFile paramSound => parameters["paramSound"] as ParameterSoundFile;

        public ActionPlaySound(CustomEventExecutor eventExecutor) : base(eventExecutor)
        {
        }
        protected override void initializeParams()
        {
            try
            {
                parameters.Add("paramSoundType", new ParameterEnum<SoundType>(this, true) { paramValue = SoundType.Event });
                // The volume parameter is registered with false as its second argument, unlike the
                // other two parameters.
                parameters.Add("paramVolume", new ParameterEnum<Volume>(this, false) { paramValue = Volume.volume100 });
                parameters.Add("paramSound", new ParameterSoundFile(this, true));
            }
            catch { xLog.LogMethod(this); throw; }
        }
        /// <summary>
        /// For a Background sound, this wraps the caller's token in a new linked source before
        /// delegating, so the sound can be stopped either by the caller or by a later background
        /// sound.
        /// </summary>
        public override Task executeAsync(Dictionary<string, object> inputs, CancellationToken cancellationToken)
        {
            try
            {
                if (paramSoundType.paramValue == SoundType.Background)
                {
                    // The source is stored per instance, so executeActionAsync can compare it with
                    // the static active one.
                    innerBackgroundCTS = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                    cancellationToken = innerBackgroundCTS.Token;
                }
                return base.executeAsync(inputs, cancellationToken);
            }
            catch { xLog.LogMethod(this); throw; }
        }
        /// <summary>
        /// Read on every Play call, so a change affects only sounds started afterwards.
        /// </summary>
        public static int AudioDeviceNumber { get; set; } = 0;
        /// <summary>
        /// Shared by all instances; it holds the source of the background sound that is currently
        /// active.
        /// </summary>
        private static CancellationTokenSource backgroundCancellationTokenSource = null;

        private CancellationTokenSource innerBackgroundCTS;
        protected override Task executeActionAsync(Dictionary<string, object> inputs, CancellationToken cancellationToken)
        {
            try
            {
                // This branch runs only when this run's source is not already the active one. The
                // previous background sound is cancelled first, which stops its player through the
                // registered callback, and then this run takes its place.
                if (paramSoundType.paramValue == SoundType.Background && backgroundCancellationTokenSource != innerBackgroundCTS)
                {
                    backgroundCancellationTokenSource?.Cancel();
                    backgroundCancellationTokenSource = innerBackgroundCTS;
                    cancellationToken = backgroundCancellationTokenSource.Token;
                }
                if (paramSound.paramValue != null)
                {
                    return new SoundPlayer(
                      paramSound.paramValue.FullPath(), cancellationToken)
                    {
                        Volume = ((byte)paramVolume.paramValue) / 100f
                    }.Play();
                }
                // With no sound file chosen, the action finishes at once with a completed task.
                return Task.FromResult(true);
            }
            catch { xLog.LogMethod(this); throw; }
        }
        /// <summary>
        /// Wraps one NAudio output for one file. Play starts playback, the stopped handler disposes
        /// the device and either replays or completes, and the one TaskCompletionSource is reused
        /// across repeats and completed only once.
        /// </summary>
        public class SoundPlayer
        {
            public string FileName { get; protected set; }
            public WaveOutEvent WaveOut { get; protected set; }
            /// <summary>
            /// Counts down on each stop. At 1 the sound plays once; 0 or less never reaches 0 after
            /// the decrement, so playback repeats until cancellation.
            /// </summary>
            public int RepeatTimes { get; set; } = 1;

            public CancellationToken? CancellationToken { get; protected set; }
            public float Volume { get; set; } = 1;
            /// <summary>
            /// Completes with true when playback is over, so callers awaiting Play wait for the
            /// whole sound, including repeats.
            /// </summary>
            protected TaskCompletionSource<bool> TaskCompletionSource { get; private set; } = new TaskCompletionSource<bool>();
            public SoundPlayer(string fileName, CancellationToken? cancellationToken = null)
            {
                try
                {
                    FileName = fileName;
                    CancellationToken = cancellationToken;
                    // Cancellation stops the current output device, which raises PlaybackStopped;
                    // the handler then sees the cancelled token and completes the task.
                    cancellationToken?.Register(() =>
                    {
                        WaveOut?.Stop();
                    });
                }
                catch { xLog.LogMethod(this); throw; }
            }
            public Task Play()
            {
                try
                {
                    // A missing file completes the task immediately instead of failing.
                    if (!File.Exists(FileName))
                    {
                        TaskCompletionSource.TrySetResult(true);
                        return TaskCompletionSource.Task;
                    }
                    WaveOut = new WaveOutEvent();
                    WaveOut.DeviceNumber = AudioDeviceNumber;
                    var wave = new WaveChannel32(new MediaFoundationReader(FileName))
                    {
                        Volume = Volume,
                        PadWithZeroes = false
                    };
                    // The current channel is also published to
                    // ConfigurationSettings.waveChannel32.
                    ConfigurationSettings.waveChannel32 = wave;
                    WaveOut.Init(wave);
                    // Two handlers are attached: the first disposes the channel and reader, and
                    // the second updates the repeat count and completes or restarts playback.
                    WaveOut.PlaybackStopped += (s, a) => wave.Dispose();
                    WaveOut.PlaybackStopped += WavePlayerOnPlaybackStopped;
                    WaveOut.Play();
                    return TaskCompletionSource.Task;
                }
                catch { xLog.LogMethod(this); throw; }
            }

            /// <summary>
            /// Runs after each playback stop, whether the file ended or Stop was called. It clears
            /// WaveOut before disposing the device, so the cancellation callback no longer reaches
            /// a disposed player.
            /// </summary>
            private void WavePlayerOnPlaybackStopped(object sender, StoppedEventArgs stoppedEventArgs)
            {
                try
                {
                    var thisPlayer = sender as WaveOutEvent;
                    WaveOut = null;
                    thisPlayer.Dispose();
                    RepeatTimes--;
                    // Completion wins over a replay when the token is cancelled, even if repeats
                    // remain.
                    if (RepeatTimes == 0 || CancellationToken?.IsCancellationRequested == true)
                    {
                        TaskCompletionSource.TrySetResult(true);
                        return;
                    }
                    // Resets negative counts to 0, so the next decrement gives -1 again and the
                    // loop keeps replaying.
                    if (RepeatTimes < 0) RepeatTimes = 0;
                    // Exceptions in this handler are logged but not rethrown, since it runs as an
                    // event callback.
                    Play();
                }
                catch { xLog.LogMethod(this); }
            }
        }

    }
}
