/*
 * Lets the user pick, and optionally mute, the background music of a script through a WPF dialog.
 * The view model scans the script's game-started events for Background-type sound actions to
 * preselect the track and mute state. save writes the choice into the first such action and saves
 * the script. Save is refused with an error dialog while the script is not fully configured, and
 * Cancel reloads the script. Result tells the opener which button closed the page.
 */
using BaseExtentionLibrary;
using BaseExtentionLibrary.Extentions;
using GALMEZO.Core;
using GALMEZO.Core.Devices;
using GALMEZO.Core.Scripts;
using System;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace GALMEZO.Views.Dialogs
{
    /// <summary>
    /// Dialog page to choose the background music of a game.
    /// </summary>
    public partial class BackgroundMusicDialogPage : CustomDialogPage
    {
        public BackgroundMusicDialogPage.BackgroundMusicViewModel viewModel { get; protected set; }
        /// <summary>
        /// True after Save closes the page and false after Cancel; it stays false if the page is
        /// closed any other way.
        /// </summary>
        public bool Result { get; private set; }

        public BackgroundMusicDialogPage(Script script)
        {
            InitializeComponent();
            viewModel = new BackgroundMusicViewModel(script);
            this.DataContext = viewModel;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is saved while the script is unconfigured; an error dialog is shown and this
            // page stays open.
            if (!viewModel.Script.IsFullyConfigured)
            {
                var unconfiguredEvent = viewModel.Script.events.First(p => !p.IsFullyConfigured);
                var toFocus = !unconfiguredEvent.IsSelfConfigured ? unconfiguredEvent : (unconfiguredEvent.actions.First(p => !p.IsFullyConfigured).
                    IsSelfConfigured ? (object)unconfiguredEvent.actions.First(p => !p.IsFullyConfigured).enabledParameters.FirstOrDefault(p => !p.IsFullyConfigured) : unconfiguredEvent.actions.First(p => !p.IsFullyConfigured));
                new ErrorDialogPage(Properties.Resources.scriptNotConfigured).Show();
            }
            else
            {
                viewModel.save();
                Result = true;
                this.Close();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            viewModel.reload();
            Result = false;
            this.Close();
        }

        private void AddEvent_Click(object sender, RoutedEventArgs e)
        {
        }

        private void CopyFrom_Click(object sender, RoutedEventArgs e)
        {
            // The source script comes from the DataContext of the clicked control; the as-casts
            // give null if the sender is not a ContentControl or its DataContext is not a Script.
            Script script = (sender as ContentControl).DataContext as Script;
            viewModel.copyFrom(script);
        }

        /// <summary>
        /// A mutable view over a Script; only selected raises PropertyChanged.
        /// </summary>
        public class BackgroundMusicViewModel : INotifyPropertyChanged
        {
            public Playlist sounds
            {
                get
                {
                    // Looked up on every get: the first playlist whose folder is BackgroundMusic,
                    // or null when none exists.
                    return Playlist.AllPlayLists.Where(p => p.FolderName == "BackgroundMusic").FirstOrDefault();
                }
            }

            private SoundFile _selected;
            public SoundFile selected
            {
                get { return _selected; }
                set
                {
                    _selected = value;
                    this.NotifyPropertyChanged(PropertyChanged, "selected");
                }
            }

            public Script Script { get; set; }
            public CustomEventExecutor[] newEvents { get; protected set; }
            public int TeamsCount { get; set; }
            public int GameMinutes { get; protected set; }
            public int GameSeconds { get; protected set; }
            public int CountdownSeconds { get; protected set; }
            public string Name { get; set; }
            /// <summary>
            /// Choice lists: team counts 1 to 4, minutes and seconds 0 to 59, and a countdown of 0
            /// to 120 seconds.
            /// </summary>
            public int[] TeamNumbers { get; protected set; } = new int[] { 1, 2, 3, 4 };
            public int[] MinutesAndSeconds { get; protected set; } = Enumerable.Range(0, 60).ToArray();
            public int[] SecondsToCountdown { get; protected set; } = Enumerable.Range(0, 121).ToArray();
            public bool Mute { get; set; }

            public BackgroundMusicViewModel(Script script)
            {
                this.Script = script;
                this.TeamsCount = script.teamsCount;
                // Takes roundTime's Minutes and Seconds components, which bind against the 0 to 59
                // list.
                this.GameMinutes = script.roundTime.Minutes;
                this.GameSeconds = script.roundTime.Seconds;
                this.CountdownSeconds = (int)script.timeToStartInSec;
                this.Name = script.name;

                // Any exception during the scan is swallowed, leaving whatever selected and Mute
                // had been set before it.
                try
                {
                    // Every Background-type ActionPlaySound in a GameStartedEventExecutor sets
                    // selected, so with several matches the last one wins; Mute is only ever set
                    // to true here.
                    var teamGameStartEventExecutor = Script.events.Where(t => t is GameStartedEventExecutor);
                    foreach (var i in teamGameStartEventExecutor)
                    {
                        // The typed foreach casts each filtered action to ActionPlaySound.
                        foreach (ActionPlaySound p in i.actions.Where(t => t is ActionPlaySound))
                        {
                            if ((ActionPlaySound.SoundType)p.paramSoundType.paramValue == ActionPlaySound.SoundType.Background)
                            {
                                var q = p.paramSound.paramValue.Name;
                                this.selected = p.paramSound.paramValue;
                                if ((ActionPlaySound.Volume)p.paramVolume.paramValue == ActionPlaySound.Volume.volume0)
                                    Mute = true;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// save
            /// </summary>
            public void save()
            {
                // Without a selection, save does nothing and the script is not saved.
                if (selected != null)
                    foreach (GameStartedEventExecutor teamGameStartEventExecutor in Script.events.Where(t => t is GameStartedEventExecutor).ToArray())
                        foreach (ActionPlaySound action in teamGameStartEventExecutor.actions.Where(t => t is ActionPlaySound))
                        {
                            // Only the first Background action found is updated, because the
                            // method returns after saving, so later matching actions keep their
                            // old sound and volume. If no action matches, the script is not saved.
                            if ((ActionPlaySound.SoundType)action.paramSoundType.paramValue == ActionPlaySound.SoundType.Background)
                            {
                                action.paramSound.paramValue = selected;
                                // Mute maps to volume0 and otherwise to volume70, whatever volume
                                // the action had before.
                                if (Mute)
                                    action.paramVolume.paramValue = ActionPlaySound.Volume.volume0;
                                else
                                    action.paramVolume.paramValue = ActionPlaySound.Volume.volume70;

                                ConfigurationSettings.SaveScript(Script, "");
                                return;
                            }
                        }
            }

            /// <summary>
            /// reload
            /// </summary>
            public void reload()
            {
                // Script is replaced by the instance ReloadScript returns, whereas the AUL
                // dialog's reload ignores that return value.
                Script = ConfigurationSettings.ReloadScript(Script);
            }

            /// <summary>
            /// copy from to
            /// </summary>
            /// <param name="sourceGame"></param>
            public void copyFrom(Script sourceGame)
            {
                // create counters if it's not exists
                foreach (var sourceCounter in sourceGame.Counters)
                    if (Script.Counters.All(c => !c.Name.Equals(sourceCounter.Name)))
                        Script.createCounter(sourceCounter.Name);

                // save rules to xml
                var doc = new XmlDocument();
                // Counters missing by name, compared case-sensitively, are created first. The
                // source's rules are then written into a new Rules root element and read back into
                // Script, with Script itself as the context argument.
                var element = doc.CreateElement("Rules");
                doc.AppendChild(element);
                sourceGame.WriteRules(element);
                // and read to target
                Script.ReadRules(element, Script);
            }
        }
    }
}
