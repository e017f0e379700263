/*
 * Script holds one game scenario: its teams, game sets, counters, event executors and timing
 * settings, and it drives a game from start to stop. startAsync checks the AULs, numbers the
 * devices and waits for them to reach game mode. It then writes their settings, records the game
 * in the database, runs the countdown and starts a 1 ms dispatcher timer that counts roundTime
 * down. stopAsync ranks the players, returns state to ssIdle and cancels the shared token once its
 * stop tasks and a 10 second delay finish. The state property gates behavior: player, team and
 * counter callbacks run executors only while ssPlaying, and entering ssConfiguring snapshots the
 * countdown and round length, which ssIdle restores. Write and Read persist the scenario as XML,
 * and moveDevice and shuffle move devices between the unmanaged pool and the teams.
 */
using GALMEZO.Core.Commands;
using GALMEZO.Core.Devices;
using GALMEZO.Core.Sounds;
using GALMEZO.Database;
using GALMEZO.Views.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using BaseExtentionLibrary;
using BaseExtentionLibrary.Extentions;
using static GALMEZO.Core.Commands.EventsCommand;

namespace GALMEZO.Core.Scripts
{
    public class Script : IRules, INotifyPropertyChanged, IConfiguredInfo
    {
        #region Private variables
        /// <summary>
        /// Game sets not placed in any team; the constructor seeds it with every game set of core,
        /// and moveDevice takes devices out of it and puts them back in ID order.
        /// </summary>
        private ImmutableArray<GameSet> _unmanagedGameSets;
        /// <summary>
        /// Game sets taking part in the current game, rebuilt from the teams' devices by
        /// prepareGameSets at each start and extended by devices added to a team during countdown
        /// or play.
        /// </summary>
        private ImmutableArray<GameSet> _gameSets;
        /// <summary>
        /// Backing field for state; its default is the first enum member, ssLoadingSettings, until
        /// doRead sets ssIdle.
        /// </summary>
        private ScriptState _state;
        private bool _technical;
        private bool _random;
        /// <summary>
        /// name is the text for the current locale, while nameru and nameen hold both languages;
        /// Write stores name back into whichever of the two matches the locale.
        /// </summary>
        private string _name, _nameen, _nameru;
        private int _order;

        /// <summary>
        /// In each pair the first field holds the current-locale text and the second the other
        /// language; Write and doRead swap the XML slots by locale to keep that mapping.
        /// </summary>
        private string _shortInfo, _shortInfoOtherLanguage;
        private string _fullInfo, _fullInfoOtherLanguage;
        private string _optionsInfo, _optionsInfoOtherLanguage;

        private double _cost;
        /// <summary>
        /// Countdown length in seconds; startCountdownAsync decrements it once per second and
        /// onStateChanged restores it from _savedTimeToStart when state returns to ssIdle.
        /// </summary>
        private long _timeToStartInSec;
        /// <summary>
        /// Remaining round time while playing; RoundTimerCallback rewrites it on each tick from
        /// _savedRoundTime and the elapsed wall-clock time.
        /// </summary>
        private TimeSpan _roundTime;
        private bool _isPopularScenario;

        private int repeatTimes = 1000;

        #endregion

        #region Constructor
        /// <summary>
        /// Every scenario gets exactly four Team objects bound to this script, and teamsCount only
        /// limits how many of them teamsUsed exposes. The unmanaged pool starts as the full game
        /// set list of core, so a new script sees every device as unassigned.
        /// </summary>
        public Script()
        {
            try
            {
                unmanagedGameSets = core.gameSets;

                var teams = ImmutableArray.CreateBuilder<Team>();
                for(int i = 0; i < 4; i++)
                    teams.Add(new Team(this));
                this.teams = teams.ToImmutable();
            }
            catch(Exception exc)
            {
                // Logs the failing method and rethrows the same exception; most methods below use
                // this same wrapper.
                xLog.LogMethod(this);throw;
            }
        }

        /// <summary>
        /// Builds a detached copy for statistics. Teams and game sets are cloned first, but their
        /// clones still refer to the original objects, so the two loops below look up the matching
        /// clones by game set ID and team number and relink them. The copy first gets four fresh
        /// teams from its constructor, which are then replaced by the clones.
        /// </summary>
        public Script CloneAsStatistic()
        {
            Script r = new Script();

            List<Team> clonedTeams = new List<Team>();
            for(int i = 0; i < teams.Length; i++)
                clonedTeams.Add(teams[i].CloneAsStatistic(r));

            List<GameSet> clonedGameSets = new List<GameSet>();
            for(int i = 0; i < gameSets.Length; i++)
                clonedGameSets.Add(gameSets[i].CloneAsStatistic(r));

            // Relinks each cloned team's selected device and leader to the cloned game sets; a
            // reference with no clone of the same ID becomes null through FirstOrDefault.
            for(int i = 0; i < teams.Length; i++)
            {
                GameSet selectedDevice = clonedTeams[i].SelectedDevice == null ? null : 
                    clonedGameSets.FirstOrDefault(s => s.ID == clonedTeams[i].SelectedDevice.ID);
                GameSet teamLeader = clonedTeams[i].leader == null ? null : 
                    clonedGameSets.FirstOrDefault(s => s.ID == clonedTeams[i].leader.ID);
                clonedTeams[i].SetClonedGameSets(clonedGameSets, selectedDevice, teamLeader);
            }

            // Indexes clonedGameSets with the same i as gameSets, since the clones were added in
            // the original order.
            for(int i = 0; i < gameSets.Length; i++)
            {
                Team team = clonedGameSets[i].team == null ? null : 
                    clonedTeams.FirstOrDefault(t => t.teamNumber == clonedGameSets[i].team.teamNumber);
                Team defaultTeam = clonedGameSets[i].defaultTeam == null ? null : 
                    clonedTeams.FirstOrDefault(t => t.teamNumber == clonedGameSets[i].defaultTeam.teamNumber);
                clonedGameSets[i].SetClonedTeam(team, defaultTeam);
            }

            r._cost = _cost;
            // Counters, dynamics and events are not carried into the clone.
            r._counters = default(ImmutableArray<Counter>);
            r._dynamics = default(ImmutableArray<Parameter>);
            r._events = default(ImmutableArray<CustomEventExecutor>);
            r._fullInfo = _fullInfo;
            r._fullInfoOtherLanguage = _fullInfoOtherLanguage;
            r.gameInDb = gameInDb;
            r._gameSets = ImmutableArray.ToImmutableArray(clonedGameSets);
            r.IsCorrupted = IsCorrupted;
            r._isPopularScenario = _isPopularScenario;
            r.lastFinish = lastFinish;
            r.lastStarted = lastStarted;
            // The overall leader and team leader are matched to the clones by ID or team number;
            // with no match they stay null.
            if(_leader != null)
                r._leader = clonedGameSets.FirstOrDefault(s => s.ID == _leader.ID);
            r._name = _name;
            r._nameen = _nameen;
            r._nameru = _nameru;
            r._optionsInfo = _optionsInfo;
            r._optionsInfoOtherLanguage = _optionsInfoOtherLanguage;
            r._order = _order;
            r._penalty = _penalty;
            r._random = _random;
            r._roundTime = _roundTime;
            r._savedRoundTime = _savedRoundTime;
            r._savedTimeToStart = _savedTimeToStart;
            r._shortInfo = _shortInfo;
            r._shortInfoOtherLanguage = _shortInfoOtherLanguage;
            r._state = _state;
            if(_teamLeader != null)
                r._teamLeader = clonedTeams.FirstOrDefault(t => t.teamNumber == _teamLeader.teamNumber);
            // Assigned to the backing field rather than the teams setter, so the clone does not
            // subscribe to the cloned teams' events and raises no change notification.
            r._teams = ImmutableArray.ToImmutableArray(clonedTeams);
            r._teamsCount = _teamsCount;
            r._technical = _technical;
            r._timeToStartInSec = _timeToStartInSec;

            return r;
        }
        #endregion

        #region startAsync and stopAsync

        #region Запуск асинхронный

