/*
 * Holds one team of a game script: its names in two languages, rating, tag, device settings, an
 * ID-ordered immutable list of game sets with a selected set and a leader, and a list of AUL
 * entries. Changes to the set and AUL lists build a new immutable array and swap it in whole
 * through a notifying property, then raise this class's own events; the three read-modify-write
 * steps on the set list run under one lock. Name changes are pushed into the linked database
 * record, but only while the script is counting down, running or playing. Settings are saved and
 * loaded as XML through Write and Read, and can also be parsed from an '@'-separated string in two
 * layouts. Statistics snapshots are made by calling CloneAsStatistic and then SetClonedGameSets;
 * nearly every method logs through xLog.LogMethod and rethrows, so failures still reach the
 * caller.
 */
using BaseExtentionLibrary;
using BaseExtentionLibrary.Extentions;
using GALMEZO.Commands;
using GALMEZO.Core.Devices;
using GALMEZO.Database;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Xml;

namespace GALMEZO.Core.Scripts
{
    /// <summary>
    /// Команда
    /// </summary>
    public class Team : INotifyPropertyChanged, ITag, IComparable
    {
        #region Commands

        /// <summary>
        /// Created in the constructor. Executing it saves the script this team belongs to, passing
        /// an empty string as the second argument, whatever parameter the command receives.
        /// </summary>
        public RelayCommand SaveScriptCommand { get; set; }
        #endregion

        #region Menus

        /// <summary>
        /// Gives no list of its own: each get reads straight through to TeamMenu.MenuItems and
        /// keeps no per-team copy.
        /// </summary>
        public List<MenuItem> MenuItems
        {
            get
            {
                return TeamMenu.MenuItems;
            }
        }

        /// <summary>
        /// Reads straight through to PenaltyMenu.Penalties on every get, in the same way as
        /// MenuItems.
        /// </summary>
        public List<Penalty> Penalties
        {
            get { return PenaltyMenu.Penalties; }
        }


        #endregion

        #region Constructor

        /// <summary>
        /// The script reference is fixed here; the setter is protected and nothing else in this
        /// class assigns it. The set list, AUL list and settings start from their field
        /// initialisers: empty arrays and a new DeviceSettings.
        /// </summary>
        public Team(Script script)
        {
            try
            {
                this.script = script;
                // The lambda reads this.script when it runs, so it saves whatever script the team
                // points to at that moment.
                SaveScriptCommand = new RelayCommand((o) =>
                {
                    ConfigurationSettings.SaveScript(this.script, "");
                });
            }
            catch (Exception)
            {
                // Logs the failing method with this team as context, then rethrows with the
                // original stack trace, so construction still fails for the caller.
                xLog.LogMethod(this);
                throw;
            }
        }

        #endregion

        #region Clone

        /// <summary>
        /// Builds a detached copy for statistics. Fields are written directly, bypassing the
        /// setters, so no PropertyChanged is raised and updateTeamInfo does not touch the database.
        /// The copy's set list is still the empty array from its constructor; callers must follow
        /// up with SetClonedGameSets.
        /// </summary>
        public Team CloneAsStatistic(Script clonedScript)
        {
            // The copy is bound to the cloned script, and the save command created in the
            // constructor will save that script.
            Team team = new Team(clonedScript);
            team._AULs = default(ImmutableArray<AULInGame>);
            team._name = Name;
            team._nameen = Nameen;
            team._nameru = _nameru;
            team._rating = _rating;
            // Settings are cloned rather than shared, so later edits to the copy's settings leave
            // this team's settings unchanged. If Clone returns something other than a
            // DeviceSettings, the 'as' cast leaves the copy's settings null.
            team._settings = _settings?.Clone() as DeviceSettings;
            team.tag = tag;
            team.teamInfo = teamInfo?.CloneAsStatistic();
            // Leader and selected set still point at this team's GameSet objects at this stage;
            // SetClonedGameSets replaces both with their cloned counterparts.
            team._leader = _leader;
            team.selectedDevice = selectedDevice;
            // Freezes the team number. Example: a team at index 2 of its script's teams keeps
            // number 2 in the copy, wherever the copy sits in the cloned script.
            team._teamNumberForClonedTeam = teamNumber;
            return team;
        }

        /// <summary>
        /// Second step of cloning, called after CloneAsStatistic. It writes the fields directly: no
        /// lock, no re-sort by ID, no PropertyChanged and no MoveToTeam on the sets. The list
        /// therefore keeps the order the caller supplied.
        /// </summary>
        public void SetClonedGameSets(IEnumerable<GameSet> clonedGameSets, GameSet selectedGameSet, GameSet leaderGameSet)
        {
            // Materialises the sequence once, so later changes to the caller's source collection
            // do not reach this list.
            _devices = clonedGameSets.ToImmutableArray<GameSet>();
            selectedDevice = selectedGameSet;
            _leader = leaderGameSet;
        }

        #endregion

        #region Database syncronization

        /// <summary>
        /// Linked database record. It is null until something assigns it; while it is null, name
        /// changes are not written to the database. CloneAsStatistic copies it through its own
        /// CloneAsStatistic.
        /// </summary>
        public TeamInfo teamInfo { get; set; }

        #endregion

        /// <summary>
        /// Общие настройки команды
        /// </summary>
        #region CommonSettings

        #region Name

