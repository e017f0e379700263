/*
 * Tracks one player's game set: its per-game statistics (health, shots, hits, frags, rating,
 * captures, penalties), change notifications for each, and a copy of most counters in the database
 * Player record while the current script is counting down, running or playing. Team membership is
 * kept per script, keyed by CurrentScript, so one device can sit in different teams in different
 * scripts, and statistic clones stay pinned to a frozen script. Hardware events arrive through the
 * on... methods, which update counters and forward to the team's script. The command methods
 * enqueue device commands, usually repeating until one succeeds. startNewGameAsync resets state
 * and then runs a background event-polling loop until stopGameAsync or the caller's token cancels
 * it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static GALMEZO.Core.Commands.AULCommands;
using static GALMEZO.Core.Commands.EventsCommand;
using static GALMEZO.Core.Scripts.Team;
using Newtonsoft.Json;
using BaseExtentionLibrary;

namespace GALMEZO.Core.Devices
{
    /// <summary>
    /// The constructor subscribes to the core's PropertyChanged, so bindings on team and settings
    /// refresh when the selected script changes.
    /// </summary>
    public class GameSet : Device, ITag
    {
        private Scripts.Team _defaultTeam;
        /// <summary>
        /// The team getter adds entries with null values, so a null value means the device has no
        /// team in that script.
        /// </summary>
        ConcurrentDictionary<Scripts.Script, Scripts.Team> _teamByScript = new ConcurrentDictionary<Scripts.Script, Scripts.Team>();
        /// <summary>
        /// Per-device override; while it is null, settings falls back to the current team's
        /// settings.
        /// </summary>
        private DeviceSettings _deviceSettings;
        private byte _currentPlayerId;
        private int tag;
        /// <summary>
        /// When non-null, this pins CurrentScript to this script instead of the core's selected
        /// one; CloneAsStatistic is what sets it.
        /// </summary>
        public Scripts.Script _clonedScript;
        private string _enteredPlayerName;
        private int _healthPoints;
        private int _deathsCount;
        private int _shoots;
        private int _hits;
        private int _frags;
        private int _rating;
        private int _lastScoreAdded;
        private ScoreAction _lastScoreAction;
        private PlayerState _playerState;
        private int _placeByRating;
        private int _captures;
        private int _penalty;
        private int _penaltyCount;
        /// <summary>
        /// The game set that most recently damaged this one; it is credited with the frag when this
        /// one dies and is carried over to a replacement.
        /// </summary>
        private GameSet _lastPlayerHit;
        /// <summary>
        /// Earliest time TrySwitchOnLEDsAsync may send its idle-glow command; stopGameAsync moves
        /// it forward by its glow time, so the end-of-game glow is waited out first.
        /// </summary>
        DateTime canSwitchOnLEDsAfter = DateTime.Now;

        internal GameSet(byte id) : base(id)
        {
			try
			{
				// Ids 0 to 63 are accepted. A larger id throws before the event subscription, and
				// the catch logs and rethrows.
				if (id >= 64) throw new ArgumentException("id не может быть больше 63");
				Core.Instance.PropertyChanged += Core_PropertyChanged;
			}
            catch { xLog.LogMethod(this); throw; }
        }
        private void Core_PropertyChanged(object s, System.ComponentModel.PropertyChangedEventArgs p)
        {
            if (p.PropertyName == nameof(Core.selectedScript)) NotifyPropertyChanged(nameof(team),nameof(settings));
        }
        /// <summary>
        /// The initializer runs the property setters after the constructor. Because _clonedScript
        /// is assigned before team, the team is stored under the cloned script's key. settings
        /// receives a copy of the effective settings, which may be the source team's settings, so
        /// the snapshot no longer follows later changes there.
        /// </summary>
        public GameSet CloneAsStatistic(Scripts.Script clonedScript)
        {
            var clone = new GameSet(ID)
            {
                shoots = this.shoots,
                hits = this.hits,
                Captures = this.Captures,
                currentPlayerId = this.currentPlayerId,
                _clonedScript = clonedScript,
                deathsCount = this.deathsCount,
                enteredPlayerName = this.enteredPlayerName,
                frags = this.frags,
                healthPoints = this.healthPoints,
                lastScoreAction = this.lastScoreAction,
                lastScoreAdded = this.lastScoreAdded,
                penalty = this.penalty,
                penaltyCount = this.penaltyCount,
                placeByRating = this.placeByRating,
                Player = this.Player,
                DefaultName = this.DefaultName,
                playerState = this.playerState,
                rating = this.rating,
                settings = this.settings?.Clone() as DeviceSettings,
                Tag = this.Tag,
                defaultTeam = this.defaultTeam,
                team = this.team
            };
            // Undoes the constructor's subscription, so the snapshot does not react to script
            // switches and the core's event does not keep it referenced.
            Core.Instance.PropertyChanged -= clone.Core_PropertyChanged;
            return clone;
        }
        /// <summary>
        /// Stores the team under CurrentScript directly, without the notifications and database
        /// update that the team setter performs.
        /// </summary>
        public void SetClonedTeam(Scripts.Team clonedTeam, Scripts.Team clonedDefaultTeam)
        {
            _teamByScript.AddOrUpdate(CurrentScript, clonedTeam, (s, t) => clonedTeam);
            _defaultTeam = clonedDefaultTeam;
        }
        public Scripts.Script CurrentScript => _clonedScript??Core.Instance.selectedScript;
        public Scripts.Team team
        {
            // Returns null for any script the device was never moved into, and records that null
            // entry.
            get => _teamByScript.GetOrAdd(CurrentScript, (Scripts.Team)null);
            protected set
            {
                // Notifies settings as well, because with no override settings comes from the
                // team.
                _teamByScript.AddOrUpdate(CurrentScript, value, (s, t) => value);
                NotifyPropertyChanged(nameof(team), nameof(settings));
                updatePlayer();
            }
        }
        public Scripts.Team defaultTeam
        {
            get => _defaultTeam;
            protected set
            {
                _defaultTeam = value;
                NotifyPropertyChanged(nameof(defaultTeam));
            }
        }

        public DeviceSettings settings
        {
            // An explicit override wins, then the team's settings, otherwise null. Assigning null,
            // as MoveToTeam and InitializeOnStart do, brings back the team fallback.
            get => _deviceSettings ?? team?.settings;
            set
            {
                // Assigning the same reference raises no notification.
                if (_deviceSettings != value)
                {
                    _deviceSettings = value;
                    NotifyPropertyChanged(nameof(settings));
                }
            }
        }

        public byte currentPlayerId
        {
            get => _currentPlayerId;
            set
            {
                _currentPlayerId = value;
                NotifyPropertyChanged(nameof(currentPlayerId));
            }
        }

        public int Tag
        {
            get => tag;
            set
            {
                tag = value;
                NotifyPropertyChanged(nameof(Tag));
            }
        }

        /// <summary>
        /// Database record for the current player; while it is null, updatePlayer writes nothing.
        /// </summary>
        public Database.Player Player { get; set; }

        /// <summary>
        /// Copies every statistic into Player in one transaction, but only in the countdown,
        /// running or playing states. The setters of team, enteredPlayerName and each stored
        /// counter call it, and the returned task is not awaited, so each change starts its own
        /// save. The stored team stays unchanged when the current team is null.
        /// </summary>
        private void updatePlayer()
        {
            if (Player != null && (
                CurrentScript.state == GALMEZO.Core.Scripts.Script.ScriptState.ssCountdown || 
                CurrentScript.state == GALMEZO.Core.Scripts.Script.ScriptState.ssRunning || 
                CurrentScript.state == GALMEZO.Core.Scripts.Script.ScriptState.ssPlaying))
            {
                Database.DatabaseContext.BeginTransactionAndSaveAsync(db =>
                {
                    Player.Accuracy = accuracy;
                    Player.Captures = Captures;
                    Player.DeathsCount = deathsCount;
                    Player.Frags = frags;
                    Player.Hits = hits;
                    Player.Name = playerName;
                    Player.Rating = rating;
                    Player.Shoots = shoots;
                    Player.Team = team?.teamInfo ?? Player.Team;
                    Player.Penalty = penalty;
                    Player.PenaltyCount = penaltyCount;
                });
            }
        }

        internal UInt16 lastEventId { get; set; }

        /// <summary>
        /// Clears the override so settings comes from the new team. Only while the core is idle
        /// does it refresh health from those settings (0 if there are none) and start the idle LED
        /// glow, which is not awaited.
        /// </summary>
        public void MoveToTeam(Scripts.Team team)
        {
			try
			{
				this.team = team;
				settings = null;
				//принудительно обновляем настройки из команды
				if (Core.Instance.state == Core.SystemState.Idle)
				{
					healthPoints = settings?.healthPoints.GetHealthPoints() ?? 0;
					TrySwitchOnLEDsAsync();
				}
			}
            catch { xLog.LogMethod(this); throw; }
        }
        /// <summary>
        /// Records the current team as defaultTeam, the team ReplaceByAsync sends a replacement to.
        /// A replacement keeps its copied statistics. Any other device has them zeroed and its
        /// health reset from its team's settings.
        /// </summary>
        protected void InitializeOnStart()
        {
			try
			{
				defaultTeam = team;
				lastEventId = 0;
				if (!isReplacement)
				{
					// Clears the override first, so health comes from the team's settings and not
					// from a leftover device value.
					settings = null;
					healthPoints = settings.healthPoints.GetHealthPoints();
					deathsCount = 0;
					shoots = 0;
					hits = 0;
					frags = 0;
					rating = 0;
					Captures = 0;
					placeByRating = 0;
					penalty = 0;
					penaltyCount = 0;
				}
				// The flag is consumed once, so the next start resets statistics again.
				isReplacement = false;
				playerState = PlayerState.Normal;
			}
            catch { xLog.LogMethod(this); throw; }
        }

        /// <summary>
        /// Set by ReplaceByAsync on the new game set and by RestartAsync. It tells the next
        /// InitializeOnStart to keep the statistics.
        /// </summary>
        internal bool isReplacement { get; set; }

        
        /// <summary>
        /// Does nothing unless the script is playing. Otherwise it stops this device with its team
        /// colour and removes it from the script. It then hands the statistics to newGameSet,
        /// marked as a replacement so InitializeOnStart keeps them. Last, it moves newGameSet into
        /// the team from game start and takes this device out of its current team.
        /// </summary>
        public async Task ReplaceByAsync(GameSet newGameSet)
        {
			try
			{
				if (team.script.state != GALMEZO.Core.Scripts.Script.ScriptState.ssPlaying) return;
				// The destination is the team this device had when the game started, not
				// necessarily the team it has now.
				var destinationTeam = defaultTeam;
				var script = destinationTeam.script;
				await stopGameAsync(settings.color100, settings.color100Frequency, 0).ConfigureAwait(false);
				script.RemoveGameSet(this);
				// Writes the field directly, so no currentPlayerId notification is raised for the
				// new game set.
				newGameSet._currentPlayerId = _currentPlayerId;
				newGameSet.enteredPlayerName = playerName;
				newGameSet.healthPoints = healthPoints;
				newGameSet.deathsCount = deathsCount;
				newGameSet.shoots = shoots;
				newGameSet.hits = hits;
				newGameSet.frags = frags;
				newGameSet.Captures = Captures;
				newGameSet.penalty = penalty;
				newGameSet.penaltyCount = penaltyCount;
				newGameSet.rating = rating;
				newGameSet.lastScoreAdded = lastScoreAdded;
				newGameSet.lastScoreAction = lastScoreAction;
				newGameSet._lastPlayerHit = _lastPlayerHit;
				newGameSet.Tag = Tag;
				newGameSet.isReplacement = true;
				script.moveDevice(newGameSet, null, destinationTeam);
				script.moveDevice(this, team, null);
				if (Player != null)
				{
					// The new record links back to the old one through PreviousPlayer and carries
					// the player's name and the destination team's info.
					newGameSet.Player = new Database.Player() { 
						SerialNumber = "0",
						GamesetId = newGameSet.ID, 
						PreviousPlayer = Player,
						Team = destinationTeam.teamInfo,
						Name = playerName
					};
					await Database.DatabaseContext.BeginTransactionAndSaveAsync(db =>
					{
						Player.Game.Players.Add(newGameSet.Player);
						Player.ReplacedEvent = new Database.GamesetReplacedEvent();
						// Cleared inside the transaction, so later counter changes on this device
						// stop writing to the old record.
						Player = null;
					});
				}
			}
            catch { xLog.LogMethod(this); throw; }
        }

        /// <summary>
        /// Marks the device as a replacement so its statistics survive, then has the script restart
        /// this game set alone.
        /// </summary>
        public Task RestartAsync()
        {
			try
			{
				isReplacement = true;
				return team.script.RestartGamesetsAsync(new[] { this });
			}
            catch { xLog.LogMethod(this); throw; }
        }
        /// <summary>
        /// While the script is playing, the device is stopped, removed from the script and its
        /// record marked as removed. In any state it is then taken out of its team.
        /// </summary>
        public async Task RemoveAsync()
        {
			try
			{
				var script = team.script; 
				if (team.script.state == GALMEZO.Core.Scripts.Script.ScriptState.ssPlaying)
				{
					await stopGameAsync(settings.color100, settings.color100Frequency, 0).ConfigureAwait(false);
					script.RemoveGameSet(this);
					if (Player != null)
					{
						await Database.DatabaseContext.BeginTransactionAndSaveAsync(db =>
						{
							Player.RemovedEvent = new Database.GamesetRemovedEvent();
							Player = null;
						});
					}
				}
				script.moveDevice(this, team, null);
			}
            catch { xLog.LogMethod(this); throw; }
        }

        /// <summary>
        /// Also notifies playerName, which derives from this value. It saves the name to the
        /// Gamesets table without awaiting and updates the Player record.
        /// </summary>
        public string enteredPlayerName
        {
            get => _enteredPlayerName;
            set
            {
                _enteredPlayerName = value;
                NotifyPropertyChanged(nameof(enteredPlayerName), nameof(playerName));
                SaveEnteredPlayerNameAsync();
                updatePlayer();
            }
        }



        public string playerName
        {
            // Falls back to DefaultName when no name was entered or it is empty.
            get => !String.IsNullOrEmpty(enteredPlayerName) ? enteredPlayerName : DefaultName;
        }

        public Int32 healthPoints
        {
            get => _healthPoints;
            // Health is not part of the Player record, so this setter does not call updatePlayer.
            protected set
            {
                _healthPoints = value;
                NotifyPropertyChanged(nameof(healthPoints));
            }
        }
        public Int32 deathsCount
        {
            get => _deathsCount;
            protected set
            {
                _deathsCount = value;
                NotifyPropertyChanged(nameof(deathsCount));
                updatePlayer();
            }
        }
        public Int32 shoots
        {
            get => _shoots;
            protected set
            {
                _shoots = value;
                NotifyPropertyChanged(nameof(shoots), nameof(accuracy));
                updatePlayer();
            }
        }
        public Int32 hits
        {
            get => _hits;
            protected set
            {
                _hits = value;
                NotifyPropertyChanged(nameof(hits), nameof(accuracy));
                updatePlayer();
            }
        }
        public Int32 frags
        {
            get => _frags;
            protected set
            {
                _frags = value;
                NotifyPropertyChanged(nameof(frags));
                updatePlayer();
            }
        }
        public Byte accuracy
        {
            // Integer percentage, for example 7 hits from 20 shots gives 700 / 20 = 35. Zero shots
            // gives 0 instead of dividing by zero.
            get => (Byte)(shoots == 0 ? 0 : (hits * 100 / shoots));
        }

        public event RatingChangedEventHandler RatingChangedEvent;

        public Int32 rating
        {
            get => _rating;
            set
            {
                _rating = value;
                NotifyPropertyChanged(nameof(rating));
                updatePlayer();
            }
        }
        public Int32 lastScoreAdded
        {
            get => _lastScoreAdded;
            protected set
            {
                _lastScoreAdded = value;
                NotifyPropertyChanged(nameof(lastScoreAdded));
            }
        }
        public ScoreAction lastScoreAction
        {
            get => _lastScoreAction;
            protected set
            {
                _lastScoreAction = value;
                NotifyPropertyChanged(nameof(lastScoreAction));
            }
        }
        public PlayerState playerState
        {
            get => _playerState;
            set
            {
                _playerState = value;
                NotifyPropertyChanged(nameof(playerState));
            }
        }
        public Int32 placeByRating
        {
            get => _placeByRating;
            set
            {
                _placeByRating = value;
                NotifyPropertyChanged(nameof(placeByRating));
            }
        }
        public Int32 Captures
        {
            get => _captures;
            protected set
            {
                _captures = value;
                NotifyPropertyChanged(nameof(Captures));
                updatePlayer();
            }
        }
        public Int32 penalty
        {
            get => _penalty;
            set
            {
                _penalty = value;
                NotifyPropertyChanged(nameof(penalty));
                updatePlayer();
            }
        }
        public Int32 penaltyCount
        {
            get => _penaltyCount;
            set
            {
                _penaltyCount = value;
                NotifyPropertyChanged(nameof(penaltyCount));
                updatePlayer();
            }
        }
        /// <summary>
        /// Puts a fixed label in front of the current script's Penalty value.
        /// </summary>
        public string PenaltyName => "Штраф: " + CurrentScript.Penalty;
        private Task SaveEnteredPlayerNameAsync()
        {
			try
			{
				return Database.DatabaseContext.BeginTransactionAndSaveAsync(db =>
				{
					// First throws when no row has this device's ID.
					var gameset = db.Gamesets.First(g => g.GamesetId == this.ID);
					gameset.Name = enteredPlayerName;
				});
			}
            catch { xLog.LogMethod(this); throw; }
        }

        /// <summary>
        /// Example: a player at 10 in a team at 30 scores 5, giving 15 and 35. The team becomes
        /// teamLeader if 35 exceeds the current leader's rating, or 0 when there is no leader. The
        /// player becomes leader when 15 equals the highest rating among the script's game sets, so
        /// a tie passes leadership to the latest scorer. The event fires after all updates.
        /// </summary>
        public void addToRating(int score, ScoreAction action)
        {
			try
			{
				lastScoreAction = action;
				lastScoreAdded = score;
				rating += score;
				team.rating += score;
				if(team.rating > (team.script.teamLeader?.rating ?? 0))
					team.script.teamLeader = team;
				if (team.script.gameSets.Max(d => d.rating) == rating)
					team.script.leader = this;
				RatingChangedEvent?.Invoke(this, score, action);
			}
            catch { xLog.LogMethod(this); throw; }
        }
        public void onPlayerDied()
        {
			try
			{
				// Health is forced to 0 even if damage did not bring it there.
				deathsCount++;
				healthPoints = 0;
				playerState = PlayerState.Death;
				// The killer is credited with the frag before the script's death callbacks run.
				// Those callbacks receive a null killer when no rival hit this device.
				if (_lastPlayerHit != null)
				{
					_lastPlayerHit.onPlayerKillRival(this);
				}
				team.script.onDeath(_lastPlayerHit, this);
				team.script.onPlayerDied(this, _lastPlayerHit);

			}
            catch { xLog.LogMethod(this); throw; }
        }
        public void onPlayerKillRival(GameSet rival)
        {
			try
			{
				// Counts the frag before the script hears of the kill, so script handlers see the
				// new count.
				frags++;
				team.script.onPlayerKillRival(this, rival);
			}
            catch { xLog.LogMethod(this); throw; }
        }

        public void onPlayerRevival()
        {
			try
			{
				// Health is refilled from the current settings, which come from the team unless
				// overridden.
				healthPoints = settings.healthPoints.GetHealthPoints();
				playerState = PlayerState.Normal;
				team.script.onPlayerRevival(this);
			}
            catch { xLog.LogMethod(this); throw; }
        }

        public void onPlayerMakeShoot()
        {
			try
			{
				shoots++;
				team.script.onPlayerMakeShot(this);
			}
            catch { xLog.LogMethod(this); throw; }
        }
        /// <summary>
        /// Searches the AULs of every team in the current team's script and returns the first with
        /// this Id, or null. The loop variable team hides the property inside the loop.
        /// </summary>
        public AULInGame FindAulInGameById(byte Id)
        {
			try
			{
				foreach (var team in team.script.teams)
					foreach (var aulInGame in team.AULs)
						if (aulInGame.ID == Id)
							return aulInGame;
				return null;
			}
            catch { xLog.LogMethod(this); throw; }
        }
        public void onPlayerGetDemage(GALMEZO.Core.Commands.EventsCommand.Zone zone, byte playerId)
        {
			try
			{
				// Ids at or above AUL_START_ID come from an AUL, not a player. The AUL is told of
				// its hit and this device loses no health.
				if (playerId >= Scripts.Script.AUL_START_ID)
				{
					var aul = FindAulInGameById(playerId);
					aul?.NotifySuccessHit(this);
				}
				else
				{
					var newValue = healthPoints;
					switch (zone)
					{
						case GALMEZO.Core.Commands.EventsCommand.Zone.Left: newValue -= settings.damageFromEnemyLeft.GetDamage(); break;
						case GALMEZO.Core.Commands.EventsCommand.Zone.Right: newValue -= settings.damageFromEnemyRight.GetDamage(); break;
						case GALMEZO.Core.Commands.EventsCommand.Zone.Back: newValue -= settings.damageFromEnemyBack.GetDamage(); break;
						case GALMEZO.Core.Commands.EventsCommand.Zone.Blaster: newValue -= settings.damageFromEnemyBlaster.GetDamage(); break;
					}
					// Health is clamped at zero. Example: 30 health and a back hit worth 40 gives
					// -10, stored as 0. A zone outside the four handled cases leaves health
					// unchanged. This method does not raise the death itself.
					healthPoints = (newValue < 0) ? 0 : newValue;
					// The attacker is found by currentPlayerId. If none matches, _lastPlayerHit
					// becomes null and no hit is credited.
					_lastPlayerHit = team.script.gameSets.FirstOrDefault(d => d.currentPlayerId == playerId);
					_lastPlayerHit?.onPlayerHitRival(this, zone);
					team.script.onPlayerGetDamage(this, _lastPlayerHit, zone);
				}
			}
            catch { xLog.LogMethod(this); throw; }
        }
        public void onPlayerHitRival(GameSet rival, GALMEZO.Core.Commands.EventsCommand.Zone zone)
        {
			try
			{
				hits++;
				team.script.onPlayerHitRival(this, rival, zone);
			}
            catch { xLog.LogMethod(this); throw; }
        }
        public void onPlayerCapturedGameBase()
        {
			try
			{
				Captures++;
			}
            catch { xLog.LogMethod(this); throw; }
        }
        /// <summary>
        /// Builds a fresh command for each attempt and repeats until one reports success.
        /// Cancellation is checked only between attempts, so without cancellation it retries
        /// indefinitely.
        /// </summary>
        public async Task writeHardwareSettingsAsync(byte vibroPattern, byte firePattern, byte timeIgnoreNoRadio, byte[] soundList, CancellationToken cancellationToken)
        {
			try
			{
				cancellationToken.ThrowIfCancellationRequested();
				GALMEZO.Core.Commands.Command command;
				do
				{
					command = new GALMEZO.Core.Commands.HardwareSettingsCommand(this, vibroPattern, firePattern, timeIgnoreNoRadio, soundList);
					await command.Enqueue();
					cancellationToken.ThrowIfCancellationRequested();
				} while (!command.isSuccessful);
			}
            catch { xLog.LogMethod(this); throw; }
        }

        /// <summary>
        /// Uses the same retry-until-success pattern, sending the current game settings.
        /// </summary>
        public async Task writeGameSettingsAsync(CancellationToken cancellationToken)
        {
			try
			{
				cancellationToken.ThrowIfCancellationRequested();
				GALMEZO.Core.Commands.Command command;
				do
				{
					command = new GALMEZO.Core.Commands.GameSettingsCommand(this);
					await command.Enqueue();
					cancellationToken.ThrowIfCancellationRequested();
				} while (!command.isSuccessful);
			}
            catch { xLog.LogMethod(this); throw; }
        }

        /// <summary>
        /// Resets state before the start command is sent. Only after a successful start does it
        /// begin event polling, under a linked source, so either the caller's token or
        /// stopGameAsync can end the polling.
        /// </summary>
        public async Task startNewGameAsync(CancellationToken cancellationToken)
        {
			try
			{
				cancellationToken.ThrowIfCancellationRequested();
				InitializeOnStart();
				GALMEZO.Core.Commands.Command command;
				do
				{
					command = new GALMEZO.Core.Commands.StartGameCommand(this);
					await command.Enqueue();
					cancellationToken.ThrowIfCancellationRequested();
				} while (!command.isSuccessful);
				cancellationToken.ThrowIfCancellationRequested();
				cancellationTokenEventsRequaring = CancellationTokenSource.CreateLinkedTokenSource(new CancellationToken[] { cancellationToken });
				beginEventsRequaring(cancellationTokenEventsRequaring.Token);
			}
            catch { xLog.LogMethod(this); throw; }
        }
        /// <summary>
        /// Replaced on each start and cancelled by stopGameAsync.
        /// </summary>
        protected System.Threading.CancellationTokenSource cancellationTokenEventsRequaring;
        /// <summary>
        /// Starts a loop that is not awaited and enqueues one events command after another. The
        /// token is checked after each command, so polling ends with OperationCanceledException
        /// once the command in flight completes.
        /// </summary>
        protected void beginEventsRequaring(CancellationToken token)
        {
			try
			{
				Task.Run(async () =>
				{
					try
					{
						while (true)
						{
							var command = new GALMEZO.Core.Commands.EventsCommand(this);
							await command.Enqueue();
							token.ThrowIfCancellationRequested();
						}
					}
					catch { xLog.LogMethod(this); throw; }
				}, token);
			}
            catch { xLog.LogMethod(this); throw; }
        }

        public async Task stopGameAsync(Scripts.Team.TeamColor color, TeamColorFrequency frequency, byte glowTime)
        {
			try
			{
				// Polling is cancelled before the stop command, so no events command follows it.
				cancellationTokenEventsRequaring?.Cancel();
                // Limits the glow time to 254; TrySwitchOnLEDsAsync sends 255.
                glowTime = Math.Min((byte)254, glowTime);
				var tryes = 1000;
				do
				{
					// Refreshed on every attempt, so the wait counts from the last send. Example:
					// a glowTime of 10 lets idle LEDs come on 10 seconds after the final attempt.
					canSwitchOnLEDsAfter = DateTime.Now.AddSeconds(glowTime);
					var command = new GALMEZO.Core.Commands.StopGameCommand(this, color, frequency, glowTime);
					await command.Enqueue();
					// Takes up to 1000 attempts with no cancellation and returns quietly if all of
					// them fail.
					if (command.isSuccessful) break;
				} while (--tryes > 0);
			}
            catch { xLog.LogMethod(this); throw; }
        }
        /// <summary>
        /// Repeats the round-stop command with the given sound until it succeeds or the token is
        /// cancelled.
        /// </summary>
        public async Task stopRoundAsync(byte soundNumber, CancellationToken cancellationToken)
        {
			try
			{
				cancellationToken.ThrowIfCancellationRequested();
				GALMEZO.Core.Commands.Command command;
				do
				{
					command = new GALMEZO.Core.Commands.RoundStopCommand(this, soundNumber);
					await command.Enqueue();
					cancellationToken.ThrowIfCancellationRequested();
				} while (!command.isSuccessful);
			}
            catch { xLog.LogMethod(this); throw; }
        }
        public async Task startRoundAsync(byte soundNumber, CancellationToken cancellationToken)
        {
			try
			{
				cancellationToken.ThrowIfCancellationRequested();
				GALMEZO.Core.Commands.Command command;
				do
				{
					command = new GALMEZO.Core.Commands.RoundNewCommand(this, soundNumber);
					await command.Enqueue();
					cancellationToken.ThrowIfCancellationRequested();
				} while (!command.isSuccessful);
				// The player returns to Normal only after the device confirms the new round.
				playerState = PlayerState.Normal;
			}
            catch { xLog.LogMethod(this); throw; }
        }
        /// <summary>
        /// Picks the colour as follows: with idle glow enabled, the team's color100, or the global
        /// idle colour when there are no settings; otherwise off. It makes up to 10 attempts, each
        /// waiting until canSwitchOnLEDsAfter, and stops at the first success. The token is checked
        /// only once, at entry.
        /// </summary>
        public async Task TrySwitchOnLEDsAsync(CancellationToken? cancellationToken = null)
        {
			try
			{
				cancellationToken?.ThrowIfCancellationRequested();
				var tryes = 10;
				while (tryes-- > 0)
				{
					Scripts.Team.TeamColor color = GlobalSettings.Instance.IsGlowOnIdleEnabled
						? (settings?.color100 ?? GlobalSettings.Instance.GlowOnIdleColor)
						: Scripts.Team.TeamColor.off;
					var command = new GALMEZO.Core.Commands.StopGameCommand(this, color, GlobalSettings.Instance.GlowOnIdleFrequency, 255, GlobalSettings.Instance.GlowOnIdleBrightness);
					var delay = this.canSwitchOnLEDsAfter - DateTime.Now;
					if (delay.TotalMilliseconds > 0)
						await Task.Delay((int)delay.TotalMilliseconds);
					await command.Enqueue();
					if (command.isSuccessful) break;
				}
			}
            catch { xLog.LogMethod(this); throw; }
        }
        public async Task changeNumberAsync(byte newNumber, CancellationToken cancellationToken)
        {
			try
			{
				cancellationToken.ThrowIfCancellationRequested();
				GALMEZO.Core.Commands.Command command;
				do
				{
					// newNumber indexes DEVICE_ADDRESSES, so an index outside that table throws
					// before any command is sent.
					command = new GALMEZO.Core.Commands.ChangeNumberCommand(this, DEVICE_ADDRESSES[newNumber]);
					await command.Enqueue();
					cancellationToken.ThrowIfCancellationRequested();
				} while (!command.isSuccessful);
			}
            catch { xLog.LogMethod(this); throw; }
        }
        public enum PlayerState { Normal, Death }
        /// <summary>
        /// delta is the score added and action is its cause, matching the arguments of addToRating.
        /// </summary>
        public delegate void RatingChangedEventHandler(GameSet sender, int delta, ScoreAction action);
        public enum ScoreAction { Kill, Hit }
    }
}
