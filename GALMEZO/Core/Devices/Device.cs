/*
 * Base class for a networked device that keeps per-device settings, link statistics and a
 * background bring-up script. The constructor loads or creates the device's database row, copies
 * its settings into change-notifying properties and starts a one-second statistics timer. Each
 * timer tick rolls the command counters into ring buffers; after ten ticks with no successful
 * command it marks the device off, forgets the firmware and cancels the script. Assigning a new
 * firmwareID calls runScript, which runs reload, sound-table read, RAM write and jump in that
 * order. DisableAutorun and EnableAutorun hold and release scripts at their first await.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.Immutable;
using System.Collections.Generic;
using GALMEZO.Database;
using System.Reflection;
using GALMEZO.Core.Sounds;
using GALMEZO.Core.Commands;
using System.Runtime.CompilerServices;
using BaseExtentionLibrary;
using BaseExtentionLibrary.Extentions;

namespace GALMEZO.Core.Devices {
    public abstract partial class Device : INotifyPropertyChanged {

        static object _allDevicesLock = new object();
        /// <summary>
        /// Not read or written by the members shown here.
        /// </summary>
        static ImmutableArray<Device> _allDevices;

        /// <summary>
        /// Filters AllDevices down to its GameSet instances and builds a new array on every access,
        /// so repeated reads do not share one instance.
        /// </summary>
        public static ImmutableArray<GameSet> AllGameSets => AllDevices.Where(d => d is GameSet).Select(d => d as GameSet).ToImmutableArray();

        /// <summary>
        /// Indexed by ID through the address property, so with 80 entries only IDs 0 to 79 are
        /// valid; a larger ID throws IndexOutOfRangeException when address is read.
        /// </summary>
        protected static byte[] DEVICE_ADDRESSES = {
            //Игровые наборы
            0x0D /*13*/, 0x13 /*19*/, 0x15 /*21*/, 0x16 /*22*/, 0x19 /*25*/,
            0x1A /*26*/, 0x1B /*27*/, 0x23 /*35*/, 0x25 /*37*/, 0x26 /*38*/,
            0x29 /*41*/, 0x2A /*42*/, 0x2B /*43*/, 0x2C /*44*/, 0x2D /*45*/,
            0x31 /*49*/, 0x32 /*50*/, 0x33 /*51*/, 0x34 /*52*/, 0x35 /*53*/,
            0x36 /*54*/, 0x45 /*69*/, 0x46 /*70*/, 0x49 /*73*/, 0x4A /*74*/,
            0x4B /*75*/, 0x4C /*76*/, 0x4D /*77*/, 0x51 /*81*/, 0x52 /*82*/,
            0x53 /*83*/, 0x54 /*84*/, 0x56 /*86*/, 0x58 /*88*/, 0x59 /*89*/,
            0x5A /*90*/, 0x62 /*98*/, 0x63 /*99*/, 0x64 /*100*/, 0x65 /*101*/,
            0x66 /*102*/, 0x68 /*104*/, 0x69 /*105*/, 0x6A /*106*/, 0x6C /*108*/,
            0x89 /*137*/, 0x8A /*138*/, 0x8B /*139*/, 0x8C /*140*/, 0x8D /*141*/,
            0x91 /*145*/, 0x92 /*146*/, 0x93 /*147*/, 0x94 /*148*/, 0x95 /*149*/,
            0x96 /*150*/, 0x98 /*152*/, 0x99 /*153*/, 0x9A /*154*/, 0xA2 /*162*/,
            0xA3 /*163*/, 0xA4 /*164*/, 0xA5 /*165*/, 0xA6 /*166*/, 0xA8 /*168*/,
            0xA9 /*169*/, 0xAC /*172*/, 0xB1 /*177*/, 0xB2 /*178*/, 0xB4 /*180*/,
            0xC4 /*196*/, 0xC5 /*197*/, 0xC6 /*198*/, 0xC8 /*200*/, 0xC9 /*201*/,
            0xCA /*202*/, 0xCC /*204*/, 0xD1 /*209*/, 0xD2 /*210*/, 0xD4 /*212*/
        };

        /// <summary>
        /// Loads the embedded script resource on first use of Value. ExecutionAndPublication lets
        /// only one thread run the loader, and all devices share the resulting buffer. The buffer
        /// is sized to the stream length and filled by a single Read call.
        /// </summary>
        static Lazy<byte[]> ScriptData = new Lazy<byte[]>(() => {
            using (var s = Assembly.GetExecutingAssembly().GetManifestResourceStream("GALMEZO.Resources.Scripts.Scenario01.bin")) {
                byte[] scriptData = new byte[s.Length];
                s.Read(scriptData, 0, scriptData.Length);
                return scriptData;
            }
        }, LazyThreadSafetyMode.ExecutionAndPublication);

        /// <summary>
        /// Null means the firmware is unknown. The getter reports unknown as 0, so an unknown
        /// device counts as being in loader mode.
        /// </summary>
        private byte? _firmwareID;
        public byte firmwareID {
            get => _firmwareID ?? 0;
            set {
                // Only a real change starts the script, so repeating the same value does nothing.
                // Because null differs from 0, the first assignment after the timer clears the
                // backing field always counts as a change.
                if (_firmwareID != value) {
                    _firmwareID = value;
                    runScript();
                }
            }
        }
        /// <summary>
        /// Firmware 3 and 4 satisfy both this property and isInGameMode, because isInGameMode
        /// accepts any nonzero value.
        /// </summary>
        public bool isInLoaderMode => firmwareID == 0x00 || firmwareID == 0x03 || firmwareID == 0x04;
        public bool isInGameMode => firmwareID > 0;

        //Роль устройства в ИСУИТ-Кибер
        public byte ID { get; protected set; }
        /// <summary>
        /// One-based number used in the resource key built by the constructor; for example ID 4
        /// gives 5 and the key "gamesetName05".
        /// </summary>
        public int userFriendlyID => ID + 1;

        private Base _radioBase;
        public Base radioBase {
            get => _radioBase;
            set {
                // Remembers the most recent non-null base. Setting radioBase to null clears the
                // current base but leaves _lastRadioBase unchanged.
                if (value != null && value != _lastRadioBase) {
                    _lastRadioBase = value;
                }
                _radioBase = value;
            }
        }
        private Base _lastRadioBase;

        public byte address => DEVICE_ADDRESSES[ID];
        public ushort manufacturedDate { get; set; }
        public byte loaderVersion { get; set; }


        private byte _voltage = 80;
        public byte voltage {
            get => _voltage;
            set {
                _voltage = value;
                // voltagePercentage is derived from voltage, so both names are raised together.
                NotifyPropertyChanged(nameof(voltage), nameof(voltagePercentage));
            }
        }
        public byte voltagePercentage {
            get {
                // Maps raw values 70 to 80 onto 0 to 100 in steps of 10 and clamps values outside
                // that range. For example, 75 gives 50, the default 80 gives 100, 90 gives 200 and
                // is clamped to 100, and 65 gives -50 and is clamped to 0.
                int res = (voltage - 70) * 10;
                return (byte)(res < 0 ? 0 : res > 100 ? 100 : res);
            }
        }
        private byte _volume = 100;
        public byte volume {
            get => _volume;
            set {
                _volume = value;
                NotifyPropertyChanged(nameof(volume));
            }
        }
        private byte _power = 70;
        public byte power {
            get => _power;
            set {
                _power = value;
                NotifyPropertyChanged(nameof(power));
            }
        }
        private byte _brightness = 100;
        public byte brightness {
            get => _brightness;
            set {
                _brightness = value;
                NotifyPropertyChanged(nameof(brightness));
            }
        }
        private bool _isHandSensorEnabled = true;
        public bool isHandSensorEnabled {
            get => _isHandSensorEnabled;
            set {
                _isHandSensorEnabled = value;
                NotifyPropertyChanged(nameof(isHandSensorEnabled));
            }
        }

        private string _defaultName;
        public string DefaultName {
            get => _defaultName;
            set {
                _defaultName = value;
                // Also raises "playerName", because that property depends on DefaultName.
                NotifyPropertyChanged(nameof(DefaultName), "playerName");
            }
        }


        Dictionary<Sound.EventType, byte> _soundInfo;
        public Dictionary<Sound.EventType, byte> soundInfo {
            get => _soundInfo;
            set {
                _soundInfo = value;
            }
        }
        /// <summary>
        /// Returns null while soundInfo is null, for example during loadSoundInfoAsync, and for
        /// event types that are not in the table. The ?? is evaluated before the conditional
        /// operator.
        /// </summary>
        public byte? getSoundByType(Sound.EventType eventType) {
            try {
                return soundInfo?.ContainsKey(eventType) ?? false ? (byte?)soundInfo[eventType] : default;
            }
            catch {
                xLog.LogMethod(this);
                throw;
            }
        }

        protected Device(byte id) {
            try {
                ID = id;

                // Looks up the row whose GamesetId equals the device ID. If no row exists, it adds
                // one with full volume, power and brightness and the hand sensor on, and saves it
                // so the next start finds it.
                Gameset thisGameSetDB = DatabaseContext.BeginTransaction(db => {
                    Gameset dbGameset = db.Gamesets.FirstOrDefault(g => g.GamesetId == id);
                    if (dbGameset == null) {
                        dbGameset = new Gameset {
                            GamesetId = id,
                            Volume = 100,
                            Power = 100,
                            Brightness = 100,
                            IsHandSensorEnabled = true
                        };
                        db.Gamesets.Add(dbGameset);
                        db.SaveChanges();
                    }
                    return dbGameset;
                });

                // These setters raise PropertyChanged during construction, before the caller holds
                // the object.
                volume = thisGameSetDB.Volume;
                power = thisGameSetDB.Power;
                brightness = thisGameSetDB.Brightness;
                isHandSensorEnabled = thisGameSetDB.IsHandSensorEnabled;

                var defaultName = global::GALMEZO.Properties.Resources.ResourceManager.GetString($"gamesetName{userFriendlyID:D2}", global::GALMEZO.Properties.Resources.Culture);
                // A name stored in the database takes precedence over the localized default.
                DefaultName = thisGameSetDB.DefaultName ?? defaultName;
                if (this is GameSet gameSet) {
                    gameSet.enteredPlayerName = thisGameSetDB.Name;
                }

                //Стартуем таймер
                statTimer = new Timer(statTimerChangePeriod, null, 0, statIntervalMs);
            }
            catch {
                xLog.LogMethod(this);
                throw;
            }
        }

        //Статитстика по пакетам ------------------------------------------
        byte lastStatIdx = 0;
        int lastVisibleIndex = 0;
        const byte statIntervalsCount = 4;
        /// <summary>
        /// With 4 slots of 1000 ms, signalQuality covers roughly the last four seconds.
        /// </summary>
        const int statIntervalMs = 1000;
        int sendedCommandsInPeriod = 0;
        int successCommandsInPeriod = 0;
        int[] sendedCommands = new int[statIntervalsCount];
        int[] successCommands = new int[statIntervalsCount];

        const int visibleIntervalMs = 10000;
        /// <summary>
        /// 10000 / 1000 gives 10 slots, so the device stays on until ten ticks in a row record no
        /// success.
        /// </summary>
        bool[] visibleInPeriods = new bool[visibleIntervalMs / statIntervalMs];

        object statUpdatorLock = new object();
        Timer statTimer;
        bool _lastIsOn = false;

        /// <summary>
        /// Maximum number of InfoCommand attempts made by updateInfoAsync.
        /// </summary>
        int repeatTimes = 1000;

        /// <summary>
        /// Timer callback, serialized with updateStatistics and the readers through
        /// statUpdatorLock. It stores the counts of the closing period in the current ring slots,
        /// resets them and advances both indexes.
        /// </summary>
        private void statTimerChangePeriod(object stateInfo) {
            try {
                lock (statUpdatorLock) {

                    //Обновляем запись в массиве о том сколько раз мы отправляли команды и сколько команд мы выполнили
                    sendedCommands[lastStatIdx] = sendedCommandsInPeriod;
                    successCommands[lastStatIdx] = successCommandsInPeriod;

                    //Обновляем запись в массиве о том появился ли сигнал от карты
                    visibleInPeriods[lastVisibleIndex] = successCommandsInPeriod > 0;

                    //Сбрасываем счётчики
                    sendedCommandsInPeriod = 0;
                    successCommandsInPeriod = 0;

                    //Устанавливаем следующий индекс статистики
                    lastStatIdx++;
                    if (lastStatIdx >= statIntervalsCount) {
                        lastStatIdx = 0;
                    }

                    //Устанавливаем следующий индекс сигнала карты
                    lastVisibleIndex++;
                    if (lastVisibleIndex >= visibleInPeriods.Length) {
                        lastVisibleIndex = 0;
                    }

                    //Проверяем был ли хоть какой-то сигнал за все интервалы видимости
                    _lastIsOn = visibleInPeriods.Any(v => v);

                    //Если интервал видимости закончился, то сбрасываем прошивку
                    if (!_lastIsOn) {
                        // Writes the backing field directly, which bypasses the setter and does
                        // not start a script. The next assignment to firmwareID is then treated as
                        // a change and starts bring-up again.
                        _firmwareID = null;
                        RunProgress = 0;
                        // Stops any running bring-up, because its commands cannot reach a device
                        // that is off.
                        ctsForRunScript?.Cancel();
                    }

                    NotifyPropertyChanged(
                        nameof(signalQuality),
                        nameof(isOn));
                }
            }
            catch {
                xLog.LogMethod(this);
                throw;
            }
        }

        //Метод обновляет информацию о последней команде
        public void updateStatistics(bool isSuccess) {
            try {
                lock (statUpdatorLock) {
                    sendedCommandsInPeriod++;
                    if (isSuccess) {
                        successCommandsInPeriod++;
                    }
                }
            }
            catch {
                xLog.LogMethod(this);
                throw;
            }
        }

        public double signalQuality {
            get {
                lock (statUpdatorLock) {
                    var sended = sendedCommands.Sum();
                    // Success rate as a percentage over the stored periods; for example, 20 sent
                    // and 15 succeeded gives 75.0. It returns 0 when nothing was sent, which
                    // avoids division by zero.
                    return sended == 0 ? 0.0 : successCommands.Sum() * 100.0 / sended;
                }
            }
        }
        public bool isOn {
            get {
                lock (statUpdatorLock) {
                    return _lastIsOn;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(params string[] propertyNames) => INotifyPropertyChangedEx.NotifyPropertyChanged(this, PropertyChanged, propertyNames);

        //Метод обновляет информацию о устройстве, извлечённую из Infopacket
        public async Task updateInfoAsync() {
            try {
                // Stops at the first successful InfoCommand. After 1000 failures it returns
                // without an exception, so callers must check the mode properties again.
                for (int i = 0; i < repeatTimes; i++) {
                    var command = new InfoCommand(this);
                    await command.Enqueue();
                    if (command.isSuccessful) {
                        return;
                    }
                }
            }
            catch {
                xLog.LogMethod(this);
                throw;
            }
        }

        public async Task reloadAsync(CancellationToken? cancellationToken = null) {
            try {
                // Sends ReloadCommand and refreshes info until the firmware reads as loader mode,
                // with no limit on attempts; only the token can stop the loop.
                while (!isInLoaderMode) {
                    cancellationToken?.ThrowIfCancellationRequested();
                    await new ReloadCommand(this).Enqueue();
                    await updateInfoAsync();
                }
            }
            catch {
                xLog.LogMethod(this);
                throw;
            }
        }

        /// <summary>
        /// repeatTimes here hides the field and counts the allowed reload attempts. It returns true
        /// at once if the device is already in loader mode. With 2, it makes two reload attempts
        /// and returns false at the third check if the device is still not in loader mode; with 0
        /// and a device not in loader mode, it returns false without sending anything.
        /// </summary>
        public async Task<bool> reloadAsync(int repeatTimes = 0, CancellationToken? cancellationToken = null) {
            try {
                while (!isInLoaderMode) {
                    cancellationToken?.ThrowIfCancellationRequested();
                    repeatTimes--;
                    if (repeatTimes < 0) {
                        return false;
                    }

                    await new ReloadCommand(this).Enqueue();
                    await updateInfoAsync();
                }
                return true;
            }
            catch {
                xLog.LogMethod(this);
                throw;
            }
        }

        async Task executeRamAsync(CancellationToken? cancellationToken = null) {
            try {
                // Sends JumpCommand until the refreshed firmwareID is nonzero.
                while (!isInGameMode) {
                    cancellationToken?.ThrowIfCancellationRequested();
                    await new JumpCommand(this).Enqueue();
                    await updateInfoAsync();
                }
            }
            catch {
                xLog.LogMethod(this);
                throw;
            }
        }

        public async Task loadSoundInfoAsync(CancellationToken? cancellationToken = null) {
            try {
                // Cleared first so the loop runs and getSoundByType returns null until the new
                // table is ready. Failed reads are repeated until one succeeds or the token
                // cancels.
                soundInfo = null;
                while (soundInfo == null) {
                    cancellationToken?.ThrowIfCancellationRequested();

                    var command = new FlashReadPacketCommand(this, 256, 256);
                    await command.Enqueue();
                    if (command.isSuccessful) {

                        var lst = new List<ushort>();
                        // Parses 4-byte records starting at offset 16. The first ushort of a
                        // record must be nonzero, and zero ends the list; the second ushort is the
                        // event type.
                        for (int i = 16; i < command.ReadedData.Length; i += 4) {
                            var value = command.ReadedData.ToUInt16LittleEndian(i);
                            if (value == 0) {
                                break;
                            }
                            lst.Add(value);
                            lst.Add(command.ReadedData.ToUInt16LittleEndian(i + 2));
                        }

                        soundInfo = new Dictionary<Sound.EventType, byte>();
                        for (int i = 0; i < lst.Count; i += 2) {
                            var eventType = (Sound.EventType)lst[i + 1];
                            if (eventType != Sound.EventType.Custom && !soundInfo.ContainsKey(eventType)) {
                                // Maps each event type to the 1-based record number, and skipped
                                // records still count. For example, records with types A, Custom,
                                // A give only A→1, because Custom is skipped and the first A wins.
                                soundInfo.Add(eventType, (byte)(i / 2 + 1));
                            }
                        }
                    }
                }
            }
            catch {
                xLog.LogMethod(this);
                throw;
            }
        }

        private async Task writeToRamAsync(byte[] data, IProgress<double> progress = null, CancellationToken? cancellationToken = null) {
            // Firmware 3 and 4 skip the RAM write.
            if (firmwareID == 3 || firmwareID == 4) {
                return;
            }

            try {
                // Each batch holds 10 chunks of 28 bytes, which is 280 bytes, and reports progress
                // twice. For example, 1000 bytes give 4 batches and a half-step of 0.125.
                int globalStepsCount = (data.Length + 280 - 1) / 280;
                double progressStep = 1.0 / globalStepsCount / 2;
                double progressDone = 0.0;

                // The first four bytes of the script act as a marker. Once the first batch is in
                // RAM, RAM offset 0 must match them.
                uint controlData = data.ToUInt32LittleEndian(0);

                var commands = new List<Command>();
                ushort address = 0;
                while (address < data.Length) {
                    cancellationToken?.ThrowIfCancellationRequested();

                    RamReadCommand checkCommand;
                    // Repeated until the read succeeds; this loop does not check the token.
                    do {
                        checkCommand = new RamReadCommand(this, 0x00, 4);
                        await checkCommand.Enqueue();
                    } while (!checkCommand.isSuccessful);

                    var currentValue = checkCommand.ReadData.ToUInt32LittleEndian(0);

                    // A mismatch means RAM no longer holds the earlier batches, so progress and
                    // address both restart at 0. On the first pass address is already 0, so
                    // nothing changes.
                    if (currentValue != controlData) {
                        progressDone = 0;
                        address = 0;
                    }

                    commands.Clear();
                    while (address < data.Length && commands.Count < 10) {
                        // address is a ushort, so the script must stay below 65536 bytes. The last
                        // chunk may be shorter than 28 bytes.
                        commands.Add(new RamWriteCommand(this, address, data.Skip(address).Take(28).ToArray()));
                        address += 28;
                    }
                    progress?.Report(progressDone += progressStep);

                    PacketCommand command;
                    // The whole batch is resent as one PacketCommand until it succeeds.
                    do {
                        cancellationToken?.ThrowIfCancellationRequested();
                        command = new PacketCommand(this, commands.ToArray());
                        await command.Enqueue();
                    } while (!command.isSuccessful);
                    progress?.Report(progressDone += progressStep);
                }
            }
            catch {
                xLog.LogMethod(this);
                throw;
            }
        }

        public double RunProgress {
            get {
                return _runProgress;
            }
            private set {
                // Clamped to the range 0 to 1, whatever the caller passes.
                _runProgress = Math.Min(1, Math.Max(0, value));
                NotifyPropertyChanged(nameof(RunProgress));
            }
        }
        private double _runProgress = 0;
        protected Task RunScriptTask;
        protected CancellationTokenSource ctsForRunScript;
        protected TaskCompletionSource<bool> tcsForDisableAutorun;
        protected object RunScriptTaskLocker = new object();
        protected void runScript() {
            try {
                // The lock keeps two concurrent firmwareID changes from both starting a task.
                lock (RunScriptTaskLocker) {
                    try {
                        //Задача уже запущена
                        if (RunScriptTask != null) {
                            return;
                        }

                        //Устройство в игровом режиме и не надо дозагружать звуковуюю информацию
                        if (isInGameMode && soundInfo != null) {
                            RunProgress = 1;
                            return;
                        }

                        ctsForRunScript = new CancellationTokenSource();
                        RunScriptTask = Task.Run(async () => {
                            try {
                                RunProgress = 0;
                                // Waits here while DisableAutorun is in effect; with no gate set,
                                // it continues immediately.
                                await (tcsForDisableAutorun?.Task ?? Task.FromResult(true));

                                await reloadAsync(ctsForRunScript.Token);
                                await loadSoundInfoAsync(ctsForRunScript.Token);
                                RunProgress = 0.1;
                                // The RAM write fills the progress range from 0.1 to 1.0; for
                                // example, a write half done shows 0.55.
                                await writeToRamAsync(ScriptData.Value, new Progress<double>(value => RunProgress = 0.1 + 0.9 * value), ctsForRunScript.Token);
                                await executeRamAsync(ctsForRunScript.Token);
                                RunProgress = 1;

                                // LEDs are switched on only when the core is idle, which assumes
                                // the device is a GameSet.
                                if (Core.Instance.state == Core.SystemState.Idle) {
                                    await ((GameSet)this).TrySwitchOnLEDsAsync(ctsForRunScript.Token);
                                }
                            }
                            catch (Exception exc) {
                                // Errors, including cancellation by the statistics timer, are
                                // logged and not rethrown, so the task always ends normally.
                                xLog.LogException(exc);
                            }
                            finally {
                                // Clearing both fields allows the next firmwareID change to start
                                // a new run.
                                ctsForRunScript = null;
                                RunScriptTask = null;
                            }
                        }, ctsForRunScript.Token);
                    }
                    catch {
                    }
                }
            }
            catch {
                xLog.LogMethod(this);
                throw;
            }
        }

        public void DisableAutorun() {
            try {
                // Creates the gate only if none exists, so repeated calls share one gate. Scripts
                // that reach their first await after this call wait on it.
                if (tcsForDisableAutorun == null) {
                    tcsForDisableAutorun = new TaskCompletionSource<bool>();
                }
            }
            catch {
                xLog.LogMethod(this);
                throw;
            }
        }

        public void EnableAutorun() {
            try {
                // Releases every script waiting on the gate; clearing the field lets later scripts
                // start without waiting.
                tcsForDisableAutorun?.TrySetResult(true);
                tcsForDisableAutorun = null;
            }
            catch {
                xLog.LogMethod(this);
                throw;
            }
        }
    }
}