        /// <summary>
        /// запускает сценарий и возвращает сообщения об ошибках. если сценарий запустился успешно, то возвращает null
        /// </summary>
        /// <param name="dialog"></param>
        /// <param name="isCanceled"></param>
        /// <returns></returns>
        public async Task<string> startAsync(ProgressDialogPage dialog, Func<bool> isCanceled)
        {
            // The inner try turns cancellation and other failures into a stop, plus an error
            // string for non-cancellation failures. The outer catch only logs and rethrows what
            // escapes, such as a failure inside stopAsync.
            try
            {
                bool doStop = false;
                string ErrorMessage = null;
                try
                {
                    // Cleared first so that a stop after an early failure does not write a finish
                    // event for a previous game's record.
                    gameInDb = null;

                    // A fresh token source for each start; stopAsync cancels this one only after
                    // its stop work finishes, and PauseAsync, ResumeAsync and the device writes
                    // use its token.
                    cancellationTokenSource = new CancellationTokenSource();
                    // Entering ssConfiguring makes onStateChanged snapshot timeToStartInSec and
                    // roundTime, which count down during the game and are restored when state
                    // returns to ssIdle.
                    state = ScriptState.ssConfiguring;

                    //все AUL'ы должны быть определены к моменту старта
                    foreach(AULInGame auln in teams.SelectMany(t => t.AULs))
                    {
                        // An early return here leaves doStop false, so stopAsync is not called,
                        // but the finally still closes the dialog. The message names the first AUL
                        // found without a serial number or without a device.
                        if(auln.AulSerialNumber == null)
                            return string.Format(Properties.Resources.scriptStartErrorAulNotSelected, auln.Name);
                        if(auln.Aul == null)
                            return string.Format(Properties.Resources.scriptStartErrorAulNotFound, auln.Name);
                    }

                    // Counters are zeroed while state is ssConfiguring, so Counter_ValueChanged
                    // ignores these changes and no counter executors run.
                    foreach(var v in Counters)
                        v.set(0);

                    foreach(Team t in teams)
                    {
                        t.Tag = 0;
                        foreach(AULInGame a in t.AULs)
                            a.Tag = 0;
                    }
                    foreach(GameSet d in core.gameSets)
                        d.Tag = 0;

                    // The fields are cleared directly, bypassing the leader setter, so no
                    // GameLeaderChanged executors run for the reset; both names are then notified
                    // by hand.
                    _leader = null;
                    _teamLeader = null;
                    this.NotifyPropertyChanged(PropertyChanged, "leader", "teamLeader");

                    // Stored for throwExceptionIfCanceled, which each later phase, the device wait
                    // loop and executeActionsAsync poll.
                    this.isCanceled = isCanceled;

                    // Order matters: prepareGameSets builds gameSets and assigns player IDs before
                    // the devices are awaited, configured and started. onStart runs after the
                    // devices are in game mode and before their settings are written.
                    prepareGameSets();
                    CheckForRandom();
                    await WaitForScriptOnDevicesAsync(gameSets, dialog.updateProgress);
                    throwExceptionIfCanceled();
                    onStart();
                    await configDevicesAsync(gameSets, dialog.updateProgress);
                    throwExceptionIfCanceled();
                    state = ScriptState.ssCountdown;
                    // Progress is set to full here because the dialog closes next and the
                    // countdown runs outside it.
                    dialog.updateProgress(1, 1, Properties.Resources.scriptStartCountdown);
                    throwExceptionIfCanceled();
                    dialog.Close();

                    //база данных
                    {
                        // The game, one TeamInfo per team (all four, not only teamsUsed) and one
                        // Player per game set are saved in one transaction. Each Player links to
                        // d.team.teamInfo, so d.team must be one of teams for the info set just
                        // above to be used.
                        GameStartedEvent startedGameEvent = new GameStartedEvent();
                        // Duration is stored in whole seconds; the cast truncates, e.g. a round of
                        // 90.5 s is stored as 90.
                        gameInDb = new Game { Name = name, Cost = Cost, Duration = (int)roundTime.TotalSeconds, StartEvent = startedGameEvent };
                        foreach(Team t in teams)
                        {
                            t.teamInfo = new TeamInfo { Number = t.teamNumber, Name = t.Name };
                            gameInDb.Teams.Add(t.teamInfo);
                        }
                        foreach(GameSet d in gameSets)
                        {
                            d.Player = new Player { SerialNumber = "0", GamesetId = d.ID, Team = d.team.teamInfo, Name = d.playerName };
                            gameInDb.Players.Add(d.Player);
                        }
                        await DatabaseContext.BeginTransactionAndSaveAsync(db => db.Games.Add(gameInDb));
                    }

                    // Executors run before the C# event at countdown start, while at countdown
                    // finish the executors also run first and the event follows.
                    this.executeEvents<CountdownStartedEventExecutor>();
                    CountdownStartedEvent?.Invoke(this);
                    await startCountdownAsync(gameSets);
                    this.executeEvents<CountdownFinishedEventExecutor>();
                    CountdownFinishedEvent?.Invoke(this);
                    throwExceptionIfCanceled();
                    // A stopAsync during the countdown sets ssIdle, which ends startCountdownAsync
                    // early; this check turns that into cancellation so the start command is never
                    // sent.
                    if(state != ScriptState.ssCountdown) throw new OperationCanceledException();
                    // ssRunning covers sending the start command. ssPlaying is set only after
                    // every startNewGameAsync task completes, so player, team and counter
                    // callbacks begin running executors from then on.
                    state = ScriptState.ssRunning;
                    await sendStartGameAsync(gameSets);
                    GameStartedEvent?.Invoke(this);
                    this.executeEvents<GameStartedEventExecutor>();
                    state = ScriptState.ssPlaying;
                    // startRoundTime anchors the round clock; RoundTimerCallback subtracts the
                    // elapsed time from _savedRoundTime, not from the live roundTime.
                    startRoundTime = DateTime.Now;
                    lastStarted = DateTime.Now;
                    // 10000 ticks is 1 ms, so the timer fires as often as the application
                    // dispatcher allows at Send priority, on the dispatcher thread.
                    roundTimer = new DispatcherTimer(DispatcherPriority.Send, Application.Current.Dispatcher)
                    {
                        Interval = new TimeSpan(10000)
                    };
                    roundTimer.Tick += RoundTimerCallback;
                    roundTimer.Start();
                }
                catch(OperationCanceledException)
                {
                    // Cancellation from isCanceled or from the countdown check stops the game
                    // without an error message, so the method returns null.
                    doStop = true;
                }
                catch(Exception exc)
                {
                    // Any other failure also stops the game and returns the formatted message to
                    // the caller.
                    doStop = true;
                    xLog.LogException(exc, string.Format(Properties.Resources.logSoundListUpdateError, exc.Message));
                    ErrorMessage = string.Format(Properties.Resources.logSoundListUpdateError, exc.Message);
                }
                finally
                {
                    dialog.Close();
                }
                // stopAsync runs after the dialog is closed; if the failure came before the
                // database record existed, gameInDb is null and no finish event is written.
                if(doStop)
                {
                    await stopAsync();
                }
                return ErrorMessage;
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        #endregion

        /// <summary>
        /// When random is set, finds the first sound action in a game-started executor whose
        /// paramSoundType equals its default value. It sets that action's sound to a random entry
        /// from the playlist whose folder is BackgroundMusic. It returns after this first match
        /// whether the playlist is missing, the pick succeeds or it throws, so at most one action
        /// changes.
        /// </summary>
        private void CheckForRandom()
        {
            if(random)
            {
                foreach(GameStartedEventExecutor evt in events.Where(t => t is GameStartedEventExecutor))
                {
                    foreach(ActionPlaySound action in evt.actions.Where(t => t is ActionPlaySound))
                    {
                        if(action.paramSoundType.paramValue == default)
                        {
                            try
                            {
                                Playlist playlist = Playlist.AllPlayLists.FirstOrDefault(p => p.FolderName.Equals("BackgroundMusic"));
                                if(playlist != null)
                                    action.paramSound.paramValue = playlist[new Random().Next(0, playlist.Count())];
                                return;
                            }
                            catch(Exception)
                            {
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the shared wave channel volume to 0 before stopping; any error from the audio
        /// library is ignored so that stopping continues.
        /// </summary>
        private void MuteWaveChannelVolume()
        {
            if(ConfigurationSettings.waveChannel32 != null)
            {
                try
                {
                    ConfigurationSettings.waveChannel32.Volume = 0f;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Sends stopRoundAsync to all game sets at once and waits for every task. The token check
        /// before each send stops queuing once stopAsync has cancelled the source; before any start
        /// the token is default and never cancelled.
        /// </summary>
        public async Task PauseAsync()
        {
            List<Task> tasks = new List<Task>();
            foreach(GameSet d in gameSets)
            {
                cancellationToken.ThrowIfCancellationRequested();
                tasks.Add(d.stopRoundAsync(1, cancellationToken));
            }
            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Same pattern as PauseAsync, using startRoundAsync.
        /// </summary>
        public async Task ResumeAsync()
        {
            List<Task> tasks = new List<Task>();
            foreach(GameSet d in gameSets)
            {
                cancellationToken.ThrowIfCancellationRequested();
                tasks.Add(d.startRoundAsync(1, cancellationToken));
            }
            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Mutes audio, writes a finish event if a game was recorded, stops the round timer, runs
        /// the finish executors, ranks the players and returns state to ssIdle. The token source
        /// captured at entry is cancelled only after all collected tasks complete, including a
        /// fixed 10 second delay, so device commands that use the token keep working for at least
        /// that long.
        /// </summary>
        public async Task stopAsync()
        {
            try
            {
                MuteWaveChannelVolume();
                // Captured at entry so that, if a new startAsync replaces cancellationTokenSource
                // before the stop tasks finish, the cancel still hits the source of the game being
                // stopped.
                var ctsToCancel = cancellationTokenSource;

                List<Task> stop = new List<Task>();
                // gameInDb is null when startAsync failed or returned before its database step, so
                // no finish event is written then.
                if(gameInDb != null)
                {
                    var finishedGameEvent = new GameFinishedEvent();
                    stop.Add(DatabaseContext.BeginTransactionAndSaveAsync(db => gameInDb.FinishEvent = finishedGameEvent));
                }
                try
                {
                    roundTimer?.Stop();
                }
                catch
                {
                    //pass
                }
                roundTimer = null;
                // onGameFinished raises GameFinishedEvent synchronously, and its executor task
                // joins the ones awaited below.
                stop.Add(onGameFinished());
                lastFinish = DateTime.Now;
                {//вычисляем рейтинг игрока
                    // Places run 1, 2, 3 and so on in descending rating, and equal ratings get
                    // consecutive places in gameSets order because OrderByDescending is stable.
                    // E.g. ratings 5, 9, 5 give places 2, 1, 3.
                    int lastRating = 1;
                    foreach(var gs in gameSets.OrderByDescending(g => g.rating))
                    {
                        gs.playerState = GameSet.PlayerState.Normal;//делаем милыми всех
                        gs.placeByRating = lastRating;
                        lastRating++;
                    }
                }
                foreach(Team t in teams)
                    t.orderByRating();

                // Leaving a game state for ssIdle makes onStateChanged restore timeToStartInSec
                // and roundTime from the values saved at start. It also stops the counter, team
                // and player callbacks from running executors.
                state = ScriptState.ssIdle;
                stop.Add(core.onGameStopAsync());
                // The fixed delay keeps the token uncancelled for 10 seconds after stop begins.
                stop.Add(Task.Delay(10000));

                foreach(GameSet d in teams.SelectMany(t => t.devices))
                {
                    d.settings = null;//что бы при последующих отправках вообще ничего не отправлялось
                }

                // ContinueWith runs the cancel whether the stop tasks succeed or fail. What is
                // awaited is the continuation task, so a fault in the stop tasks does not surface
                // from this await.
                await Task.WhenAll(stop).ContinueWith(t => ctsToCancel.Cancel());
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }
        #endregion

        #region Сценарий

        /// <summary>
        /// Snapshots taken by onStateChanged on entering ssConfiguring; the round timer counts down
        /// from _savedRoundTime, and the return to ssIdle writes both back.
        /// </summary>
        private long _savedTimeToStart;
        private TimeSpan _savedRoundTime;

        /// <summary>
        /// Добавляем дополнительные команды для AUL. Стартовый ID который будут иметь AUL.
        /// </summary>
        public const byte AUL_START_ID = 56;
        /// <summary>
        /// Set by startAsync and read by throwExceptionIfCanceled; it is separate from
        /// cancellationToken.
        /// </summary>
        private Func<bool> isCanceled;
        private GameSet _leader;
        /// <summary>
        /// Raises a change notification on every assignment; moveDevice replaces it under
        /// _unmanagedGameSetsLock.
        /// </summary>
        public ImmutableArray<GameSet> unmanagedGameSets
        {
            get => _unmanagedGameSets;
            private set
            {
                _unmanagedGameSets = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(unmanagedGameSets));
            }
        }

        /// <summary>
        /// Serializes moveDevice's read-modify-write of unmanagedGameSets.
        /// </summary>
        private object _unmanagedGameSetsLock = new object();

        public ImmutableArray<GameSet> gameSets
        {
            get => _gameSets;
            private set
            {
                _gameSets = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(gameSets));
            }
        }

        /// <summary>
        /// The setter asks onStateChanged first, so the snapshot or restore of times happens while
        /// _state still holds the old value. Assigning the current state again does nothing and
        /// raises no notification.
        /// </summary>
        public ScriptState state
        {
            get => _state;
            set
            {
                if(onStateChanged(_state, value))
                {
                    _state = value;
                    this.NotifyPropertyChanged(PropertyChanged, nameof(state));
                }
            }
        }

        /// <summary>
        /// Found by GetOneMinuteLeftSoundAction; the roundTime setter rewrites their delay
        /// parameters to the round length minus 60 and minus 20 seconds.
        /// </summary>
        private ActionPlaySound OneMinuteLeftAction { get; set; }
        private ActionPlaySound TwentySecondsLeftAction { get; set; }

        #region Parameters

        private ImmutableArray<Parameter> _dynamics = ImmutableArray<Parameter>.Empty;

        #region Dynamics

        /// <summary>
        /// Динамические параметры!!!
        /// </summary>
        public ImmutableArray<Parameter> Dynamics
        {
            get => _dynamics;
            set
            {
                _dynamics = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(Dynamics));
            }
        }
        #endregion

        /// <summary>
        /// Also notifies GroupName and GroupSortIndex, which GetGroup derives partly from this
        /// flag.
        /// </summary>
        public bool technical
        {
            get => _technical;
            set
            {
                _technical = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(technical), nameof(GroupName), nameof(GroupSortIndex));
            }
        }
		public bool random
		{
			get => _random;
			set
			{
				_random = value;
				this.NotifyPropertyChanged(PropertyChanged, nameof(random));
			}
		}

		public string name
		{
			get => _name;
			set
			{
				_name = value;
				this.NotifyPropertyChanged(PropertyChanged, nameof(name));
			}
		}

		public string nameen
		{
			get => _nameen;
			set
			{
				_nameen = value;
				this.NotifyPropertyChanged(PropertyChanged, nameof(nameen));
			}
		}

		public string nameru
		{
			get => _nameru;
			set
			{
				_nameru = value;
				this.NotifyPropertyChanged(PropertyChanged, nameof(nameru));
			}
		}

        public int Order
        {
            get => _order;
            set
            {
	            _order = value;
	            this.NotifyPropertyChanged(PropertyChanged, nameof(Order));
            }
        }

        /// <summary>
        /// A new script starts with 12; doRead falls back to 10 when the attribute is missing or
        /// malformed.
        /// </summary>
        private int _penalty = 12;
        public int Penalty
        {
            get => _penalty;
            set
            {
                _penalty = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(Penalty));
            }
        }

        public string ShortInfo
        {
            get => _shortInfo;
            set
            {
                _shortInfo = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(ShortInfo));
            }
        }

        public string ShortInfoOtherLanguage
        {
            get => _shortInfoOtherLanguage;
            set
            {
                _shortInfoOtherLanguage = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(ShortInfoOtherLanguage));
            }
        }

        public string FullInfo
        {
            get => _fullInfo;
            set
            {
                _fullInfo = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(FullInfo));
            }
        }

        public string FullInfoOtherLanguage
        {
            get => _fullInfoOtherLanguage;
            set
            {
                _fullInfoOtherLanguage = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(FullInfoOtherLanguage));
            }
        }

        public string OptionsInfo
        {
            get => _optionsInfo;
            set
            {
                _optionsInfo = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(OptionsInfo));
            }
        }

        public string OptionsInfoOtherLanguage
        {
            get => _optionsInfoOtherLanguage;
            set
            {
                _optionsInfoOtherLanguage = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(OptionsInfoOtherLanguage));
            }
        }
        /// <summary>
        /// Every assignment saves the scenario through ConfigurationSettings.SaveScript, which is
        /// why doRead writes _cost directly.
        /// </summary>
        public double Cost
        {
            get => _cost;
            set
            {
                _cost = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(Cost));

                //сохраняет сценарий
                ConfigurationSettings.SaveScript(this);
            }
        }

        public long timeToStartInSec
        {
            get => _timeToStartInSec;
            set
            {
                _timeToStartInSec = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(timeToStartInSec));
            }
        }

        /// <summary>
        /// Besides storing the value, moves the one-minute and twenty-second sound delays. E.g. 300
        /// s gives 240 and 280; 50 s gives 0 for the first, while the second adds 40 to the
        /// unclamped -10 and gets 30. The twenty-second action is updated only when the one-minute
        /// action exists. Saving happens only in ssIdle, so the per-tick updates during a game
        /// write no files.
        /// </summary>
        public TimeSpan roundTime
        {
            get => _roundTime;
            set
            {
                _roundTime = value;

                if(OneMinuteLeftAction != null)
                {
                    int seconds = (int)_roundTime.TotalSeconds - 60;
                    OneMinuteLeftAction.paramDelay.paramValue = seconds > 0 ? seconds : 0;

                    if(TwentySecondsLeftAction != null)
                    {
                        seconds += 40;
                        TwentySecondsLeftAction.paramDelay.paramValue = seconds > 0 ? seconds : 0;
                    }
                }

                if(state == ScriptState.ssIdle)
                {
                    //сохраняет сценарий
                    ConfigurationSettings.SaveScript(this);
                }
                this.NotifyPropertyChanged(PropertyChanged, nameof(roundTime), nameof(roundTimeProgress));
            }
        }

        /// <summary>
        /// Scans game-started executors for sound actions whose sound name contains either file
        /// name and keeps references to them. With several matches the last one wins, and no match
        /// leaves the previous reference in place.
        /// </summary>
        public void GetOneMinuteLeftSoundAction()
        {
            foreach(GameStartedEventExecutor evt in events.Where(x => x is GameStartedEventExecutor))
            {
                foreach(ActionPlaySound action in evt.actions.Where(x => x is ActionPlaySound))
                {
                    //если это звук "Осталась 1му минута"
                    if(action.paramSound.paramValue?.Name?.Contains("one_minut_remaining.wav") == true)
                    {
                        OneMinuteLeftAction = action;
                    }
                    //если это звук "Игра идет к концу 20секунд"
                    else if(action.paramSound.paramValue?.Name?.Contains("gametime_coming_to_end.wav") == true)
                    {
                        TwentySecondsLeftAction = action;
                    }
                }
            }
        }

        /// <summary>
        /// Percentage of the round already elapsed, reported only while ssPlaying. E.g. 600 s saved
        /// with 450 s remaining gives 150 / 600 * 100 = 25; every other state reports 0.
        /// </summary>
        public double roundTimeProgress
        {
            get
            {
                if(state == ScriptState.ssPlaying)
                    return (_savedRoundTime - roundTime).TotalMilliseconds / _savedRoundTime.TotalMilliseconds * 100;
                return 0;
            }
        }

        /// <summary>
        /// Both values are passed unchanged to writeHardwareSettingsAsync in configDevicesAsync.
        /// </summary>
        public byte vibroPattern => 0b10101010;
        public byte firePattern => 0b10101010;

        /// <summary>
        /// Also notifies teamsUsed and the group properties, which are computed from the count.
        /// </summary>
        public int teamsCount
        {
            get => _teamsCount;
            set
            {
                _teamsCount = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(teamsCount), nameof(teamsUsed), nameof(GroupName), nameof(GroupSortIndex));
            }
        }