        private string _name;
        /// <summary>
        /// The displayed name. Read sets it from Nameru or Nameen according to the locale, and
        /// Write stores it back under the attribute for that locale.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set {
                _name = value;
                this.NotifyPropertyChanged(PropertyChanged, "Name");
                // Runs after the notification and, when the game state allows, queues a database
                // write of the new Name.
                updateTeamInfo();
            }
        }

        #endregion

        #region Name for english

        private string _nameen;
        /// <summary>
        /// The setter always notifies, even when the value is unchanged, and it also calls
        /// updateTeamInfo. That call writes Name, not Nameen, to the record.
        /// </summary>
        public string Nameen
        {
            get { return _nameen; }
            set
            {
                _nameen = value;
                this.NotifyPropertyChanged(PropertyChanged, "Nameen");

                // Only Name ever reaches the record, so this call just re-sends the current Name.
                updateTeamInfo();
            }
        }

        #endregion

        #region Name for russian

        private string _nameru;
        /// <summary>
        /// Behaves like Nameen. CloneAsStatistic copies the backing field directly.
        /// </summary>
        public string Nameru
        {
            get { return _nameru; }
            set
            {
                _nameru = value;
                this.NotifyPropertyChanged(PropertyChanged, "Nameru");

                updateTeamInfo();
            }
        }

        #endregion

        #region script

        /// <summary>
        /// Back-reference used for team numbering, game-state checks, moving sets and creating AUL
        /// entries during Read.
        /// </summary>
        public Script script { get; protected set; }

        #endregion

        #region devices

        /// <summary>
        /// Serialises the read-modify-write of _devices in AddGameSet, RemoveGameSet and
        /// orderByRating, so that two concurrent updates cannot build from the same old array and
        /// lose one of the changes.
        /// </summary>
        private object _devicesLocker = new object();

        /// <summary>
        /// Every change replaces this array with a new one and never mutates it in place, so a
        /// reader holding the old value keeps a consistent snapshot.
        /// </summary>
        private ImmutableArray<GameSet> _devices = ImmutableArray<GameSet>.Empty;

        /// <summary>
        /// The setter is protected. Outside code changes the list through AddGameSet,
        /// RemoveGameSet, orderByRating or SetClonedGameSets.
        /// </summary>
        public ImmutableArray<GameSet> devices
        {
            get { return _devices; }
            protected set
            {
                _devices = value;
                this.NotifyPropertyChanged(PropertyChanged, "devices");
            }
        }

        /// <summary>
        /// Assigned only directly, by CloneAsStatistic and SetClonedGameSets, in this class; the
        /// protected setter that notifies is not used here.
        /// </summary>
        private GameSet selectedDevice;
        public GameSet SelectedDevice
        {
            get { return selectedDevice; }
            protected set
            {
                selectedDevice = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(SelectedDevice));
            }
        }

        private DeviceSettings _settings = new DeviceSettings();
        /// <summary>
        /// A single instance for the team's lifetime with no setter; Read and loadFromSettings
        /// change it in place, so anyone holding this reference sees those changes.
        /// </summary>
        public DeviceSettings settings { get { return _settings; } }
        #endregion

        /// <summary>
        /// Example: a live team at position 3 of script.teams returns 3. A clone returns the number
        /// frozen at clone time.
        /// </summary>
        public byte teamNumber
        {
            get
            {
                // A null frozen number marks a live team, so its number is its current position
                // and changes when teams are reordered.
                if (_teamNumberForClonedTeam == null) return (byte)script.teams.IndexOf(this);
                else return _teamNumberForClonedTeam.GetValueOrDefault();
            }
        }
        /// <summary>
        /// Set only by CloneAsStatistic.
        /// </summary>
        private byte? _teamNumberForClonedTeam = null;

        #region rating

        /// <summary>
        /// Copied into clones, and reordering the set list never reads it; orderByRating sorts by
        /// each set's placeByRating instead.
        /// </summary>
        private int _rating;
        public int rating
        {
            get { return this._rating; }
            set
            {
                _rating = value;
                this.NotifyPropertyChanged(PropertyChanged, "rating");
            }
        }


        #endregion

        #region leader

        private GameSet _leader = null;
        /// <summary>
        /// Unlike the other setters, this one only notifies when the value actually changes. Clone
        /// code bypasses it by writing _leader directly.
        /// </summary>
        public GameSet leader
        {
            get { return _leader; }
            set
            {
                if (_leader != value)
                {
                    _leader = value;

                    this.NotifyPropertyChanged(PropertyChanged, "leader");
                }
            }
        }

        #endregion

        #region tag
        private int tag = 0;
        /// <summary>
        /// Always notifies, even when the value is unchanged. The backing field is copied as-is
        /// into clones.
        /// </summary>
        public int Tag
        {
            get { return this.tag; }
            set
            {
                this.tag = value;
                this.NotifyPropertyChanged(PropertyChanged, "Tag");
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Called from every name setter. It writes only when a record is linked and the script is
        /// in countdown, running or playing state; in any other state nothing is written. When
        /// called from Read this also requires script to be non-null.
        /// </summary>
        private void updateTeamInfo()
        {
            if (teamInfo != null)
            {
                if (script.state == Script.ScriptState.ssCountdown || script.state == Script.ScriptState.ssRunning || script.state == Script.ScriptState.ssPlaying)
                {
                    // The update is queued as an asynchronous transaction and this method does not
                    // wait for it. The lambda sets teamInfo.Name from this.Name and does not use
                    // the db argument.
                    DatabaseContext.BeginTransactionAndSaveAsync((DatabaseContext db) =>
                    {
                        teamInfo.Name = this.Name;
                    });
                }
            }
        }

        /// <summary>
        /// Passes each set, this team and null to script.moveDevice.
        /// </summary>
        public void clearDevices()
        {
            try
            {
                // foreach evaluates devices once and iterates that immutable snapshot, so if
                // moveDevice replaces this team's list during the loop, the loop still visits
                // every set that was present at the start.
                foreach (GameSet g in devices)
                {
                    script.moveDevice(g, this, null);
                }
            }
            catch (Exception)
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        #region DeviceEvents

        /// <summary>
        /// Backing delegate for DevicesAddedEvent. It is raised only from AddGameSet, always with a
        /// one-element array.
        /// </summary>
        protected event DevicesAddedEventHandler _DevicesAddedEvent;
        public delegate void DevicesAddedEventHandler(Team team, IEnumerable<GameSet> devices);
        /// <summary>
        /// Custom accessors make subscription idempotent: a handler added twice stays subscribed
        /// once and runs once per raise.
        /// </summary>
        public event DevicesAddedEventHandler DevicesAddedEvent
        {
            add {
                // Removing first is harmless when the handler is absent, and it prevents a
                // duplicate entry.
                _DevicesAddedEvent -= value;
                _DevicesAddedEvent += value;
            }
            remove{
                _DevicesAddedEvent -= value;
            }
        }


        /// <summary>
        /// Raised by AddGameSet after the set has been moved to this team, before
        /// DevicesAddedEvent.
        /// </summary>
        public event NotifyGameSetAddedEventHandler GameSetAdded;
        public delegate void NotifyGameSetAddedEventHandler(Team team, GameSet gameSet);

        /// <summary>
        /// Appends a set, keeps the list ordered by ID, tells the set it now belongs here, then
        /// raises GameSetAdded and DevicesAddedEvent in that order. No duplicate check is made, so
        /// adding the same set twice lists it twice.
        /// </summary>
        public void AddGameSet(GameSet gameSet)
        {
            try
            {
                lock (_devicesLocker)
                {
                    // OrderBy is stable. Example: IDs [1,5] plus a new 3 gives [1,3,5]; a second
                    // set with ID 5 goes after the existing one. The assignment raises
                    // PropertyChanged while the lock is still held.
                    this.devices = devices.Add(gameSet).OrderBy(g => g.ID).ToImmutableArray();
                }

                // Runs outside the lock, so whatever MoveToTeam does cannot block other list
                // updates on this team.
                gameSet.MoveToTeam(this);

                GameSetAdded?.Invoke(this, gameSet);

                // Wraps the single set in an array so that subscribers receive the same shape as a
                // batch.
                _DevicesAddedEvent?.Invoke(this, new GameSet[] { gameSet });
            }
            catch (Exception)
            {
                xLog.LogMethod(this);
                throw;
            }
        }



        /// <summary>
        /// Raised by RemoveGameSet after the list has been replaced.
        /// </summary>
        public event NotifyGameSetRemovedEventHandler GameSetRemoved;
        public delegate void NotifyGameSetRemovedEventHandler(Team team, GameSet gameSet);

        /// <summary>
        /// Unlike AddGameSet, this neither calls MoveToTeam nor raises DevicesAddedEvent's
        /// counterpart.
        /// </summary>
        public void RemoveGameSet(GameSet gameSet)
        {
            try
            {
                lock (_devicesLocker)
                {
                    // ImmutableArray.Remove drops the first equal element. If the set is absent it
                    // returns the same contents, but the setter still raises PropertyChanged and
                    // GameSetRemoved still fires.
                    this.devices = devices.Remove(gameSet);
                }

                GameSetRemoved?.Invoke(this, gameSet);
            }
            catch (Exception)
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        #region orderByRating
        /// <summary>
        /// Для обновления команд по рейтингу для статистики
        /// </summary>
        public void orderByRating()
        {
            try
            {
                lock (_devicesLocker)
                {
                    // Replaces the ID order with rating order. Stable sort: sets with equal
                    // placeByRating keep their current relative order. A later AddGameSet re-sorts
                    // the whole list by ID again.
                    this.devices = devices.OrderBy(g => g.placeByRating).ToImmutableArray();
                }
            }
            catch (Exception)
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        #endregion orderByRating

        #endregion //DeviceEvents

        #region AUL

        /// <summary>
        /// The setter is protected; changes go through AddAULInGame, RemoveAULInGame and Read.
        /// These updates do not take _devicesLocker.
        /// </summary>
        public ImmutableArray<AULInGame> AULs
        {
            get { return _AULs; }
            protected set
            {
                _AULs = value;
                this.NotifyPropertyChanged(PropertyChanged, "AULs");
            }
        }

        /// <summary>
        /// Starts empty, so Write can enumerate it on a fresh team.
        /// </summary>
        private ImmutableArray<AULInGame> _AULs = ImmutableArray<AULInGame>.Empty;

        public delegate void AulAddedEventHandler(Team team, AULInGame aul);
        public delegate void AulRemovedEventHandler(Team team, AULInGame aul);

        /// <summary>
        /// Raised after AULs has been replaced; RemoveAULInGame raises AULRemovedEvent the same
        /// way.
        /// </summary>
        public event AulAddedEventHandler AULAddedEvent;
        public event AulRemovedEventHandler AULRemovedEvent;

        public void AddAULInGame(AULInGame AULInGame)
        {
            try
            {
                // Swaps in a new array, which raises PropertyChanged, then raises AULAddedEvent.
                // The same entry can be added more than once.
                AULs = AULs.Add(AULInGame);
                AULAddedEvent?.Invoke(this, AULInGame);
            }
            catch (Exception)
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        public void RemoveAULInGame(AULInGame AULInGame)
        {
            try
            {
                // Removes the first equal entry. If the entry is absent, PropertyChanged and
                // AULRemovedEvent still fire.
                AULs = AULs.Remove(AULInGame);
                AULRemovedEvent?.Invoke(this, AULInGame);
            }
            catch (Exception)
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        #endregion

        #region serialization



        /// <summary>
        /// Writes this team into the given element: a version attribute, both name attributes, then
        /// a Settings child and an AULs child with one AUL element per entry. The element must
        /// belong to a document, because OwnerDocument is used to create the children.
        /// </summary>
        public void Write(XmlElement element)
        {
            try
            {
                // This local constant shadows the class-level constant of the same name. Writing
                // the double 1 with ToString gives "1".
                const double SERIALIZATION_VERSION = 1;
                element.SetAttribute("SERIALIZATION_VERSION", SERIALIZATION_VERSION.ToString());

                // Both names are written first; the next branch overwrites one of them with Name.
                element.SetAttribute("Nameru", Nameru);
                element.SetAttribute("Nameen", Nameen);
                // Example: with locale "ru", Nameru "B" and Name "A", the Nameru attribute ends up
                // as "A" while Nameen keeps its own value. Read reverses this by picking Nameru
                // for Name under "ru".
                if (ConfigurationSettings.Locale() == "ru")
                {
                    element.SetAttribute("Nameru", Name);
                }
                else
                {
                    element.SetAttribute("Nameen", Name);
                }

                // Settings serialise themselves into this child. Read looks it up again by the
                // same element name.
                XmlElement eSettings = element.OwnerDocument.CreateElement("Settings");
                element.AppendChild(eSettings);

                settings.Write(eSettings);

                XmlElement eAULs = element.OwnerDocument.CreateElement("AULs");
                element.AppendChild(eAULs);

                // Entries are written in list order, each into its own AUL element under AULs.
                foreach (AULInGame a in AULs)
                {
                    XmlElement eAUL = element.OwnerDocument.CreateElement("AUL");
                    eAULs.AppendChild(eAUL);

                    a.Write(eAUL);
                }

            }
            catch (Exception)
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        /// <summary>
        /// Restores a team written by Write. It expects the version attribute, a Settings child and
        /// an AULs child; the settings object is filled in place and the AUL list is rebuilt.
        /// </summary>
        public void Read(XmlElement element)
        {
            try
            {
                // double.Parse throws FormatException when the attribute is missing, because
                // GetAttribute then returns an empty string. The catch block logs that and
                // rethrows.
                double SERIALIZATION_VERSION = double.Parse(element.GetAttribute("SERIALIZATION_VERSION"));

                // A missing attribute reads as an empty string. The setters notify and may queue a
                // database write through updateTeamInfo.
                Nameru = element.GetAttribute("Nameru");
                Nameen = element.GetAttribute("Nameen");
                // Picks the name for the current locale, mirroring Write, and goes through the
                // setter so Name notifies as well.
                Name = (ConfigurationSettings.Locale() == "ru") ? Nameru : Nameen;

                // The indexer returns the first child element named Settings, or null when there
                // is none.
                XmlElement eSettings = element["Settings"];

                settings.Read(eSettings);

                // Cleared before the loop so that entries from an earlier read do not remain.
                // Nothing here adds the new entries to the list; each one is attached through its
                // own MoveToTeam call.
                AULs = ImmutableArray<AULInGame>.Empty;

                // Enumerating an XmlElement walks all its child nodes. A node that is not an
                // element, such as a comment, becomes null through the 'as' cast.
                foreach (object eAUL in element["AULs"])
                {
                    // Each entry is created against this team's script and filled from XML before
                    // being attached to this team.
                    AULInGame a = new AULInGame(null, script);
                    a.Read(eAUL as XmlElement);
                    a.MoveToTeam(this);
                }

            }
            catch (Exception)
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        #endregion

        #region loadFromSettings

        /// <summary>
        /// Static lookup shared by all teams: for each colour, the code to use at each of the
        /// levels 100, 75, 50, 25 and 0. Level 100 gives the colour's own enum value and level 0
        /// gives off; the off colour gives off at every level. Only these five keys exist, so any
        /// other level has no entry.
        /// </summary>
        public static Dictionary<TeamColor, Dictionary<byte, ushort>>
                        TeamColorBrightness = new Dictionary<TeamColor, Dictionary<byte, ushort>>
        {
            {
                TeamColor.yellow,
                new Dictionary<byte, ushort>
                {
                    { 100, (ushort)TeamColor.yellow },
                    {  75, 616 },
                    {  50, 104 },
                    {  25, 70 },
                    {   0, (ushort)TeamColor.off }
                }
            },
            {
                TeamColor.orange,
                new Dictionary<byte, ushort>
                {
                    { 100, (ushort)TeamColor.orange },
                    {  75, 72 },
                    {  50, 54 },
                    {  25, 36 },
                    {   0, (ushort)TeamColor.off }
                }
            },
            {
                TeamColor.red,
                new Dictionary<byte, ushort>
                {
                    { 100, (ushort)TeamColor.red },
                    {  75, 40 },
                    {  50, 6 },
                    {  25, 4 },
                    {   0, (ushort)TeamColor.off }
                }
            },
            {
                TeamColor.green,
                new Dictionary<byte, ushort>
                {
                    { 100, (ushort)TeamColor.green },
                    {  75, 610 },
                    {  50, 64 },
                    {  25, 32 },
                    {   0, (ushort)TeamColor.off }
                }
            },
            {
                TeamColor.lime,
                new Dictionary<byte, ushort>
                {
                    { 100, (ushort)TeamColor.lime },
                    {  75, 132 },
                    {  50, 100 },
                    {  25, 66 },
                    {   0, (ushort)TeamColor.off }
                }
            },
            {
                TeamColor.pervenche,
                new Dictionary<byte, ushort>
                {
                    { 100, (ushort)TeamColor.pervenche },
                    {  75, 2116 },
                    {  50, 1058 },
                    {  25, 529 },
                    {   0, (ushort)TeamColor.off }
                }
            },
            {
                TeamColor.blue,
                new Dictionary<byte, ushort>
                {
                    { 100, (ushort)TeamColor.blue },
                    {  75, 2146 },
                    {  50, 1600 },
                    {  25, 1056 },
                    {   0, (ushort)TeamColor.off }
                }
            },
            {
                TeamColor.aqua,
                new Dictionary<byte, ushort>
                {
                    { 100, (ushort)TeamColor.aqua },
                    {  75, 2178 },
                    {  50, 1634 },
                    {  25, 1090 },
                    {   0, (ushort)TeamColor.off }
                }
            },
            {
                TeamColor.fuchsia,
                new Dictionary<byte, ushort>
                {
                    { 100, (ushort)TeamColor.fuchsia },
                    {  75, 2056 },
                    {  50, 1542 },
                    {  25, 1028 },
                    {   0, (ushort)TeamColor.off }
                }
            },
            {
                TeamColor.white,
                new Dictionary<byte, ushort>
                {
                    { 100, (ushort)TeamColor.white },
                    {  75, 2184 },
                    {  50, 1638 },
                    {  25, 1092 },
                    {   0, (ushort)TeamColor.off }
                }
            },
            {
                TeamColor.off,
                new Dictionary<byte, ushort>
                {
                    { 100, (ushort)TeamColor.off },
                    {  75, (ushort)TeamColor.off },
                    {  50, (ushort)TeamColor.off },
                    {  25, (ushort)TeamColor.off },
                    {   0, (ushort)TeamColor.off },
                }
            }
        };

        /// <summary>
        /// Parses an '@'-separated settings string into this team's settings. The parameter shadows
        /// the settings property, which is why the code writes this.settings. Each enum field falls
        /// back to a fixed default when its parse yields null; a short string throws
        /// IndexOutOfRangeException, which is logged and rethrown, and fields assigned before that
        /// point keep their new values.
        /// </summary>
        public void loadFromSettings(string settings)
        {
            try
            {
                // Splitting an empty string gives a single empty field, so ss[0] always exists. A
                // null argument throws before this point.
                string[] ss = settings.Split('@');

                int i = 0;
                // A leading "ver2" marker selects the compact layout: 17 fields, with the marker
                // at index 0 and the zone flag at index 16.
                if (ss[i] == "ver2")
                {
                    i++;

                    // Colours default to yellow when unparsed.
                    this.settings.color100 = ss[i++].TryParseOrNull<TeamColor>() ?? TeamColor.yellow;
                    this.settings.colorDeath = ss[i++].TryParseOrNull<TeamColor>() ?? TeamColor.yellow;
                    this.settings.colorDamaged = ss[i++].TryParseOrNull<TeamColor>() ?? TeamColor.yellow;

                    // Frequencies default to tcf0_2s, the first non-off value, not to tcfOff.
                    this.settings.color100Frequency = ss[i++].TryParseOrNull<TeamColorFrequency>() ?? TeamColorFrequency.tcf0_2s;
                    this.settings.colorDeathFrequency = ss[i++].TryParseOrNull<TeamColorFrequency>() ?? TeamColorFrequency.tcf0_2s;
                    this.settings.colorDamagedFrequency = ss[i++].TryParseOrNull<TeamColorFrequency>() ?? TeamColorFrequency.tcf0_2s;

                    // Defaults to tu0_0s, which is 0.
                    this.settings.timeUnbreakable = ss[i++].TryParseOrNull<TimeUnbreakable>() ?? TimeUnbreakable.tu0_0s;

                    this.settings.timeBetweenShots = ss[i++].TryParseOrNull<TimeBetweenShots>() ?? TimeBetweenShots.tbs0_25s;

                    // Defaults to hp1, which is 0. timeRevival below defaults to tr0, also 0.
                    this.settings.healthPoints = ss[i++].TryParseOrNull<HealthPoints>() ?? HealthPoints.hp1;

                    this.settings.timeRevival = ss[i++].TryParseOrNull<TimeRevival>() ?? TimeRevival.tr0;

                    // Defaults to ts0_25s, which is 1, not tsOff.
                    this.settings.timeShock = ss[i++].TryParseOrNull<TimeShock>() ?? TimeShock.ts0_25s;

                    // The four damage fields default to d0. They are read in the order left,
                    // right, back, blaster.
                    this.settings.damageFromEnemyLeft = ss[i++].TryParseOrNull<Damage>() ?? Damage.d0;
                    this.settings.damageFromEnemyRight = ss[i++].TryParseOrNull<Damage>() ?? Damage.d0;
                    this.settings.damageFromEnemyBack = ss[i++].TryParseOrNull<Damage>() ?? Damage.d0;
                    this.settings.damageFromEnemyBlaster = ss[i++].TryParseOrNull<Damage>() ?? Damage.d0;

                    // bool.Parse accepts only "True" or "False" in any letter case; anything else
                    // throws FormatException.
                    this.settings.isZoneUsed = bool.Parse(ss[i]);
                }
                else
                {
                    // Layout without a marker: 24 fields. Only indices 0, 5, 6, 7 and 12 to 23 are
                    // read; indices 1 to 4 and 8 to 11 are stepped over by the bare increments.
                    this.settings.color100 = ss[i++].TryParseOrNull<TeamColor>() ?? TeamColor.yellow;
                    // These four increments skip indices 1 to 4, so colorDeath is read from index
                    // 5.
                    i++;
                    i++;
                    i++;
                    i++;
                    this.settings.colorDeath = ss[i++].TryParseOrNull<TeamColor>() ?? TeamColor.yellow;
                    this.settings.colorDamaged = ss[i++].TryParseOrNull<TeamColor>() ?? TeamColor.yellow;

                    this.settings.color100Frequency = ss[i++].TryParseOrNull<TeamColorFrequency>() ?? TeamColorFrequency.tcf0_2s;
                    // These four increments skip indices 8 to 11, so colorDeathFrequency is read
                    // from index 12.
                    i++;
                    i++;
                    i++;
                    i++;
                    this.settings.colorDeathFrequency = ss[i++].TryParseOrNull<TeamColorFrequency>() ?? TeamColorFrequency.tcf0_2s;
                    this.settings.colorDamagedFrequency = ss[i++].TryParseOrNull<TeamColorFrequency>() ?? TeamColorFrequency.tcf0_2s;

                    this.settings.timeUnbreakable = ss[i++].TryParseOrNull<TimeUnbreakable>() ?? TimeUnbreakable.tu0_0s;

                    this.settings.timeBetweenShots = ss[i++].TryParseOrNull<TimeBetweenShots>() ?? TimeBetweenShots.tbs0_25s;

                    this.settings.healthPoints = ss[i++].TryParseOrNull<HealthPoints>() ?? HealthPoints.hp1;

                    this.settings.timeRevival = ss[i++].TryParseOrNull<TimeRevival>() ?? TimeRevival.tr0;

                    this.settings.timeShock = ss[i++].TryParseOrNull<TimeShock>() ?? TimeShock.ts0_25s;

                    this.settings.damageFromEnemyLeft = ss[i++].TryParseOrNull<Damage>() ?? Damage.d0;
                    this.settings.damageFromEnemyRight = ss[i++].TryParseOrNull<Damage>() ?? Damage.d0;
                    this.settings.damageFromEnemyBack = ss[i++].TryParseOrNull<Damage>() ?? Damage.d0;
                    this.settings.damageFromEnemyBlaster = ss[i++].TryParseOrNull<Damage>() ?? Damage.d0;

                    // Index 23. Example: a marker-less string of 23 fields fails here with
                    // IndexOutOfRangeException.
                    this.settings.isZoneUsed = bool.Parse(ss[i]);
                }
            }
            catch (Exception)
            {
                // Whichever layout fails, the exception is logged with this team and rethrown to
                // the caller.
                xLog.LogMethod(this);
                throw;
            }

        }

        #endregion

        #region IComparable

        /// <summary>
        /// Raised through the NotifyPropertyChanged extension by every notifying setter. Clone code
        /// that writes fields directly raises nothing.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Orders teams by teamNumber; the same instance compares as 0. Any other argument,
        /// including null, throws ArgumentException, which is logged and rethrown.
        /// </summary>
        public int CompareTo(object obj)
        {
            try
            {
                if (obj is Team)
                {
                    // Example: team 1 compared with team 3 gives a negative result. Two distinct
                    // teams with the same frozen number compare as 0.
                    return (obj.Equals(this) ? 0 : teamNumber.CompareTo(((Team)obj).teamNumber));
                }

                // Thrown inside the try so that the catch logs it before rethrowing.
                throw new ArgumentException();
            }
            catch (Exception)
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        #endregion

        /// <summary>
        /// Both Write and Read declare a local of the same name, and the local hides this field
        /// inside those methods.
        /// </summary>
        private const double SERIALIZATION_VERSION = 1;

        #region TeamColor

        /// <summary>
        /// Colour codes stored in a 16-bit value. TeamColorBrightness returns these values for
        /// level 100, and off is 0.
        /// </summary>
        public enum TeamColor: ushort
        {
            yellow = 650,
            orange = 74,
            red = 42,
            green = 1186,
            lime = 678,
            pervenche = 2662,
            blue = 2692,
            aqua = 2722,
            fuchsia = 2602,
            white = 2730,
            /// <summary>
            /// loadFromSettings never uses this as a fallback; unparsed colours become yellow.
            /// </summary>
            off = 0
        }

        #endregion

        #region HealthPoints

        /// <summary>
        /// Two-bit codes; the four names cover every value from 0 to 3.
        /// </summary>
        public enum HealthPoints : byte
        {
            hp1  = 0b00, // 1 хит
            hp5  = 0b01, // 5 хитов
            hp10 = 0b10, //10 хитов
            hp15 = 0b11, //15 хитов

        }
        #endregion 

        #region TimeRevival

        /// <summary>
        /// Names match their values, from 0 to 63, so only the low six bits are used.
        /// </summary>
        public enum TimeRevival : byte
        {
            tr0  = 0x00, // 0x00
            tr1  = 0x01, // 0x01
            tr2  = 0x02, // 0x02
            tr3  = 0x03, // 0x03
            tr4  = 0x04, // 0x04
            tr5  = 0x05, // 0x05
            tr6  = 0x06, // 0x06
            tr7  = 0x07, // 0x07
            tr8  = 0x08, // 0x08
            tr9  = 0x09, // 0x09
            tr10 = 0x0A, // 0x0A
            tr11 = 0x0B, // 0x0B
            tr12 = 0x0C, // 0x0C
            tr13 = 0x0D, // 0x0D
            tr14 = 0x0E, // 0x0E
            tr15 = 0x0F, // 0x0F
            tr16 = 0x10, // 0x10
            tr17 = 0x11, // 0x11
            tr18 = 0x12, // 0x12
            tr19 = 0x13, // 0x13
            tr20 = 0x14, // 0x14
            tr21 = 0x15, // 0x15
            tr22 = 0x16, // 0x16
            tr23 = 0x17, // 0x17
            tr24 = 0x18, // 0x18
            tr25 = 0x19, // 0x19
            tr26 = 0x1A, // 0x1A
            tr27 = 0x1B, // 0x1B
            tr28 = 0x1C, // 0x1C
            tr29 = 0x1D, // 0x1D
            tr30 = 0x1E, // 0x1E
            tr31 = 0x1F, // 0x1F
            tr32 = 0x20, // 0x20
            tr33 = 0x21, // 0x21
            tr34 = 0x22, // 0x22
            tr35 = 0x23, // 0x23
            tr36 = 0x24, // 0x24
            tr37 = 0x25, // 0x25
            tr38 = 0x26, // 0x26
            tr39 = 0x27, // 0x27
            tr40 = 0x28, // 0x28
            tr41 = 0x29, // 0x29
            tr42 = 0x2A, // 0x2A
            tr43 = 0x2B, // 0x2B
            tr44 = 0x2C, // 0x2C
            tr45 = 0x2D, // 0x2D
            tr46 = 0x2E, // 0x2E
            tr47 = 0x2F, // 0x2F
            tr48 = 0x30, // 0x30
            tr49 = 0x31, // 0x31
            tr50 = 0x32, // 0x32
            tr51 = 0x33, // 0x33
            tr52 = 0x34, // 0x34
            tr53 = 0x35, // 0x35
            tr54 = 0x36, // 0x36
            tr55 = 0x37, // 0x37
            tr56 = 0x38, // 0x38
            tr57 = 0x39, // 0x39
            tr58 = 0x3A, // 0x3A
            tr59 = 0x3B, // 0x3B
            tr60 = 0x3C, // 0x3C
            tr61 = 0x3D, // 0x3D
            tr62 = 0x3E, // 0x3E
            tr63 = 0x3F, // 0x3F
        }

        #endregion

        #region TimeShock

        /// <summary>
        /// One step is a quarter second: seconds equal the value divided by 4. Example: ts2_50s is
        /// 0x0A, 10 / 4 = 2.5. The list covers every byte value up to 0xFF, 63.75 s.
        /// </summary>
        public enum TimeShock : byte
        {
            /// <summary>
            /// Zero is a separate off value; loadFromSettings falls back to ts0_25s instead.
            /// </summary>
            tsOff  = 0x00, // 0x00 - выкл
            ts0_25s = 0x01, // 0x01 - 0.25 sec
            ts0_50s = 0x02, // 0x02 - 0.5 sec
            ts0_75s = 0x03, // 0x03 - 0.75 sec
            ts1_00s = 0x04, // 0x04 - 1 sec
            ts1_25s = 0x05, // 0x05 - 1.25 sec
            ts1_50s = 0x06, // 0x06 - 1.5 sec
            ts1_75s = 0x07, // 0x07 - 1.75 sec
            ts2_00s = 0x08, // 0x08 - 2 sec
            ts2_25s = 0x09, // 0x09 - 2.25 sec
            ts2_50s = 0x0A, // 0x0A - 2.5 sec
            ts2_75s = 0x0B, // 0x0B - 2.75 sec
            ts3_00s = 0x0C, // 0x0C - 3 sec
            ts3_25s = 0x0D, // 0x0D - 3.25 sec
            ts3_50s = 0x0E, // 0x0E - 3.5 sec
            ts3_75s = 0x0F, // 0x0F - 3.75 sec
            ts4_00s = 0x10, // 0x10 - 4 sec
            ts4_25s = 0x11, // 0x11 - 4.25 sec
            ts4_50s = 0x12, // 0x12 - 4.5 sec
            ts4_75s = 0x13, // 0x13 - 4.75 sec
            ts5_00s = 0x14, // 0x14 - 5 sec
            ts5_25s = 0x15, // 0x15 - 5.25 sec
            ts5_50s = 0x16, // 0x16 - 5.5 sec
            ts5_75s = 0x17, // 0x17 - 5.75 sec
            ts6_00s = 0x18, // 0x18 - 6 sec
            ts6_25s = 0x19, // 0x19 - 6.25 sec
            ts6_50s = 0x1A, // 0x1A - 6.5 sec
            ts6_75s = 0x1B, // 0x1B - 6.75 sec
            ts7_00s = 0x1C, // 0x1C - 7 sec
            ts7_25s = 0x1D, // 0x1D - 7.25 sec
            ts7_50s = 0x1E, // 0x1E - 7.5 sec
            ts7_75s = 0x1F, // 0x1F - 7.75 sec
            ts8_00s = 0x20, // 0x20 - 8 sec
            ts8_25s = 0x21, // 0x21 - 8.25 sec
            ts8_50s = 0x22, // 0x22 - 8.5 sec
            ts8_75s = 0x23, // 0x23 - 8.75 sec
            ts9_00s = 0x24, // 0x24 - 9 sec
            ts9_25s = 0x25, // 0x25 - 9.25 sec
            ts9_50s = 0x26, // 0x26 - 9.5 sec
            ts9_75s = 0x27, // 0x27 - 9.75 sec
            ts10_00s = 0x28, // 0x28 - 10 sec
            ts10_25s = 0x29, // 0x29 - 10.25 sec
            ts10_50s = 0x2A, // 0x2A - 10.5 sec
            ts10_75s = 0x2B, // 0x2B - 10.75 sec
            ts11_00s = 0x2C, // 0x2C - 11 sec
            ts11_25s = 0x2D, // 0x2D - 11.25 sec
            ts11_50s = 0x2E, // 0x2E - 11.5 sec
            ts11_75s = 0x2F, // 0x2F - 11.75 sec
            ts12_00s = 0x30, // 0x30 - 12 sec
            ts12_25s = 0x31, // 0x31 - 12.25 sec
            ts12_50s = 0x32, // 0x32 - 12.5 sec
            ts12_75s = 0x33, // 0x33 - 12.75 sec
            ts13_00s = 0x34, // 0x34 - 13 sec
            ts13_25s = 0x35, // 0x35 - 13.25 sec
            ts13_50s = 0x36, // 0x36 - 13.5 sec
            ts13_75s = 0x37, // 0x37 - 13.75 sec
            ts14_00s = 0x38, // 0x38 - 14 sec
            ts14_25s = 0x39, // 0x39 - 14.25 sec
            ts14_50s = 0x3A, // 0x3A - 14.5 sec
            ts14_75s = 0x3B, // 0x3B - 14.75 sec
            ts15_00s = 0x3C, // 0x3C - 15 sec
            ts15_25s = 0x3D, // 0x3D - 15.25 sec
            ts15_50s = 0x3E, // 0x3E - 15.5 sec
            ts15_75s = 0x3F, // 0x3F - 15.75 sec
            ts16_00s = 0x40, // 0x40 - 16 sec
            ts16_25s = 0x41, // 0x41 - 16.25 sec
            ts16_50s = 0x42, // 0x42 - 16.5 sec
            ts16_75s = 0x43, // 0x43 - 16.75 sec
            ts17_00s = 0x44, // 0x44 - 17 sec
            ts17_25s = 0x45, // 0x45 - 17.25 sec
            ts17_50s = 0x46, // 0x46 - 17.5 sec
            ts17_75s = 0x47, // 0x47 - 17.75 sec
            ts18_00s = 0x48, // 0x48 - 18 sec
            ts18_25s = 0x49, // 0x49 - 18.25 sec
            ts18_50s = 0x4A, // 0x4A - 18.5 sec
            ts18_75s = 0x4B, // 0x4B - 18.75 sec
            ts19_00s = 0x4C, // 0x4C - 19 sec
            ts19_25s = 0x4D, // 0x4D - 19.25 sec
            ts19_50s = 0x4E, // 0x4E - 19.5 sec
            ts19_75s = 0x4F, // 0x4F - 19.75 sec
            ts20_00s = 0x50, // 0x50 - 20 sec
            ts20_25s = 0x51, // 0x51 - 20.25 sec
            ts20_50s = 0x52, // 0x52 - 20.5 sec
            ts20_75s = 0x53, // 0x53 - 20.75 sec
            ts21_00s = 0x54, // 0x54 - 21 sec
            ts21_25s = 0x55, // 0x55 - 21.25 sec
            ts21_50s = 0x56, // 0x56 - 21.5 sec
            ts21_75s = 0x57, // 0x57 - 21.75 sec
            ts22_00s = 0x58, // 0x58 - 22 sec
            ts22_25s = 0x59, // 0x59 - 22.25 sec
            ts22_50s = 0x5A, // 0x5A - 22.5 sec
            ts22_75s = 0x5B, // 0x5B - 22.75 sec
            ts23_00s = 0x5C, // 0x5C - 23 sec
            ts23_25s = 0x5D, // 0x5D - 23.25 sec
            ts23_50s = 0x5E, // 0x5E - 23.5 sec
            ts23_75s = 0x5F, // 0x5F - 23.75 sec
            ts24_00s = 0x60, // 0x60 - 24 sec
            ts24_25s = 0x61, // 0x61 - 24.25 sec
            ts24_50s = 0x62, // 0x62 - 24.5 sec
            ts24_75s = 0x63, // 0x63 - 24.75 sec
            ts25_00s = 0x64, // 0x64 - 25 sec
            ts25_25s = 0x65, // 0x65 - 25.25 sec
            ts25_50s = 0x66, // 0x66 - 25.5 sec
            ts25_75s = 0x67, // 0x67 - 25.75 sec
            ts26_00s = 0x68, // 0x68 - 26 sec
            ts26_25s = 0x69, // 0x69 - 26.25 sec
            ts26_50s = 0x6A, // 0x6A - 26.5 sec
            ts26_75s = 0x6B, // 0x6B - 26.75 sec
            ts27_00s = 0x6C, // 0x6C - 27 sec
            ts27_25s = 0x6D, // 0x6D - 27.25 sec
            ts27_50s = 0x6E, // 0x6E - 27.5 sec
            ts27_75s = 0x6F, // 0x6F - 27.75 sec
            ts28_00s = 0x70, // 0x70 - 28 sec
            ts28_25s = 0x71, // 0x71 - 28.25 sec
            ts28_50s = 0x72, // 0x72 - 28.5 sec
            ts28_75s = 0x73, // 0x73 - 28.75 sec
            ts29_00s = 0x74, // 0x74 - 29 sec
            ts29_25s = 0x75, // 0x75 - 29.25 sec
            ts29_50s = 0x76, // 0x76 - 29.5 sec
            ts29_75s = 0x77, // 0x77 - 29.75 sec
            ts30_00s = 0x78, // 0x78 - 30 sec
            ts30_25s = 0x79, // 0x79 - 30.25 sec
            ts30_50s = 0x7A, // 0x7A - 30.5 sec
            ts30_75s = 0x7B, // 0x7B - 30.75 sec
            ts31_00s = 0x7C, // 0x7C - 31 sec
            ts31_25s = 0x7D, // 0x7D - 31.25 sec
            ts31_50s = 0x7E, // 0x7E - 31.5 sec
            ts31_75s = 0x7F, // 0x7F - 31.75 sec
            ts32_00s = 0x80, // 0x80 - 32 sec
            ts32_25s = 0x81, // 0x81 - 32.25 sec
            ts32_50s = 0x82, // 0x82 - 32.5 sec
            ts32_75s = 0x83, // 0x83 - 32.75 sec
            ts33_00s = 0x84, // 0x84 - 33 sec
            ts33_25s = 0x85, // 0x85 - 33.25 sec
            ts33_50s = 0x86, // 0x86 - 33.5 sec
            ts33_75s = 0x87, // 0x87 - 33.75 sec
            ts34_00s = 0x88, // 0x88 - 34 sec
            ts34_25s = 0x89, // 0x89 - 34.25 sec
            ts34_50s = 0x8A, // 0x8A - 34.5 sec
            ts34_75s = 0x8B, // 0x8B - 34.75 sec
            ts35_00s = 0x8C, // 0x8C - 35 sec
            ts35_25s = 0x8D, // 0x8D - 35.25 sec
            ts35_50s = 0x8E, // 0x8E - 35.5 sec
            ts35_75s = 0x8F, // 0x8F - 35.75 sec
            ts36_00s = 0x90, // 0x90 - 36 sec
            ts36_25s = 0x91, // 0x91 - 36.25 sec
            ts36_50s = 0x92, // 0x92 - 36.5 sec
            ts36_75s = 0x93, // 0x93 - 36.75 sec
            ts37_00s = 0x94, // 0x94 - 37 sec
            ts37_25s = 0x95, // 0x95 - 37.25 sec
            ts37_50s = 0x96, // 0x96 - 37.5 sec
            ts37_75s = 0x97, // 0x97 - 37.75 sec
            ts38_00s = 0x98, // 0x98 - 38 sec
            ts38_25s = 0x99, // 0x99 - 38.25 sec
            ts38_50s = 0x9A, // 0x9A - 38.5 sec
            ts38_75s = 0x9B, // 0x9B - 38.75 sec
            ts39_00s = 0x9C, // 0x9C - 39 sec
            ts39_25s = 0x9D, // 0x9D - 39.25 sec
            ts39_50s = 0x9E, // 0x9E - 39.5 sec
            ts39_75s = 0x9F, // 0x9F - 39.75 sec
            ts40_00s = 0xA0, // 0xA0 - 40 sec
            ts40_25s = 0xA1, // 0xA1 - 40.25 sec
            ts40_50s = 0xA2, // 0xA2 - 40.5 sec
            ts40_75s = 0xA3, // 0xA3 - 40.75 sec
            ts41_00s = 0xA4, // 0xA4 - 41 sec
            ts41_25s = 0xA5, // 0xA5 - 41.25 sec
            ts41_50s = 0xA6, // 0xA6 - 41.5 sec
            ts41_75s = 0xA7, // 0xA7 - 41.75 sec
            ts42_00s = 0xA8, // 0xA8 - 42 sec
            ts42_25s = 0xA9, // 0xA9 - 42.25 sec
            ts42_50s = 0xAA, // 0xAA - 42.5 sec
            ts42_75s = 0xAB, // 0xAB - 42.75 sec
            ts43_00s = 0xAC, // 0xAC - 43 sec
            ts43_25s = 0xAD, // 0xAD - 43.25 sec
            ts43_50s = 0xAE, // 0xAE - 43.5 sec
            ts43_75s = 0xAF, // 0xAF - 43.75 sec
            ts44_00s = 0xB0, // 0xB0 - 44 sec
            ts44_25s = 0xB1, // 0xB1 - 44.25 sec
            ts44_50s = 0xB2, // 0xB2 - 44.5 sec
            ts44_75s = 0xB3, // 0xB3 - 44.75 sec
            ts45_00s = 0xB4, // 0xB4 - 45 sec
            ts45_25s = 0xB5, // 0xB5 - 45.25 sec
            ts45_50s = 0xB6, // 0xB6 - 45.5 sec
            ts45_75s = 0xB7, // 0xB7 - 45.75 sec
            ts46_00s = 0xB8, // 0xB8 - 46 sec
            ts46_25s = 0xB9, // 0xB9 - 46.25 sec
            ts46_50s = 0xBA, // 0xBA - 46.5 sec
            ts46_75s = 0xBB, // 0xBB - 46.75 sec
            ts47_00s = 0xBC, // 0xBC - 47 sec
            ts47_25s = 0xBD, // 0xBD - 47.25 sec
            ts47_50s = 0xBE, // 0xBE - 47.5 sec
            ts47_75s = 0xBF, // 0xBF - 47.75 sec
            ts48_00s = 0xC0, // 0xC0 - 48 sec
            ts48_25s = 0xC1, // 0xC1 - 48.25 sec
            ts48_50s = 0xC2, // 0xC2 - 48.5 sec
            ts48_75s = 0xC3, // 0xC3 - 48.75 sec
            ts49_00s = 0xC4, // 0xC4 - 49 sec
            ts49_25s = 0xC5, // 0xC5 - 49.25 sec
            ts49_50s = 0xC6, // 0xC6 - 49.5 sec
            ts49_75s = 0xC7, // 0xC7 - 49.75 sec
            ts50_00s = 0xC8, // 0xC8 - 50 sec
            ts50_25s = 0xC9, // 0xC9 - 50.25 sec
            ts50_50s = 0xCA, // 0xCA - 50.5 sec
            ts50_75s = 0xCB, // 0xCB - 50.75 sec
            ts51_00s = 0xCC, // 0xCC - 51 sec
            ts51_25s = 0xCD, // 0xCD - 51.25 sec
            ts51_50s = 0xCE, // 0xCE - 51.5 sec
            ts51_75s = 0xCF, // 0xCF - 51.75 sec
            ts52_00s = 0xD0, // 0xD0 - 52 sec
            ts52_25s = 0xD1, // 0xD1 - 52.25 sec
            ts52_50s = 0xD2, // 0xD2 - 52.5 sec
            ts52_75s = 0xD3, // 0xD3 - 52.75 sec
            ts53_00s = 0xD4, // 0xD4 - 53 sec
            ts53_25s = 0xD5, // 0xD5 - 53.25 sec
            ts53_50s = 0xD6, // 0xD6 - 53.5 sec
            ts53_75s = 0xD7, // 0xD7 - 53.75 sec
            ts54_00s = 0xD8, // 0xD8 - 54 sec
            ts54_25s = 0xD9, // 0xD9 - 54.25 sec
            ts54_50s = 0xDA, // 0xDA - 54.5 sec
            ts54_75s = 0xDB, // 0xDB - 54.75 sec
            ts55_00s = 0xDC, // 0xDC - 55 sec
            ts55_25s = 0xDD, // 0xDD - 55.25 sec
            ts55_50s = 0xDE, // 0xDE - 55.5 sec
            ts55_75s = 0xDF, // 0xDF - 55.75 sec
            ts56_00s = 0xE0, // 0xE0 - 56 sec
            ts56_25s = 0xE1, // 0xE1 - 56.25 sec
            ts56_50s = 0xE2, // 0xE2 - 56.5 sec
            ts56_75s = 0xE3, // 0xE3 - 56.75 sec
            ts57_00s = 0xE4, // 0xE4 - 57 sec
            ts57_25s = 0xE5, // 0xE5 - 57.25 sec
            ts57_50s = 0xE6, // 0xE6 - 57.5 sec
            ts57_75s = 0xE7, // 0xE7 - 57.75 sec
            ts58_00s = 0xE8, // 0xE8 - 58 sec
            ts58_25s = 0xE9, // 0xE9 - 58.25 sec
            ts58_50s = 0xEA, // 0xEA - 58.5 sec
            ts58_75s = 0xEB, // 0xEB - 58.75 sec
            ts59_00s = 0xEC, // 0xEC - 59 sec
            ts59_25s = 0xED, // 0xED - 59.25 sec
            ts59_50s = 0xEE, // 0xEE - 59.5 sec
            ts59_75s = 0xEF, // 0xEF - 59.75 sec
            ts60_00s = 0xF0, // 0xF0 - 60 sec
            ts60_25s = 0xF1, // 0xF1 - 60.25 sec
            ts60_50s = 0xF2, // 0xF2 - 60.5 sec
            ts60_75s = 0xF3, // 0xF3 - 60.75 sec
            ts61_00s = 0xF4, // 0xF4 - 61 sec
            ts61_25s = 0xF5, // 0xF5 - 61.25 sec
            ts61_50s = 0xF6, // 0xF6 - 61.5 sec
            ts61_75s = 0xF7, // 0xF7 - 61.75 sec
            ts62_00s = 0xF8, // 0xF8 - 62 sec
            ts62_25s = 0xF9, // 0xF9 - 62.25 sec
            ts62_50s = 0xFA, // 0xFA - 62.5 sec
            ts62_75s = 0xFB, // 0xFB - 62.75 sec
            ts63_00s = 0xFC, // 0xFC - 63 sec
            ts63_25s = 0xFD, // 0xFD - 63.25 sec
            ts63_50s = 0xFE, // 0xFE - 63.5 sec
            ts63_75s = 0xFF  // 0xFF - 63.75 sec
        }


        #endregion

        #region TeamColorFrequency

        /// <summary>
        /// Values step by 0.2 s: seconds equal the value times 0.2. Example: tcf1_0s is 5, and 5 ×
        /// 0.2 = 1.0. The range stops at 15, which is 3.0 s.
        /// </summary>
        public enum TeamColorFrequency : byte
        {
            tcfOff = 0x00, // 0x00
            tcf0_2s = 0x01, // 0x01
            tcf0_4s = 0x02, // 0x02
            tcf0_6s = 0x03, // 0x03
            tcf0_8s = 0x04, // 0x04
            tcf1_0s = 0x05, // 0x05
            tcf1_2s = 0x06, // 0x06
            tcf1_4s = 0x07, // 0x07
            tcf1_6s = 0x08, // 0x08
            tcf1_8s = 0x09, // 0x09
            tcf2_0s = 0x0A, // 0x0A
            tcf2_2s = 0x0B, // 0x0B
            tcf2_4s = 0x0C, // 0x0C
            tcf2_6s = 0x0D, // 0x0D
            tcf2_8s = 0x0E, // 0x0E
            tcf3_0s = 0x0F, // 0x0F
        }

        #endregion

        #region TimeUnbreakable

        /// <summary>
        /// Two scales share one byte. From 0 to 15 each step is 0.1 s; after that the values name
        /// whole seconds times 10.
        /// </summary>
        public enum TimeUnbreakable : byte
        {
            tu0_0s = 0x00, // 0x00
            tu0_1s = 0x01, // 0x01
            tu0_2s = 0x02, // 0x02
            tu0_3s = 0x03, // 0x03
            tu0_4s = 0x04, // 0x04
            tu0_5s = 0x05, // 0x05
            tu0_6s = 0x06, // 0x06
            tu0_7s = 0x07, // 0x07
            tu0_8s = 0x08, // 0x08
            tu0_9s = 0x09, // 0x09
            tu1_0s = 0x0A, // 0x0A
            tu1_1s = 0x0B, // 0x0B
            tu1_2s = 0x0C, // 0x0C
            tu1_3s = 0x0D, // 0x0D
            tu1_4s = 0x0E, // 0x0E
            tu1_5s = 0x0F, // 0x0F
            /// <summary>
            /// Example: 2 s is 0x14, which is 20 tenths. Values 16 to 19 have no name.
            /// </summary>
            tu2_0s = 0x14, // 0x14
            tu3_0s = 0x1E, // 0x1E
            tu4_0s = 0x28, // 0x28
            tu5_0s = 0x32, // 0x32
            tu6_0s = 0x3C, // 0x3C
            tu7_0s = 0x46, // 0x46
            tu8_0s = 0x50, // 0x50
            tu9_0s = 0x5A, // 0x5A
            tu10_0s = 0x64, // 0x64
            tu11_0s = 0x6E, // 0x6E
            tu12_0s = 0x78, // 0x78
            tu13_0s = 0x82, // 0x82
            tu14_0s = 0x8C, // 0x8C
            tu15_0s = 0x96, // 0x96
            tu16_0s = 0xA0, // 0xA0
            tu17_0s = 0xAA, // 0xAA
            tu18_0s = 0xB4, // 0xB4
            tu19_0s = 0xBE, // 0xBE
            tu20_0s = 0xC8, // 0xC8
        }

        #endregion

        #region TimeBetweenShots

        /// <summary>
        /// Offset by one step: seconds equal the value plus 1, times 0.25. Example: tbs1_00s is 3,
        /// and (3 + 1) × 0.25 = 1.0.
        /// </summary>
        public enum TimeBetweenShots : byte
        {
            /// <summary>
            /// Value 0 is the shortest interval, not off, and it is loadFromSettings' default.
            /// </summary>
            tbs0_25s = 0x00, //0x00
            tbs0_50s = 0x01, // 0x01
            tbs0_75s = 0x02, // 0x02
            tbs1_00s = 0x03, // 0x03
            tbs1_25s = 0x04, // 0x04
            tbs1_50s = 0x05, // 0x05
            tbs1_75s = 0x06, // 0x06
            tbs2_00s = 0x07, // 0x07
            tbs2_25s = 0x08, // 0x08
            tbs2_50s = 0x09, // 0x09
            tbs2_75s = 0x0A, // 0x0A
            tbs3_00s = 0x0B, // 0x0B
            tbs3_25s = 0x0C, // 0x0C
            tbs3_50s = 0x0D, // 0x0D
            tbs3_75s = 0x0E, // 0x0E
            tbs4_00s = 0x0F // 0x0F
        }

        #endregion

        #region Damage

        /// <summary>
        /// Names match their values, from 0 to 15, so four bits suffice. loadFromSettings reads one
        /// of these for each of the four hit directions.
        /// </summary>
        public enum Damage : byte
        {
            d0  = 0x00, // 0x00
            d1  = 0x01, // 0x01
            d2  = 0x02, // 0x02
            d3  = 0x03, // 0x03
            d4  = 0x04, // 0x04
            d5  = 0x05, // 0x05
            d6  = 0x06, // 0x06
            d7  = 0x07, // 0x07
            d8  = 0x08, // 0x08
            d9  = 0x09, // 0x09
            d10 = 0x0A, // 0x0A
            d11 = 0x0B, // 0x0B
            d12 = 0x0C, // 0x0C
            d13 = 0x0D, // 0x0D
            d14 = 0x0E, // 0x0E
            d15 = 0x0F, // 0x0F
        }

        #endregion
    }
}
