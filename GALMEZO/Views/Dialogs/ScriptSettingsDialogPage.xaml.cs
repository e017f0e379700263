/*
 * Lets the user edit a Script's settings through the nested ScriptSettingsViewModel, which holds
 * copies of the team count, round time, countdown and name. Minute and second changes are pushed
 * into the script at once, once the view model has finished constructing, while the other fields
 * wait for save(). Save first checks that the script is fully configured; if it is not, it scrolls
 * the events canvas to centre the first incomplete item and keeps the dialog open. Otherwise it
 * persists the script and closes with Result true. Cancel asks ConfigurationSettings to reload the
 * script and closes with Result false. Adding an event clones a template executor, and Copy From
 * merges another script's counters and rules.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using BaseExtentionLibrary.Extentions;
using GALMEZO.Core.Devices;
using GALMEZO.Core.Scripts;
using GALMEZO.Views.Pages;
using GALMEZO.Views.Controls;
using DocLibrary;
using static BaseExtentionLibrary.Extentions.INotifyPropertyChangedEx;
using Action = GALMEZO.Core.Scripts.Action;

namespace GALMEZO.Views.Dialogs
{
    public partial class ScriptSettingsDialogPage : CustomDialogPage
    {
        public ScriptSettingsViewModel viewModel { get; protected set; }
        /// <summary>
        /// This hides the base class Result, so a caller reading it through this type sees true
        /// only after a successful save.
        /// </summary>
        public new bool Result { get; private set; }
        public Script Script { get; private set; }

        public ScriptSettingsDialogPage(Script script)
        {
            this.InitializeComponent();
            viewModel = new ScriptSettingsViewModel(script);
            DataContext = this.viewModel;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // The code compares with == false instead of using !, so a null Script skips
            // validation and falls through to save(), which does nothing when Script is null.
            if (viewModel.Script?.IsFullyConfigured == false)
            {
                // The search descends from the first incomplete event. The target is the event
                // itself when its own settings are incomplete, otherwise its first incomplete
                // action. When that action is complete in itself, the target becomes its first
                // incomplete enabled parameter, or null if there is none.
                var @event = viewModel.Script.events.First(p => !p.IsFullyConfigured);
                object target = !@event.IsSelfConfigured ? @event : null;
                if (target == null)
                {
                    Action action = @event.actions.First(p => !p.IsFullyConfigured);
                    if (action.IsSelfConfigured)
                        target = action.enabledParameters.FirstOrDefault(p => !p.IsFullyConfigured);
                    else
                        target = action;
                }

                // An empty rect means there is no position to scroll to.
                var r = scriptEventsCanvas.getRectOf(target);
                if (!r.IsEmpty)
                {
                    // This centres the target in the viewport using the left edge, minus half the
                    // viewport, plus half the target. For example, X=900, width 100 and viewport
                    // 600 give 900-300+50 = 650.
                    scrollViewer.ScrollToHorizontalOffset(r.X - scrollViewer.ActualWidth / 2 + r.Width / 2);
                    scrollViewer.ScrollToVerticalOffset(r.Y - scrollViewer.ActualHeight / 2 + r.Height / 2);
                }
                // Returning here keeps the dialog open until every event, action and parameter is
                // configured.
                return;
            }
            viewModel.save();
            Script = viewModel.Script;
            Result = true;
            Close();
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // The reload is needed because round time, added events and copied rules were written
            // into the script directly while editing.
            viewModel.reload();
            Result = false;
            Close();
        }

        private void AddEvent_Click(object sender, RoutedEventArgs e)
        {
            // The clicked item's DataContext is one of the newEvents templates. A new instance of
            // the same type is built from the template's game and rules, so that type needs a
            // constructor taking those two arguments, and the template stays reusable.
            var @event = (sender as ContentControl).DataContext as CustomEventExecutor;
            @event = Activator.CreateInstance(@event.GetType(), @event.game, @event.rules) as CustomEventExecutor;

            viewModel.Script.addEvents(@event);

            // The add-event popup is closed before the canvas is scrolled to its end.
            this.addEventButton.IsOpen = false;

            scrollViewer.ScrollToEnd();

        }


        private void CopyFrom_Click(object sender, RoutedEventArgs e)
        {
            var script = (sender as ContentControl).DataContext as Script;
            viewModel.copyFrom(script);


        }

        private async void GeometryButton_Click(object sender, RoutedEventArgs e)
        {


        }


        /// <summary>
        /// This class holds editable copies of a script's scalar settings plus one template
        /// executor per event type. Only HotParams, Script, GameMinutes and GameSeconds raise
        /// PropertyChanged.
        /// </summary>
        public class ScriptSettingsViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// It starts as a new Script instance, so it is non-null before any assignment.
            /// </summary>
            IRules hotParams = new Script();
            public IRules HotParams
            {
                get => hotParams;
                set
                {
                    hotParams = value;
                    this.NotifyPropertyChanged(PropertyChanged, nameof(HotParams));
                }
            }

            public int[] TeamNumbers { get; protected set; } = { 1, 2, 3, 4 };


            /// <summary>
            /// These are the values 0 to 59 for the minute and second pickers.
            /// </summary>
            public int[] MinutesAndSeconds { get; protected set; } = Enumerable.Range(0, 60).ToArray();

            /// <summary>
            /// Range(0, 121) yields 121 values, so the countdown picker offers 0 to 120 seconds
            /// inclusive.
            /// </summary>
            public int[] SecondsToCountdown { get; protected set; } = Enumerable.Range(0, 2 * 60 + 1).ToArray();

            Script script;
            public Script Script
            {
                get => script;
                set
                {
                    script = value;
                    this.NotifyPropertyChanged(PropertyChanged, nameof(Script));
                    // IsSaveEnabled and IsButtonEnabled are re-announced because both are derived
                    // from Script.
                    this.NotifyPropertyChanged(PropertyChanged, nameof(IsSaveEnabled));
                    this.NotifyPropertyChanged(PropertyChanged, nameof(IsButtonEnabled));

                }
            }
            public bool IsSaveEnabled => Script != null;
            public bool IsButtonEnabled => Script == null;

            public CustomEventExecutor[] newEvents { get; protected set; }

            public int TeamsCount { get; set; }

            int gameMinutes;
            public int GameMinutes
            {
                get { return gameMinutes; }
                set
                {
                    gameMinutes = value;
                    // This is skipped while the constructor runs. There, seconds are set before
                    // minutes, so writing through would store the new seconds with minutes still
                    // 0.
                    if (!Initialization)
                        SetNewRoundTime(GameMinutes, GameSeconds);
                    this.NotifyPropertyChanged(PropertyChanged, nameof(GameMinutes));
                }
            }

            int gameSeconds;
            public int GameSeconds
            {
                get { return gameSeconds; }
                set
                {
                    gameSeconds = value;
                    if (!Initialization)
                        SetNewRoundTime(GameMinutes, GameSeconds);
                    this.NotifyPropertyChanged(PropertyChanged, nameof(GameSeconds));
                }
            }

            /// <summary>
            /// This writes straight into the script. With minutes and seconds in 0 to 59, the
            /// largest value is 59:59.
            /// </summary>
            void SetNewRoundTime(int minutes, int seconds) => Script.roundTime = new System.TimeSpan(0, minutes, seconds);

            public int CountdownSeconds { get; set; }
            public string Name { get; set; }

            /// <summary>
            /// The field is readonly but still assignable inside the constructor. It is cleared at
            /// the constructor's end, so later minute and second changes write through to the
            /// script.
            /// </summary>
            readonly bool Initialization = true;
            public ScriptSettingsViewModel(Script script)
            {
                this.Script = script;
                this.TeamsCount = script.teamsCount;
                this.GameSeconds = script.roundTime.Seconds;
                // TimeSpan.Minutes is only the minutes component, so a 1:15:00 round time loads as
                // 15 minutes and 0 seconds.
                this.GameMinutes = script.roundTime.Minutes;
                // The int cast truncates any fractional part toward zero.
                this.CountdownSeconds = (int)script.timeToStartInSec;
                this.Name = script.name;

                // Each template is bound to this script as both game and rules. AddEvent_Click
                // clones these templates, and SetScript rebuilds the same list.
                this.newEvents = new CustomEventExecutor[]
                {
                    new PlayerRevivalEventExecutor(script, script),
                    new PlayerShotEventExecutor(script, script),
                    new PlayerRatingChangedEventExecutor(script, script),
                    new PlayerDamagedEventExecutor(script, script),
                    new PlayerHitEventExecutor(script, script),
                    new PlayerDiedEventExecutor(script, script),
                    new PlayerKillEventExecutor(script, script),
                    new CountdownStartedEventExecutor(script, script),
                    new CountdownFinishedEventExecutor(script, script),
                    new GameStartedEventExecutor(script, script),
                    new GameFinishedEventExecutor(script, script),
                    new GameTimeIsUpEventExecutor(script, script),
                    new GameRoundStartedEventExecutor(script, script),
                    new GameRoundFinishedEventExecutor(script, script),
                    new GameLeaderChangedEventExecutor(script, script),
                    new TeamPlayerAddedEventExecutor(script, script),
                    new TeamPlayerRemovedEventExecutor(script, script),
                    new PlayerRemovedFromGameEventExecutor(script, script),
                    new PlayerAddedToGameEventExecutor(script, script),
                    new PlayerHitAulEventExecutor(script, script),
                    new PlayerDestroyAulEventExecutor(script, script),
                    new CounterValueChangedEventExecutor(script, script),
                };
                Initialization = false;
            }

            public void save()
            {
                if (Script != null)
                {
                    // Round time is rebuilt from minutes and seconds here as well, even though
                    // their setters already wrote it, and then the script is persisted.
                    Script.teamsCount = this.TeamsCount;
                    Script.roundTime = new System.TimeSpan(0, this.GameMinutes, this.GameSeconds);
                    Script.timeToStartInSec = this.CountdownSeconds;
                    Script.name = this.Name;
                    ConfigurationSettings.SaveScript(this.Script);
                }
            }
            public void reload() => ConfigurationSettings.ReloadScript(Script);

            public void copyFrom(Script sourceGame)
            {
                // Any source counter whose name is missing here is created before the rules are
                // read in. A counter with the same name is kept rather than duplicated, and the
                // name comparison is case-sensitive.
                foreach (var sourceCounter in sourceGame.Counters)
                    if (Script.Counters.All(c => !c.Name.Equals(sourceCounter.Name)))
                        Script.createCounter(sourceCounter.Name);

                // Rules are copied by writing the source into a "Rules" element of a scratch XML
                // document and then reading that element into this script.
                XmlDocument document = new XmlDocument();
                XmlElement element = document.CreateElement("Rules");
                document.AppendChild(element);
                sourceGame.WriteRules(element);

                Script.ReadRules(element, Script);
            }

            public async Task SetScript(Script script)
            {
                // Only the Script assignment and its PropertyChanged notifications run on a
                // thread-pool thread, and the method resumes on the caller's context afterwards.
                await Task.Run(() => Script = script);
                var roundTime = script.roundTime;
                this.TeamsCount = script.teamsCount;
                // Initialization is false by now, so both assignments write into the new script.
                // Setting seconds first pairs them with the previous minutes, and setting minutes
                // then gives the final value; for example, an old value of 5 and a new time of
                // 2:15 pass through 5:15 and end at 2:15.
                this.GameSeconds = roundTime.Seconds;
                this.GameMinutes = roundTime.Minutes;
                this.CountdownSeconds = (int)script.timeToStartInSec;
                this.Name = script.name;

                // The templates are rebuilt against the new script, with the same list as in the
                // constructor.
                this.newEvents = new CustomEventExecutor[]
                {
                    new PlayerRevivalEventExecutor(script,script),
                    new PlayerShotEventExecutor(script,script),
                    new PlayerRatingChangedEventExecutor(script,script),
                    new PlayerDamagedEventExecutor(script,script),
                    new PlayerHitEventExecutor(script,script),
                    new PlayerDiedEventExecutor(script,script),
                    new PlayerKillEventExecutor(script,script),
                    new CountdownStartedEventExecutor(script,script),
                    new CountdownFinishedEventExecutor(script,script),
                    new GameStartedEventExecutor(script,script),
                    new GameFinishedEventExecutor(script,script),
                    new GameTimeIsUpEventExecutor(script,script),
                    new GameRoundStartedEventExecutor(script,script),
                    new GameRoundFinishedEventExecutor(script,script),
                    new GameLeaderChangedEventExecutor(script,script),
                    new TeamPlayerAddedEventExecutor(script,script),
                    new TeamPlayerRemovedEventExecutor(script,script),
                    new PlayerRemovedFromGameEventExecutor(script,script),
                    new PlayerAddedToGameEventExecutor(script,script),
                    new PlayerHitAulEventExecutor(script,script),
                    new PlayerDestroyAulEventExecutor(script,script),
                    new CounterValueChangedEventExecutor(script,script),
                };
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        }

    }
}