        public bool IsPopularScenario
        {
            get => _isPopularScenario;
            set
            {
                _isPopularScenario = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(IsPopularScenario), nameof(GroupName), nameof(GroupSortIndex));
            }
        }

        public string GroupName => GetGroup()?.Name;
        public int GroupSortIndex => GetGroup()?.SortIndex ?? 0;

        /// <summary>
        /// Popular takes precedence over technical, and only scenarios that are neither are grouped
        /// by their team count.
        /// </summary>
        private ScriptGroup GetGroup()
        {
            if(IsPopularScenario)
            {
                return ScriptGroup.Popular;
            }

            if(technical)
            {
                return ScriptGroup.Templates;
            }

            return ScriptGroup.ByTeams(teamsCount);
        }

        private ImmutableArray<Team> _teams = ImmutableArray<Team>.Empty;
        /// <summary>
        /// A new script uses the first two of its four teams.
        /// </summary>
        private int _teamsCount = 2;

        /// <summary>
        /// Команды, где первая - синие, вторая - красные, и т.д.
        /// </summary>
        public ImmutableArray<Team> teams
        {
            get => _teams;
            // Each assignment subscribes this script to the new teams' add, remove and
            // devices-added events.
            protected set
            {
                _teams = value;
                SubscribeToEventsInTeams(value);
                this.NotifyPropertyChanged(PropertyChanged, nameof(teams), nameof(teamsUsed));
            }
        }

        /// <summary>
        /// The first teamsCount of the four teams; a count above the array length yields all of
        /// them.
        /// </summary>
        public ImmutableArray<Team> teamsUsed => teams.Take(teamsCount).ToImmutableArray();

        public ImmutableArray<AULInGame> AllAulInGame => teams.SelectMany(t => t.AULs).ToImmutableArray();

        /// <summary>
        /// Guards the read-modify-write of Counters in createCounter and removeCounter.
        /// </summary>
        private object _countersChangeLocker = new object();
        private ImmutableArray<Counter> _counters = ImmutableArray<Counter>.Empty;

        public ImmutableArray<Counter> Counters
        {
            get => _counters;
            set
            {
                _counters = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(Counters));
            }
        }

        #region Countersters

        public event Counter.ValueChangedEventHandler CounterValueChangedEvent;

        #endregion

        #endregion

        #region Helper properties

        /// <summary>
        /// The core property
        /// </summary>
        public Core core => Core.Instance;

        protected CancellationTokenSource cancellationTokenSource { get; set; }

        /// <summary>
        /// Before any start there is no source, and a default token is returned, which is never
        /// cancelled.
        /// </summary>
        public CancellationToken cancellationToken => cancellationTokenSource == null ? default(CancellationToken) : cancellationTokenSource.Token;

        #endregion

        #region Public functions

        /// <summary>
        /// Creates a counter owned by this script and subscribes Counter_ValueChanged so that its
        /// changes can run executors during play. It then appends the counter to Counters under the
        /// lock.
        /// </summary>
        public Counter createCounter(string name)
        {
            try
            {
                lock(_countersChangeLocker)
                {
                    var counter = new Counter(name, this);
                    counter.ValueChangedEvent += Counter_ValueChanged;
                    Counters = Counters.Add(counter);
                    return counter;
                }
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        /// <summary>
        /// Unsubscribes before removal, so a removed counter no longer triggers executors.
        /// </summary>
        public void removeCounter(Counter counter)
        {
            try
            {
                lock(_countersChangeLocker)
                {
                    counter.ValueChangedEvent -= Counter_ValueChanged;
                    Counters = Counters.Remove(counter);
                }
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Записывает данный scenario в XML элемент.
        /// </summary>
        /// <param name="element"></param>
        public void Write(XmlElement element)
        {
            // roundTime and Cost use the invariant culture so that the file reads back with a
            // decimal point under any locale. roundTime is written in seconds, e.g. 90.5.
            try
            {
                element.SetAttribute("random", random.ToString());
                element.SetAttribute("technical", technical.ToString());

                // Both names are written first, then name overwrites the slot of the current
                // locale, so edits to name are saved under nameru or nameen.
                element.SetAttribute("nameru", nameru);
                element.SetAttribute("nameen", nameen);
                string locale = ConfigurationSettings.Locale();
                if(locale == "ru") element.SetAttribute("nameru", name);
                else element.SetAttribute("nameen", name);

                element.SetAttribute("SERIALIZATION_VERSION", SERIALIZATION_VERSION.ToString());
                element.SetAttribute("timeToStartInSec", timeToStartInSec.ToString());
                element.SetAttribute("roundTime", roundTime.TotalSeconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
                element.SetAttribute("teamsCount", teamsCount.ToString());
                element.SetAttribute(nameof(Cost), Cost.ToString(System.Globalization.CultureInfo.InvariantCulture));
                element.SetAttribute(nameof(Order), Order.ToString());
                element.SetAttribute(nameof(Penalty), Penalty.ToString());
                element.SetAttribute(nameof(IsPopularScenario), IsPopularScenario.ToString());

                // Under ru the current-locale fields go to the -ru elements and the other-language
                // fields to the plain ones; under any other locale the reverse. doRead applies the
                // same mapping back.
                var information = element.OwnerDocument.CreateElement("Information");
                element.AppendChild(information);
                XmlElement pr = element.OwnerDocument.CreateElement("Short");
                pr.InnerText = locale == "ru" ? ShortInfoOtherLanguage : ShortInfo;
                information.AppendChild(pr);
                pr = element.OwnerDocument.CreateElement("Full");
                pr.InnerText = locale == "ru" ? FullInfoOtherLanguage : FullInfo;
                information.AppendChild(pr);
                pr = element.OwnerDocument.CreateElement("Options");
                pr.InnerText = locale == "ru" ? OptionsInfoOtherLanguage : OptionsInfo;
                information.AppendChild(pr);

                pr = element.OwnerDocument.CreateElement("Short-ru");
                pr.InnerText = locale == "ru" ? ShortInfo : ShortInfoOtherLanguage;
                information.AppendChild(pr);
                pr = element.OwnerDocument.CreateElement("Full-ru");
                pr.InnerText = locale == "ru" ? FullInfo : FullInfoOtherLanguage;
                information.AppendChild(pr);
                pr = element.OwnerDocument.CreateElement("Options-ru");
                pr.InnerText = locale == "ru" ? OptionsInfo : OptionsInfoOtherLanguage;
                information.AppendChild(pr);

                var counters = element.OwnerDocument.CreateElement("Counters");
                element.AppendChild(counters);

                // Only counter names are saved; values start again from 0 when the scenario
                // starts.
                foreach(var c in Counters)
                {
                    var counter = element.OwnerDocument.CreateElement("Counter");
                    counters.AppendChild(counter);
                    counter.SetAttribute("Name", c.Name);
                }
                XmlElement teams = element.OwnerDocument.CreateElement("Teams");
                element.AppendChild(teams);

                // All four teams are written, not only teamsUsed, each into its own Team child
                // element.
                foreach(Team t in this.teams)
                {
                    XmlElement team = element.OwnerDocument.CreateElement("Team");
                    teams.AppendChild(team);
                    t.Write(team);
                }

                // WriteRules fills the Rules element, and doRead hands the same element to
                // ReadRules.
                var rules = element.OwnerDocument.CreateElement("Rules");
                element.AppendChild(rules);
                this.WriteRules(rules);
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        public bool IsCorrupted { get; protected set; }
        /// <summary>
        /// Читает данный scenario из XML элемента.
        /// </summary>
        /// <param name="element"></param>
        public void Read(XmlElement element, string filePath)
        {
            // Any exception from doRead is swallowed here and only marks the script as corrupted.
            // The script keeps whatever fields were read before the failure.
            try
            {
                try
                {
                    doRead(element, filePath);
                }
                catch
                {
                    IsCorrupted = true;
                }
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        /// <summary>
        /// Parses the attributes in a fixed order. The version, random, technical,
        /// timeToStartInSec, roundTime and teamsCount attributes are required, and a missing or
        /// malformed one throws, which Read turns into IsCorrupted. Order, Penalty and
        /// IsPopularScenario fall back to defaults instead.
        /// </summary>
        protected void doRead(XmlElement element, string filePath)
        {
            try
            {
                string locale = ConfigurationSettings.Locale();

                var version = double.Parse(element.GetAttribute("SERIALIZATION_VERSION"), System.Globalization.CultureInfo.InvariantCulture);

                random = bool.Parse(element.GetAttribute("random"));
                technical = bool.Parse(element.GetAttribute("technical"));
                nameru = element.GetAttribute("nameru");
                nameen = element.GetAttribute("nameen");
                // name takes the text for the current locale, the reverse of what Write does.
                if(locale == "ru") name = nameru;
                else name = nameen;
                timeToStartInSec = long.Parse(element.GetAttribute("timeToStartInSec"));
                // The attribute is in seconds and 1e7 ticks make a second, e.g. 90.5 becomes
                // 905,000,000 ticks. While state is still ssLoadingSettings the roundTime setter
                // does not save.
                roundTime = new TimeSpan((long)(1e7 * double.Parse(element.GetAttribute("roundTime"), System.Globalization.CultureInfo.InvariantCulture)));

                teamsCount = int.Parse(element.GetAttribute(nameof(teamsCount)));

                try
                {
                    // Stored in the field; a missing attribute makes int.Parse throw, and the
                    // order then becomes int.MaxValue.
                    _order = int.Parse(element.GetAttribute(nameof(Order)));
                }
                catch(Exception)
                {
                    _order = int.MaxValue;
                }

                try
                {
                    Penalty = int.Parse(element.GetAttribute(nameof(Penalty)));
                }
                catch(Exception)
                {
                    Penalty = 10;
                }

                try
                {
                    IsPopularScenario = bool.Parse(element.GetAttribute(nameof(IsPopularScenario)));
                }
                catch(Exception)
                {
                    // Without the attribute, the file name is looked up in
                    // ConfigurationSettings.DefaultScriptsByPopular, and names not listed there
                    // are not popular.
                    string fileName = Path.GetFileName(filePath);
                    IsPopularScenario = ConfigurationSettings.DefaultScriptsByPopular.ContainsKey(fileName)
                        ? ConfigurationSettings.DefaultScriptsByPopular[fileName]
                        : false;
                }

                // Written to the field to avoid the Cost setter, which would save the scenario
                // during loading; when the attribute is absent the current cost stays.
                if(element.HasAttribute(nameof(Cost)))
                {
                    _cost = double.Parse(element.GetAttribute(nameof(Cost)), System.Globalization.CultureInfo.InvariantCulture);
                }

                foreach(XmlElement node in element)
                {
                    switch(node.Name)
                    {
                        // Team elements fill teams by position; more elements than the four teams
                        // throws, which Read reports as corrupted.
                        case "Teams":
                            int i = 0;
                            foreach(XmlElement team in node)
                                teams[i++].Read(team);
                            break;
                        case "Counters":
                            // Each saved name creates a new counter, so reading into a script that
                            // already has counters appends to them.
                            foreach(XmlElement counter in node)
                                createCounter(counter.GetAttribute("Name"));
                            break;
                        case "Rules":
                            this.ReadRules(node, this);
                            break;
                        case "Information":
                            // Mirrors Write: under ru the plain elements go to the OtherLanguage
                            // fields and the -ru elements to the main ones; under any other locale
                            // the reverse.
                            foreach(XmlElement infonode in node)
                            {
                                if(infonode.Name == "Short")
                                {
                                    if(locale == "ru") ShortInfoOtherLanguage = infonode.InnerText;
                                    else ShortInfo = infonode.InnerText;
                                }
                                else if(infonode.Name == "Full")
                                {
                                    if(locale == "ru") FullInfoOtherLanguage = infonode.InnerText;
                                    else FullInfo = infonode.InnerText;
                                }
                                else if(infonode.Name == "Options")
                                {
                                    if(locale == "ru") OptionsInfoOtherLanguage = infonode.InnerText;
                                    else OptionsInfo = infonode.InnerText;
                                }
                                else if(infonode.Name == "Short-ru")
                                {
                                    if(locale == "ru") ShortInfo = infonode.InnerText;
                                    else ShortInfoOtherLanguage = infonode.InnerText;
                                }
                                else if(infonode.Name == "Full-ru")
                                {
                                    if(locale == "ru") FullInfo = infonode.InnerText;
                                    else FullInfoOtherLanguage = infonode.InnerText;
                                }
                                else if(infonode.Name == "Options-ru")
                                {
                                    if(locale == "ru") OptionsInfo = infonode.InnerText;
                                    else OptionsInfoOtherLanguage = infonode.InnerText;
                                }
                            }
                            break;
                    }
                }
                // Team display names are chosen by locale only after all teams are read.
                foreach(Team t in teams)
                    t.Name = locale == "ru" ? t.Nameru : t.Nameen;
                // A move from ssLoadingSettings to ssIdle skips the restore in onStateChanged, so
                // the times just loaded are kept.
                state = ScriptState.ssIdle;
            }
            catch(Exception exc)
            {
                xLog.LogMethod(this);throw;
            }
        }

        /// <summary>
        /// Connects each team's add, remove and devices-added events to this script's handlers.
        /// </summary>
        protected void SubscribeToEventsInTeams(IEnumerable<Team> teams)
        {
            try
            {
                foreach(Team team in teams)
                {
                    team.GameSetAdded += Team_GameSetAdded;
                    team.GameSetRemoved += Team_GameSetRemoved;
                    team.DevicesAddedEvent += team_DevicesAddedEvent;
                }
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }
        public DateTime lastStarted { get; set; }

        public DateTime lastFinish { get; set; }
        #endregion

        /// <summary>
        /// Called by the state setter before _state changes; returning false cancels the
        /// assignment. Entering ssConfiguring saves the countdown and round length. Returning to
        /// ssIdle from anything but ssLoadingSettings writes them back through their setters. The
        /// roundTime setter does not save then, because _state still holds the old, non-idle value.
        /// </summary>
        protected bool onStateChanged(ScriptState oldState, ScriptState newState)
        {
            try
            {
                if(oldState == newState) return false;
                if(newState == ScriptState.ssConfiguring)
                {
                    _savedTimeToStart = timeToStartInSec;
                    _savedRoundTime = roundTime;
                }
                else if(newState == ScriptState.ssIdle && oldState != ScriptState.ssLoadingSettings)
                {
                    timeToStartInSec = _savedTimeToStart;
                    roundTime = _savedRoundTime;
                }
                return true;
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        /// <summary>
        /// Handles devices added to a team during countdown or play, and does nothing in other
        /// states. Devices already in gameSets are skipped. The rest get Player records saved with
        /// the current game, then IDs and a place in gameSets under idInitializerLocker. They are
        /// then awaited, configured and started like in startAsync, without progress reporting.
        /// </summary>
        private async void team_DevicesAddedEvent(Team team, IEnumerable<GameSet> gameSets)
        {
            try
            {
                if(state == ScriptState.ssPlaying || state == ScriptState.ssCountdown)
                {
                    GameSet[] devs = gameSets.Where(d => !this.gameSets.Contains(d)).ToArray();
                    if(devs.Length > 0)
                    {
                        foreach(GameSet d in devs)
                        {
                            d.Player = new Player
                            {
                                SerialNumber = "0",
                                GamesetId = d.ID,
                                Name = d.playerName,
                                Team = d.team.teamInfo
                            };
                        }
                        // Uses gameInDb from the current start, which the database step creates
                        // before the countdown begins.
                        await DatabaseContext.BeginTransactionAndSaveAsync(db =>
                        {
                            foreach(GameSet d in devs)
                            {
                                gameInDb.Players.Add(d.Player);
                            }
                        });
                        // The lock keeps two concurrent additions from picking the same free ID or
                        // losing one of the appends to gameSets.
                        lock(idInitializerLocker)
                        {
                            setIDs(team, devs);
                            this.gameSets = this.gameSets.AddRange(devs);
                        }
                        // Progress callbacks here are empty lambdas, while cancellation still goes
                        // through the isCanceled delegate from the last startAsync.
                        await WaitForScriptOnDevicesAsync(devs, new Action<double, double, string>((d1, d2, d3) => { }));
                        await configDevicesAsync(devs, new Action<double, double, string>((d1, d2, d3) => { }));
                        await sendStartGameAsync(devs);
                    }
                }
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        //вынесен в отдельную функцию, так как новые устройства(не запущенные в старт) так же требуется настроить
        public async Task RestartGamesetsAsync(IEnumerable<GameSet> gameSets)
        {
            // Runs the same wait, configure and start steps as startAsync for the given game sets,
            // without reassigning IDs or adding them to gameSets.
            try
            {
                await WaitForScriptOnDevicesAsync(gameSets, new Action<double, double, string>((d1, d2, d3) => { }));
                await configDevicesAsync(gameSets, new Action<double, double, string>((d1, d2, d3) => { }));
                await sendStartGameAsync(gameSets);
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        public void RemoveGameSet(GameSet gameSet)
        {
            try
            {
                // Removes the game set by reference from gameSets only; team membership is not
                // changed here.
                this.gameSets = this._gameSets.Remove(gameSet);
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        /// <summary>
        /// Distributes switched-on unassigned devices round robin over the first teamsCount teams,
        /// in the order left by Shuffle. E.g. 5 devices and 2 teams give teams[0] three devices and
        /// teams[1] two. Devices that are off stay in the pool.
        /// </summary>
        public void shuffle()
        {
            try
            {
                // A list is built so that Shuffle can reorder it in place while moveDevice
                // replaces unmanagedGameSets with new arrays during the loop.
                var devices = this.unmanagedGameSets.Where(d => d.isOn).ToList();
                devices.Shuffle();

                int i = 0;
                foreach(GameSet device in devices)
                {
                    moveDevice(device, null, teams[(i++) % teamsCount]);
                }
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        /// <summary>
        /// A null sourceTeam means the device comes from the unmanaged pool, and a null
        /// receiverTeam sends it back there, sorted by ID. Player-added and player-removed
        /// executors are requested only for moves into or out of the pool, and they run only while
        /// playing. core is given the full list of devices on teams after every move.
        /// </summary>
        public void moveDevice(GameSet device, Team sourceTeam, Team receiverTeam)
        {
            try
            {
                var isAddedtoGame = false;
                var isRemovedFromGame = false;
                if(sourceTeam == null)
                {
                    lock(_unmanagedGameSetsLock)
                    {
                        unmanagedGameSets = unmanagedGameSets.Remove(device);
                        isAddedtoGame = true;
                    }
                }
                else
                {
                    sourceTeam.RemoveGameSet(device);
                }
                // There are no braces: the lock block is the whole then-branch, and the else pairs
                // with this if.
                if(receiverTeam == null)
                    lock(_unmanagedGameSetsLock)
                    {
                        unmanagedGameSets = unmanagedGameSets.Add(device).OrderBy(g => g.ID).ToImmutableArray();
                        device.MoveToTeam(null);
                        isRemovedFromGame = true;
                    }
                else
                    receiverTeam.AddGameSet(device);

                // onPlayerAddedToGame gets the receiving team and onPlayerRemovedFromGame the
                // source team. With both teams null, the device leaves and rejoins the pool and
                // both handlers run.
                if(isAddedtoGame)
                    onPlayerAddedToGame(receiverTeam, device);
                if(isRemovedFromGame)
                    onPlayerRemovedFromGame(sourceTeam, device);

                var isAddedToTeam = (receiverTeam != null);
                var gameSetsOnTeams = teams.SelectMany(t => t.devices).ToList();
                core.GameSetsNumberChanged(gameSetsOnTeams, isAddedToTeam);
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        /// <summary>
        /// Set by startAsync's database step and cleared at the start of each run; stopAsync and
        /// team_DevicesAddedEvent rely on it.
        /// </summary>
        public Game gameInDb { get; private set; }

        /// <summary>
        /// Builds gameSets from the teams' devices in team order and numbers everything. Game sets
        /// get IDs from 0, damaging AULs continue the count, and the other AULs start at
        /// AUL_START_ID. E.g. 3 game sets and 2 damaging AULs give 0 to 2 and 3 to 4, and two
        /// non-damaging AULs get 56 and 57. It also clears replacement flags and tags on every
        /// known game set, and the team ratings.
        /// </summary>
        protected void prepareGameSets()
        {
            try
            {
                foreach(GameSet d in core.gameSets)
                {
                    d.isReplacement = false;
                    d.Tag = 0;
                }
                var builder = ImmutableArray.CreateBuilder<GameSet>();
                foreach(Team t in teams)
                {
                    t.Tag = 0;
                    t.rating = 0;
                    builder.AddRange(t.devices);
                }
                gameSets = builder.ToImmutable();

                // A byte counter; player IDs follow the order in which gameSets holds the devices.
                byte currentId = 0;

                foreach(GameSet d in this.gameSets)
                {
                    d.currentPlayerId = currentId;
                    currentId++;
                }

                foreach(AULInGame a in teams.SelectMany(t => t.AULs).Where(t => t.CanMakeDamage))
                {
                    a.Tag = 0;
                    a.ID = currentId;
                    currentId++;
                }

                currentId = AUL_START_ID;

                foreach(AULInGame a in teams.SelectMany(t => t.AULs).Where(t => !t.CanMakeDamage))
                {
                    a.Tag = 0;
                    a.ID = currentId;
                    currentId++;
                }
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        private object idInitializerLocker = new object();
        /// <summary>
        /// Moves each new game set into the team and gives it the lowest ID below AUL_START_ID that
        /// no current game set or AUL uses. E.g. with 0, 1, 3 and 56 in use, the first new device
        /// gets 2 and the next 4. When all of 0 to 55 are taken, the device keeps its previous
        /// currentPlayerId.
        /// </summary>
        protected virtual void setIDs(Team team, IEnumerable<GameSet> gameSets)
        {
            try
            {
                var usedIds = _gameSets.Select(g => g.currentPlayerId).Concat(teams.SelectMany(t => t.AULs).Select(a => a.ID)).ToList();
                foreach(GameSet d in gameSets)
                {
                    d.MoveToTeam(team);
                    for(byte i = 0; i < AUL_START_ID; i++)
                    {
                        if(!usedIds.Contains(i))
                        {
                            d.currentPlayerId = i;
                            usedIds.Add(i);
                            break;
                        }
                    }
                }
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        protected async Task WaitForScriptOnDevicesAsync(IEnumerable<Device> devices, Action<double, double, string> updateProgress)
        {
            // Resets tags to drop old readings, reports 10% progress, then polls every 100 ms
            // until every device reports isInGameMode, checking isCanceled on each pass. An empty
            // collection passes at once, and only isCanceled ends the wait early.
            try
            {
                //отбрасывает все старые чтения
                foreach(var d in devices)
                    (d as ITag).Tag = 0;

                updateProgress(0.1, 1, Properties.Resources.scriptStartRunScript);

                while(true)
                {
                    throwExceptionIfCanceled();
                    if(devices.All(d => d.isInGameMode)) break;
                    await Task.Delay(100);
                }
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        protected async Task configDevicesAsync(IEnumerable<GameSet> gameSets, Action<double, double, string> updateProgress)
        {
            // Writes hardware settings and then game settings to all game sets concurrently, and
            // each phase is awaited fully before the next. Progress starts at 0.1 and each
            // finished write adds 0.9 / count / 2, so the two phases together reach 1.0. E.g. 3
            // game sets add 0.15 per write over 6 writes.
            try
            {
                //запись аппаратных настроек определенного устройства
                double progressStep = 0.9 / gameSets.Count() / 2;
                double commonProgress = 0.1;//так как предыдущая задача в startAsync выполняется до 10% времени обновления прогресса, то прогресс начинается с 10%
                updateProgress(commonProgress, 1, Properties.Resources.scriptStartHardwareSettings);
                await executeActionsAsync(gameSets, g => g.writeHardwareSettingsAsync(vibroPattern, firePattern, 255, getSoundList(g), cancellationToken)
                .ContinueWith(t =>
                        {
                            // Continuations can complete on different threads, so the shared
                            // progress total is updated under a lock on the callback object.
                            lock(updateProgress)
                            {
                                commonProgress += progressStep;
                                updateProgress(commonProgress, 1, Properties.Resources.scriptStartHardwareSettings);
                            }
                            // Rethrows the write's exception after progress is counted, so a
                            // failed write still advances the bar and then fails
                            // executeActionsAsync.
                            t.GetAwaiter().GetResult();
                        }));

                throwExceptionIfCanceled();
                updateProgress(commonProgress, 1, Properties.Resources.scriptStartGameSettings);
                await executeActionsAsync(gameSets, g => g.writeGameSettingsAsync(cancellationToken)
                .ContinueWith(t =>
                        {
                            lock(updateProgress)
                            {
                                commonProgress += progressStep;
                                updateProgress(commonProgress, 1, Properties.Resources.scriptStartHardwareSettings);
                            }
                            t.GetAwaiter().GetResult();
                        }));
                throwExceptionIfCanceled();
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        protected byte[] getScriptBytes()
        {
            try
            {
                // Reads the whole named embedded resource into an array sized to the stream
                // length, using one Read call.
                using(Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("GALMEZO.Resources.Scripts.Scenario01.bin"))
                {
                    var bytes = new byte[stream.Length];
                    stream.Read(bytes, 0, bytes.Length);
                    return bytes;
                }
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        public virtual byte[] getSoundList(Device device)
        {
            // Returns ten sound indices in a fixed event order, and an event type without a sound
            // becomes 0. The position of each entry is its only label, so this order is exactly
            // what writeHardwareSettingsAsync receives.
            try
            {
                return new[]
                {
                    device.getSoundByType(Sound.EventType.NoRadioSignal).GetValueOrDefault(),
                    device.getSoundByType(Sound.EventType.StartGame).GetValueOrDefault(),
                    device.getSoundByType(Sound.EventType.FinishGame).GetValueOrDefault(),
                    device.getSoundByType(Sound.EventType.RevivalPlayer).GetValueOrDefault(),
                    device.getSoundByType(Sound.EventType.DeathPlayer).GetValueOrDefault(),
                    device.getSoundByType(Sound.EventType.Shot).GetValueOrDefault(),
                    device.getSoundByType(Sound.EventType.DamagedPlayer).GetValueOrDefault(),
                    device.getSoundByType(Sound.EventType.Countdown).GetValueOrDefault(),
                    device.getSoundByType(Sound.EventType.RoundStart).GetValueOrDefault(),
                    device.getSoundByType(Sound.EventType.RoundFinish).GetValueOrDefault()
                };

            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        /// <summary>
        /// Проверяет и бросает искулючение, если операция была отменена.
        /// </summary>
        /// <exception cref="OperationCanceledException">Cancelation happened.</exception>
        private void throwExceptionIfCanceled()
        {
            try
            {
                // Polls the delegate stored by startAsync; it is separate from cancellationToken,
                // so stopAsync cancelling the token does not trip it.
                if(isCanceled()) throw new OperationCanceledException();
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        protected async Task executeActionsAsync<D>(IEnumerable<D> devices, Func<D, Task> func) where D : Device
        {
            // Starts func for every device before awaiting any, so the operations run
            // concurrently. They are then awaited in list order with an isCanceled check before
            // each, and the first failing task in that order throws.
            try
            {
                List<Task> tasks = new List<Task>();
                foreach(var d in devices)
                    tasks.Add(func(d));
                foreach(var t in tasks)
                {
                    throwExceptionIfCanceled();
                    await t;
                }
                throwExceptionIfCanceled();
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        protected async Task startCountdownAsync(IEnumerable<Device> devices)
        {
            // Plays the countdown sound once per second on each device that has one, until
            // timeToStartInSec reaches 0 or state leaves ssCountdown. Sending time is subtracted
            // from the second, e.g. 230 ms of sending leaves a 770 ms delay, and waits of 10 ms or
            // less are skipped.
            try
            {
                while(timeToStartInSec > 0)
                {
                    //измеряем время, так как необходима точность в 1 секунду
                    Stopwatch watch = Stopwatch.StartNew();

                    List<Command> commands = new List<Command>();
                    foreach(var dev in devices)
                    {
                        byte? idx = dev.getSoundByType(Sound.EventType.Countdown);
                        if(idx.HasValue)
                        {
                            commands.Add(new PlaySoundCommand(dev, idx.Value));
                        }
                    }
                    // ConfigureAwait(false) lets the rest of the loop, including the
                    // timeToStartInSec decrement and its notification, continue on a thread pool
                    // thread.
                    await Task.WhenAll(commands.Select(c => c.Enqueue())).ConfigureAwait(false);
                    watch.Stop();

                    var waitTime = 1000 - watch.ElapsedMilliseconds;
                    Stopwatch watch1 = Stopwatch.StartNew();
                    if(waitTime > 10)
                        await Task.Delay((int)waitTime);
                    watch1.Stop();
                    // Checked after the wait and before the decrement, so a stop during the
                    // countdown ends the loop within about one second.
                    if(state != ScriptState.ssCountdown)
                    {
                        break;
                    }

                    // The countdown is consumed from the setting itself; onStateChanged writes the
                    // configured value back when state returns to ssIdle.
                    timeToStartInSec--;
                }
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        protected async Task sendStartGameAsync(IEnumerable<GameSet> gameSets)
        {
            // Sends the start command to all given game sets concurrently through
            // executeActionsAsync, with the same cancellation checks.
            try
            {
                //запуск
                await executeActionsAsync(gameSets, g => g.startNewGameAsync(cancellationToken));
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        /// <summary>
        /// Created and started in startAsync, then stopped and cleared in stopAsync.
        /// </summary>
        protected DispatcherTimer roundTimer
        {
            get;
            set;
        }

        protected DateTime startRoundTime
        {
            get;
            set;
        }

        protected void RoundTimerCallback(object sender, EventArgs e)
        {
            // Recomputes the remaining time from the wall-clock time elapsed since startRoundTime,
            // so late ticks do not add up to drift. At or below zero it clamps to zero and calls
            // onTimeIsUp. The early return on zero makes that call happen once, and a round
            // configured with zero time never counts down.
            try
            {
                if(roundTime == TimeSpan.Zero) return;

                var currentRoundTime = DateTime.Now - startRoundTime;
                roundTime = _savedRoundTime - currentRoundTime;
                if(roundTime.Ticks <= 0)
                {
                    roundTime = TimeSpan.Zero;
                    onTimeIsUp();
                }
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        /// <summary>
        /// Called by startAsync after the devices are in game mode and before their settings are
        /// written. The base clears the leader, which startAsync already set to null, so the setter
        /// sees no change and no leader-changed executors run.
        /// </summary>
        protected virtual void onStart()
        {
            leader = null;
        }

        #region Слушатели сценария

        /// <summary>
        /// Does nothing in the base class; derived scripts can override it.
        /// </summary>
        public virtual void onDeath(GameSet killer, GameSet victim)
        {
        }
        #endregion

        #endregion

        #region Новое в отработке правил

        /// <summary>
        /// Only a real change runs the onLeaderChanged executors and raises a notification;
        /// assigning the same game set does nothing.
        /// </summary>
        public GameSet leader
        {
            get => _leader;
            set
            {
                if(_leader != value)
                {
                    var previousLeader = _leader;
                    _leader = value;
                    onLeaderChanged(previousLeader, value);
                    this.NotifyPropertyChanged(PropertyChanged, nameof(leader));
                }
            }
        }
        private Team _teamLeader;
        public Team teamLeader
        {
            get => _teamLeader;
            set
            {
                if(_teamLeader != value)
                {
                    var previousLeader = _teamLeader;
                    _teamLeader = value;
                    this.NotifyPropertyChanged(PropertyChanged, nameof(teamLeader));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// async void, so callers cannot await these handlers. Each one passes its arguments to the
        /// executors in a dictionary under fixed keys such as player and rival.
        /// </summary>
        public async void onPlayerDied(GameSet player, GameSet rival)
        {
            try
            {
                await this.executeEvents<PlayerDiedEventExecutor>(new Dictionary<string, object> { ["player"] = player, ["rival"] = rival });
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }
        public async void onPlayerKillRival(GameSet player, GameSet rival)
        {
            try
            {
                await this.executeEvents<PlayerKillEventExecutor>(new Dictionary<string, object> { ["player"] = player, ["rival"] = rival });
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }
        public async void onPlayerRevival(GameSet player)
        {
            try
            {
                await this.executeEvents<PlayerRevivalEventExecutor>(new Dictionary<string, object> { ["player"] = player });
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        public async void onPlayerMakeShot(GameSet player)
        {
            try
            {
                await this.executeEvents<PlayerShotEventExecutor>(new Dictionary<string, object> { ["player"] = player });
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        public async void onPlayerHitRival(GameSet player, GameSet rival, Zone zone)
        {
            try
            {
                await this.executeEvents<PlayerHitEventExecutor>(new Dictionary<string, object> { ["player"] = player, ["rival"] = rival, ["zone"] = zone });
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        public async void onPlayerHitAul(GameSet player, AULInGame aulInGame)
        {
            try
            {
                await this.executeEvents<PlayerHitAulEventExecutor>(new Dictionary<string, object> { ["player"] = player, ["aulInGame"] = aulInGame });
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        public async void onPlayerDestroyAul(GameSet player, AULInGame aulInGame)
        {
            try
            {
                await this.executeEvents<PlayerDestroyAulEventExecutor>(new Dictionary<string, object> { ["player"] = player, ["aulInGame"] = aulInGame });
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        public async void onPlayerGetDamage(GameSet player, GameSet rival, Zone zone)
        {
            try
            {
                await this.executeEvents<PlayerDamagedEventExecutor>(new Dictionary<string, object> { ["player"] = player, ["rival"] = rival, ["zone"] = zone });
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        /// <summary>
        /// The value passed as leader equals newLeader here, because the setter assigns _leader
        /// before calling this.
        /// </summary>
        public async void onLeaderChanged(GameSet previousLeader, GameSet newLeader)
        {
            try
            {
                await this.executeEvents<GameLeaderChangedEventExecutor>(new Dictionary<string, object> { ["previousLeader"] = previousLeader, ["leader"] = leader });
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }
        /// <summary>
        /// Returns a Task, unlike the other handlers, so stopAsync can await the finish executors
        /// together with its other stop work.
        /// </summary>
        public async Task onGameFinished()
        {
            try
            {
                GameFinishedEvent?.Invoke(this);
                await this.executeEvents<GameFinishedEventExecutor>();
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        public async void onRoundStarted()
        {
            try
            {
                RoundStartedEvent?.Invoke(this);
                await this.executeEvents<GameRoundStartedEventExecutor>();
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        public async void onRoundFinished()
        {
            try
            {
                RoundFinishedEvent?.Invoke(this);
                await this.executeEvents<GameRoundFinishedEventExecutor>();
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        /// <summary>
        /// Called by RoundTimerCallback once the remaining time reaches zero; in this class it only
        /// runs the time-is-up executors.
        /// </summary>
        public async void onTimeIsUp()
        {
            try
            {
                await this.executeEvents<GameTimeIsUpEventExecutor>();
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        /// <summary>
        /// Runs only while ssPlaying, so team changes made while setting up a game run no
        /// executors.
        /// </summary>
        private async void Team_GameSetRemoved(Team team, GameSet player)
        {
            try
            {
                if(state == ScriptState.ssPlaying)
                {
                    await this.executeEvents<TeamPlayerRemovedEventExecutor>(new Dictionary<string, object> { ["team"] = team, ["player"] = player });
                }
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        private async void Team_GameSetAdded(Team team, GameSet player)
        {
            try
            {
                if(state == ScriptState.ssPlaying)
                {
                    await this.executeEvents<TeamPlayerAddedEventExecutor>(new Dictionary<string, object> { ["team"] = team, ["player"] = player });
                }
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        /// <summary>
        /// Ignores changes outside ssPlaying, including the reset to 0 in startAsync. During play
        /// it raises CounterValueChangedEvent before running the executors.
        /// </summary>
        private async void Counter_ValueChanged(Counter counter, int oldValue)
        {
            try
            {
                if(state != ScriptState.ssPlaying) return;

                CounterValueChangedEvent?.Invoke(counter, oldValue);
                await this.executeEvents<CounterValueChangedEventExecutor>(new Dictionary<string, object> { ["counter"] = counter });
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        private async void onPlayerAddedToGame(Team team, GameSet player)
        {
            try
            {
                if(state == ScriptState.ssPlaying)
                {
                    await this.executeEvents<PlayerAddedToGameEventExecutor>(new Dictionary<string, object> { ["team"] = team, ["player"] = player });
                }
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        private async void onPlayerRemovedFromGame(Team team, GameSet player)
        {
            try
            {
                if(state == ScriptState.ssPlaying)
                {
                    await this.executeEvents<PlayerRemovedFromGameEventExecutor>(new Dictionary<string, object> { ["team"] = team, ["player"] = player });
                }
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        private ImmutableArray<CustomEventExecutor> _events = ImmutableArray<CustomEventExecutor>.Empty;
        /// <summary>
        /// Changed through addEvents and removeEvents, which also raise EventsChangedEvent with the
        /// affected executors, passing true for added and false for removed.
        /// </summary>
        public ImmutableArray<CustomEventExecutor> events
        {
            get => _events;
            protected set
            {
                _events = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(events));
            }
        }

        public event EventsChangedEventHandler EventsChangedEvent;
        #endregion

        #region IConfigured

        /// <summary>
        /// Appends the given parameters; an empty call leaves the contents unchanged but still
        /// raises a notification.
        /// </summary>
        public void addDynamics(params Parameter[] range)
        {
            try
            {
                Dynamics = Dynamics.AddRange(range);
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }

        public void addEvents(params CustomEventExecutor[] range)
        {
            try
            {
                events = events.AddRange(range);
                EventsChangedEvent?.Invoke(this, range, true);
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }


        public void removeEvents(params CustomEventExecutor[] range)
        {
            try
            {
                // RemoveRange drops each given executor that is present and ignores the rest.
                events = events.RemoveRange(range);
                EventsChangedEvent?.Invoke(this, range, false);
            }
            catch
            {
                xLog.LogMethod(this);throw;
            }
        }
        #endregion

        #region ScriptEvents

        /// <summary>
        /// Signature shared by the six lifecycle events below; the sender is the script raising
        /// them.
        /// </summary>
        public delegate void ScriptEventHandler(Script sender);

        public event ScriptEventHandler CountdownStartedEvent;

        public event ScriptEventHandler CountdownFinishedEvent;

        public event ScriptEventHandler GameStartedEvent;

        public event ScriptEventHandler GameFinishedEvent;

        public event ScriptEventHandler RoundStartedEvent;

        public event ScriptEventHandler RoundFinishedEvent;

        #endregion ScriptEvents

        public bool IsSelfConfigured => true;

        /// <summary>
        /// True when every executor is fully configured, including when there are none.
        /// </summary>
        public bool IsChildrenConfigured => !events.Any(p => !p.IsFullyConfigured);

        public bool IsFullyConfigured => IsSelfConfigured && IsChildrenConfigured;

        #region Для дебага, пока оставил
        public override string ToString()
        {
            // Joins the non-blank names without removing duplicates, e.g. name Duel, nameru empty
            // and nameen Duel give "Duel, Duel"; with no names it returns Untitled.
            string[] nameArray = { name, nameru, nameen };
            var elements = nameArray.Where(n => !string.IsNullOrWhiteSpace(n)).ToList();
            if(elements.Count == 0) elements.Add("Untitled");
            return string.Join(", ", elements);
        }
        #endregion

        #region Константы
        /// <summary>
        /// Written into every saved scenario, and doRead requires the attribute to parse as a
        /// double.
        /// </summary>
        private const double SERIALIZATION_VERSION = 1.0;//записывается при сохранении настроек scenario
        #endregion

        /// <summary>
        /// Listed in the order of a game's start sequence; onStateChanged treats entry into
        /// ssConfiguring and ssIdle specially.
        /// </summary>
        public enum ScriptState
        {
            /// <summary>
            /// The enum's default value, so a new script starts here until doRead sets ssIdle.
            /// </summary>
            ssLoadingSettings,
            ssIdle,			// сценарий не запущен но настроен, никакие параметры нельзя менять
            ssConfiguring,		// запуск сценария, нельзя менять определенные настройки
            ssCountdown,		// отсчет 
            ssRunning,        // running readings and writings
            ssPlaying,		// game playing
            ssStopped,		// последняя фаза, игра окончена и нужно показать результаты
        }
    }
}
