/*
 * Central game-control hub shared by the whole UI as a lazily created singleton. It holds the
 * radio bases, the network adapters, the scripts and the selected script, and it raises
 * PropertyChanged for bindings. Hardware start-up scans the adapters first and then starts a
 * background loop that polls device status in batches. Game start, pause, resume and stop are
 * delegated to the selected script. A GameStartStopController pushes start and stop availability
 * back onto the UI thread. Changes of state drive side effects: moving to Idle switches the
 * game-set LEDs back on after a one-second delay.
 */
using BaseExtentionLibrary.Extentions;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using GALMEZO.Core.Commands;
using GALMEZO.Core.Devices;
using GALMEZO.Core.Scripts;
using GALMEZO.Database;
using GALMEZO.Properties;
using GALMEZO.Views.Dialogs;
using System.Net.NetworkInformation;
using GALMEZO.Print;
using System.IO;
using System.Diagnostics;
using GALMEZO.Core.Sounds;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Threading;

namespace GALMEZO.Core
{
  public class Core : INotifyPropertyChanged
  { 
    #region [.singleton implementation.]

    private static Core _instatnce;

    public static Core Instance
    {
      get
      {
        // Creation is lazy. The private constructor also assigns _instatnce itself, so the object
        // is visible through Instance before its constructor finishes.
        if (_instatnce != null)
          return _instatnce;

        return _instatnce = new Core();
      }
    }

    #endregion

    
    #region [.interface implementation.]

    public enum SystemState
    {
      Idle,
      Game,
      Configuration
    }

    public ObservableCollection<NetAdapter> adapters { get; protected set; }
    private ImmutableArray<Base> _bases;
    public ImmutableArray<Base> bases
    {
      get { return _bases; }
      protected set
      {
        _bases = value;
        this.NotifyPropertyChanged(PropertyChanged, "bases");
      }
    }

    public ImmutableArray<Device> devices { get { return Device.AllDevices; } }

    public ImmutableArray<GameSet> gameSets { get { return Device.AllGameSets; } }


    private ImmutableArray<Script> _scripts = ImmutableArray<Script>.Empty;
    public ImmutableArray<Script> scripts
    {
      get { return this._scripts; }
      protected set
      {
        this._scripts = value;
        this.NotifyPropertyChanged(PropertyChanged, "scripts");
      }
    }

    private Script _selectedScript;
    public Script selectedScript
    {
      get { return this._selectedScript; }
      set
      {
        // The setter goes past a plain assignment. It prepares the one-minute-left sound of the
        // new script and refreshes the idle LEDs. Only then does it notify the bindings.
        _selectedScript = value;

        if (_selectedScript != null)
          _selectedScript.GetOneMinuteLeftSoundAction();

        TrySwitchOnGamesetsIdle();

        this.NotifyPropertyChanged(PropertyChanged, "selectedScript");
      }
    }

    private SoundList soundListForGameSet = new SoundList();
    public SoundList SoundListForGameSet { get { return soundListForGameSet; } }


    private SoundList soundListForGameBase = new SoundList();
    public SoundList SoundListForGameBase { get { return soundListForGameBase; } }


    private SoundList soundListForScenarios = new SoundList();
    public SoundList SoundListForScenarios { get { return soundListForScenarios; } }


    private SystemState _state;
    public SystemState state
    {
      get { return _state; }
      protected set
      {
        // The change hook runs before _state is assigned. Because the hook is async void, it
        // returns at its first await, so the Idle delay and the LED refresh finish after the new
        // state is already stored and announced.
        this.onSystemStateChanging(value);
        _state = value;

        this.NotifyPropertyChanged(this.PropertyChanged, "state");
      }
    }
    public async void onSystemStateChanging(SystemState newState)
    {
      try
      {
        // Only Idle has an effect: after one second, every game set that is on tries to light its
        // LEDs. Game and Configuration do nothing here.
        switch (newState) 
        {
          case SystemState.Idle:
            await Task.Delay(1000);
            await TrySwitchOnGamesetsIdle();
            break;
          case SystemState.Game: break;
          case SystemState.Configuration: break;
          default: throw new System.ComponentModel.InvalidEnumArgumentException(Resources.coreErrorUnknownState);
        }
      }
      catch 
      {
        BaseExtentionLibrary.xLog.LogMethod(this, "onSystemStateChanging");
        throw;
      }
    }
    #endregion


    #region events

    public event PropertyChangedEventHandler PropertyChanged;
    #endregion

    #region [.NET implementation.]

    private object ChangeBasesSync = new object();

    /// <summary>
    /// Lightweight instance for statistics use. It starts no controller and loads no scripts.
    /// _selectedScript is set directly, so the setter's sound preparation and LED refresh are
    /// skipped. Passing false always throws.
    /// </summary>
    public Core(bool useInStatistic, Script script)
    {
      if (useInStatistic)
      {
        this.adapters = new ObservableCollection<NetAdapter>();
        this.bases = ImmutableArray<Base>.Empty;

        this.scripts = ImmutableArray<Script>.Empty;
        this._selectedScript = script;

        this.NotifyPropertyChanged(this.PropertyChanged, "selectedScript");
      }
      else
        throw new Exception("Cannot create core for general purpose using this constructor");
    }


    private Core()
    {
      try
      {
        // Published before anything else, so a Core.Instance read during the rest of construction
        // gets this object, for example from the controller task started next. Without this, such
        // a read would build a second Core.
        _instatnce = this;
        Task.Run(() => RunGameStartStopController());

        this.adapters = new ObservableCollection<NetAdapter>();
        this.bases = ImmutableArray<Base>.Empty;

        this.scripts = ConfigurationSettings.LoadScripts().OrderBy(o => o.Order).ToImmutableArray();
        // LoadScripts must return at least one script. If it returns none, indexing [0] throws,
        // and the catch logs the failure and rethrows it out of Instance.
        this.selectedScript = this.scripts[0];
      }
      catch
      {
        BaseExtentionLibrary.xLog.LogMethod(this, ".ctor");
        throw;
      }
    }

    private GameStartStopController _gameStartStopController;

    /// <summary>Добавление сценария в коллекцию scripts.</summary>
    /// <param name="newScripts">Новый сценарий.</param>
    public void addScripts(params Script[] newScripts)
    {
      try
      {
        // The collection stays sorted by Order after every addition. For example, adding a script
        // with Order 2 to scripts with Orders 1 and 3 places it in the middle.
        this.scripts = this.scripts.AddRange(newScripts)
          .OrderBy(o => o.Order)
          .ToImmutableArray();
      }
      catch
      {
        BaseExtentionLibrary.xLog.LogMethod(this, "addScripts");
        throw;
      }
    }
    /// <summary>Удаление сценария из коллекции scripts.</summary>
    /// <param name="removingScripts">Удаляемый сценарий.</param>
    public void removeScripts(params Script[] removingScripts)
    {
      try
      {
        this.scripts = this.scripts.RemoveRange(removingScripts);

        // If the selected script was removed, selection falls to the first remaining script. It
        // becomes null when the collection is now empty.
        if (removingScripts.Contains(this.selectedScript))
          this.selectedScript = this.scripts.FirstOrDefault();
      }
      catch
      {
        BaseExtentionLibrary.xLog.LogMethod(this, "removeScripts");
        throw;
      }
    }
    public void replaceScript(Script oldScript, Script newScript)
    {
      try
      {
        // ImmutableArray.Replace throws ArgumentException when oldScript is not in the collection.
        // The selection is redirected only when the replaced script was the selected one.
        this.scripts = this.scripts.Replace(oldScript, newScript);
        
        if (oldScript == this.selectedScript)
          this.selectedScript = newScript;
      }
      catch
      {
        BaseExtentionLibrary.xLog.LogMethod(this, "replaceScript");
        throw;
      }
    }
    /// <summary>Добавление Базы в коллекцию bases.</summary>
    /// <param name="newBase">Новая база.</param>
    public async Task addBase(Base newBase)
    {
      try
      {
        // Bases are identified by the hyphenated hex form of their serial bytes, for example bytes
        // 0x0A,0x1B give "0A-1B". The same string is the key in the Radiobases table.
        var serialNumber = BitConverter.ToString(newBase.serialNumber);

        // The duplicate check and the addition share one lock, so two concurrent calls with the
        // same serial cannot both add it. A duplicate returns at once, without touching the
        // database or connecting.
        lock (this.ChangeBasesSync)
        {
          if (this.bases.Any(b => BitConverter.ToString(b.serialNumber).Equals(serialNumber)))
            return;

          this.bases = this.bases.Add(newBase);
        }

        var rb = await DatabaseContext.BeginTransactionAsyc(db =>
          {
            var radiobase = db.Radiobases.FirstOrDefault(r => r.SerialNumber == serialNumber);

            if (radiobase == null)
            {
              radiobase = new Radiobase();
              radiobase.SerialNumber = serialNumber;
              // New records get the last channel that no stored radiobase uses. Stored strings
              // that fail to parse count as the default channel. If every channel is taken,
              // LastOrDefault yields the default channel.
              radiobase.Chanel = Enum.GetValues(typeof(Base.Chanel)).Cast<Base.Chanel>()
                .Except(db.Radiobases.Select(r => r.ChanelString).Distinct().ToList()
                  .Select(s => s.TryParseOrNull<Base.Chanel>() ?? default(Base.Chanel)))
                  .LastOrDefault();
              radiobase.Power = Base.Power.power_18dBm;
              // The name is numbered by the record count plus one, so with two stored radiobases
              // the new one gets number 3. The format string depends on whether the base is an
              // Energizer, an AUL, or any other base.
              radiobase.Name = string.Format(newBase is Energizer ? Resources.energizerNameStringFormat : newBase is AUL ? Resources.aulNameStringFormat : Resources.baseNameStringFormat, db.Radiobases.Count() + 1);
              radiobase.IsEnabled = true;
              db.Radiobases.Add(radiobase);
              db.SaveChanges();
            }

            return radiobase;
          });

        // The stored or newly created settings are copied onto the live base before connect, so it
        // connects with its persisted channel, power, name and enabled flag.
        newBase.chanel = rb.Chanel;
        newBase.power = rb.Power;
        newBase.name = rb.Name;
        newBase.IsEnabled = rb.IsEnabled;

        newBase.connect();
      }
      catch
      {
        BaseExtentionLibrary.xLog.LogMethod(this, "addBase");
        throw;
      }
    }

    #region [.start.]
    /// <summary>Функция выполняющая всю работу по запуски аппаратной части.</summary>
    public void start()
    {
      try
      {
        // Adapters are scanned first, and only then does device polling begin.
        scanAdapters();

        startUpdateDevicesStatusThread();
      }
      catch
      {
        BaseExtentionLibrary.xLog.LogMethod(this, "start");
        throw;
      }
    }
    #endregion


    #region [.stop.]
    /// <summary>Завершение работы.</summary>
    public void stop()
    {
    }
    #endregion


    #region [.methods.]
    /// <summary>Функция запускает поток для постоянного обновления состояния для всех доступных каналов с устройств в бэкграунде.</summary>
    public void startUpdateDevicesStatusThread()
    {
      try
      {
        // The loop never ends, and the index i persists across batches. Each pass sends 8
        // InfoCommands to consecutive devices, wrapping to zero. With 5 devices, the first batch
        // polls 0,1,2,3,4,0,1,2 and the next starts at 3. While no enabled radio base exists, the
        // loop sleeps 500 ms per check instead.
        Task.Factory.StartNew(async () =>
        {
          var i = 0;
          while (true)
          {
            try
            {
              if (this.bases.Where(b => b.isRadio && b.IsEnabled).Count() == 0)
              {
                await Task.Delay(500);
                continue;
              }

              var tasks = new Task[8];

              for (var t = 0; t < 8; t++)
              {
                var command = new InfoCommand(this.devices[i]);
                tasks[t] = command.Enqueue();
                if (++i >= this.devices.Length)
                  i = 0;
              }

              await Task.WhenAll(tasks);
            }
            catch(Exception ex)
            {
              // A failed batch is logged and followed by a 500 ms pause, so a persistent error
              // does not spin the loop.
              BaseExtentionLibrary.xLog.LogException(ex);
              await Task.Delay(500);
            };
          }
        });
      }
      catch
      {
        BaseExtentionLibrary.xLog.LogMethod(this, "startUpdateDevicesStatusThread");
        throw;
      }
    }
    /// <summary>Запрос доступных каналов для устройств.</summary>
    public void updateAvailableChanelsForDevices()
    {
      try
      {
        // The byte list is 0..n-1 for n known bases, or 0..30 when no base is known. Every
        // AvailableChanelsCommand is enqueued for devices[0] only, 10000 times, without awaiting
        // the returned tasks.
        var bases = new byte[this.bases.Length == 0 ? 31 : this.bases.Length];
        for (byte i = 0; i < bases.Length; i++)
          bases[i] = i;

        for (var i = 0; i < 10000; i++)
          new AvailableChanelsCommand(this.devices[0], bases).Enqueue();
      }
      catch
      {
        BaseExtentionLibrary.xLog.LogMethod(this, "updateAvailableChanelsForDevices");
        throw;
      }
    }
    /// <summary>Сканирование всех доступных сетевых интерфесов в системе.</summary>
    protected void scanAdapters()
    {
      try
      {
        lock (this.adapters)
          this.adapters.Clear();

        var nics = NetworkInterface.GetAllNetworkInterfaces();
        foreach (NetworkInterface adapter in nics)
          if (adapter.Speed >= 1000000 && adapter.OperationalStatus == OperationalStatus.Up)
            switch (adapter.NetworkInterfaceType)
            {
              case NetworkInterfaceType.Ethernet:
              case NetworkInterfaceType.Ethernet3Megabit:
              case NetworkInterfaceType.FastEthernetT:
              case NetworkInterfaceType.FastEthernetFx:
              case NetworkInterfaceType.Wireless80211:
              case NetworkInterfaceType.GigabitEthernet:
                byte[] ip = new byte[0];
                byte[] mask = new byte[0];

                // Only the first IPv4 unicast address of the adapter is used. Adapters without
                // one, or with a 127.x loopback address, are skipped.
                foreach (var ai in adapter.GetIPProperties().UnicastAddresses)
                  if (ai.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                  {
                    ip = ai.Address.GetAddressBytes();
                    mask = ai.IPv4Mask.GetAddressBytes();
                    break;
                  }

                if (ip.Length == 0 || ip[0] == 127)
                  continue;

                byte[] broadcast = new byte[ip.Length];
                for (int i = 0; i < ip.Length; i++)
                  broadcast[i] = (byte)(ip[i] | (mask[i] ^ 0xFF));


                lock (nics)
                  this.adapters.Add(new NetAdapter(ip, broadcast, adapter.Name, adapter.Id, adapter));
                break;
              default:
                break;
            }
      }
      catch
      {
        BaseExtentionLibrary.xLog.LogMethod(this, "scanAdapters");
        throw;
      }
    }

    public async Task updateSoundsAsync(GameSet[] gameSets)
    {
      try
      {
        // Configuration state is held while sounds are uploaded. The outer finally returns to Idle
        // even on failure, which triggers the delayed LED refresh.
        this.state = SystemState.Configuration;

        var dialog = new ProgressDialogPage();
        dialog.Show();

        string msg = null;
        try
        {
          msg = await this.SoundListForGameSet.updateSoundsInDevicesAsync(gameSets, new Progress<Tuple<double, string>>(inProgress =>
                dialog.updateProgressIncremental(inProgress.Item1, inProgress.Item2)), dialog.CancellationToken);
        }
        finally
        {
          // The progress dialog closes whether the upload finished, was cancelled through its
          // token, or threw. A non-null message from the upload is shown as an error afterwards.
          await dialog.CloseAsync();
        }

        if (msg != null)
          new ErrorDialogPage(msg).Show();
      }
      catch
      {
        BaseExtentionLibrary.xLog.LogMethod(this, "updateSoundsAsync");
        throw;
      }
      finally
      {
        this.state = SystemState.Idle;
      }
    }

    public async Task updateSoundsInGameBasesAsync(AUL[] gameBases)
    {
      try
      {
        // Unlike the game-set upload, this one leaves the system state unchanged.
        var dialog = new ProgressDialogPage();
        dialog.Show();

        string msg = null;
        try
        {
          msg = await this.SoundListForGameBase.updateSoundsInGameBasesAsync(gameBases, new Progress<Tuple<double, string>>(inProgress => 
            dialog.updateProgressIncremental(inProgress.Item1, inProgress.Item2)), dialog.CancellationToken);
        }
        finally
        {
          await dialog.CloseAsync();
        }

        if (msg != null)
          new ErrorDialogPage(msg).Show();
      }
      catch
      {
        BaseExtentionLibrary.xLog.LogMethod(this, "updateSoundsInGameBasesAsync");
        throw;
      }
    }
    #endregion



    #endregion

    /// <summary>
    /// The method is async void, so callers cannot await it. If the script's start fails it returns
    /// an error text: the state then goes back to Idle and an error dialog is shown, and the
    /// controller is told the game started only when no error came back.
    /// </summary>
    public async void startGame()
    {
      try
      {
        this.state = SystemState.Game;
       
        var dialog = new ProgressDialogPage();
        dialog.Show();
        var error = await this.selectedScript.startAsync(dialog, () => dialog.CancellationToken.IsCancellationRequested);
        if (error != null)
        {
          this.state = SystemState.Idle;
          new ErrorDialogPage(error).Show();
          return;
        }
        _gameStartStopController?.GameStarted();
      }
      catch
      {
        BaseExtentionLibrary.xLog.LogMethod(this, "startGame");
        throw;
      }
    }

    public async Task stopGameAsync()
    {
      // Pausing is disabled first. The script is stopped and GameFinished is raised only while the
      // controller reports that stopping is allowed; otherwise the call does nothing more.
      IsGamePauseEnabled = false;
      if (StopEnabled)
      {
        try
        {
          await this.selectedScript.stopAsync();
          GameFinishedNotifier.NotifyGameFinished();
        }
        catch
        {
          BaseExtentionLibrary.xLog.LogMethod(this, "stopGameAsync");
          throw;
        }
      }
    }

    public async Task PauseGameAsync()
    {
      try
      {
        // The pause control is disabled while the script pauses and re-enabled in finally.
        // IsGamePaused becomes true only if PauseAsync completed.
        IsGamePauseEnabled = false;
        await selectedScript.PauseAsync();
        IsGamePaused = true;
      }
      catch
      {
        BaseExtentionLibrary.xLog.LogMethod(this, "PauseGameAsync");
        throw;
      }
      finally
      {
        IsGamePauseEnabled = true;
      }
    }

    public async Task ResumeGameAsync()
    {
      try
      {
        // This mirrors PauseGameAsync. IsGamePaused is cleared only after a successful resume, and
        // the control is always re-enabled.
        IsGamePauseEnabled = false;
        await selectedScript.ResumeAsync();
        IsGamePaused = false;
      }
      catch
      {
        BaseExtentionLibrary.xLog.LogMethod(this, "ResumeGameAsync");
        throw;
      }
      finally
      {
        IsGamePauseEnabled = true;
      }
    }

    public async Task onGameStopAsync()
    {
      try
      {
        // The state returns to Idle, the pause flag is cleared and the controller is notified
        // before the statistics question. This happens even when the dialog is turned off in
        // settings.
        this.state = SystemState.Idle;
        IsGamePaused = false;
        _gameStartStopController?.GameStopped();

        if (!GlobalSettings.Instance.ShowStatisticsDialog)
          return;

        if ((await QuestionDialogPage.ShowAndWaitAsync(Resources.dialogQuestionGameOver, Resources.questionPrintStatistics)).Result == QuestionDialogPage.Answer.Yes)
        {
          if (!Directory.Exists(ConfigurationSettings.TmpDirectory))
            Directory.CreateDirectory(ConfigurationSettings.TmpDirectory);

          // The PDF is named after the current local time, as year_month_day_hour_minute_second,
          // inside the temp directory. Process.Start opens it with the program associated with
          // .pdf files.
          var path = $"{ConfigurationSettings.TmpDirectory}{DateTime.Now:yyyy_MM_dd_HH_mm_ss}.pdf";

          new PrintScript(this.selectedScript.gameInDb).Print(path);
          Process.Start(path);
        }
      }
      catch
      {
        BaseExtentionLibrary.xLog.LogMethod(this, "onGameStopAsync");
        throw;
      }
    }

    public Task TrySwitchOnGamesetsIdle()
    {
      try
      {
        // Only game sets that are on are asked to light their LEDs, and all requests run
        // concurrently. The catch sees only errors raised while building the tasks; failures
        // inside the tasks surface through the returned Task.
        return Task.WhenAll(this.gameSets.Where(g => g.isOn).Select(g => g.TrySwitchOnLEDsAsync()));
      }
      catch 
      {
        BaseExtentionLibrary.xLog.LogMethod(this, "TrySwitchOnGamesetsIdle");
        throw;
      }
    }

    private void RunGameStartStopController()
    {
      _gameStartStopController = new GameStartStopController();
      // Controller events may fire off the UI thread, so every update of a bound property is
      // marshalled onto the UI thread.
      _gameStartStopController.SecondsLeftChanged += seconds => ApplicationEx.InvokeOnUIThread(() => SecondsToEnableStartStop = seconds);
      _gameStartStopController.CanStart += c => ApplicationEx.InvokeOnUIThread(() => StartEnabled = c);
      _gameStartStopController.CanStop += c => ApplicationEx.InvokeOnUIThread(() => StopEnabled = c);
    }

    public void GameSetsNumberChanged(List<GameSet> devices, bool added)
    {
      // Changes that arrive before the controller task has created the controller are dropped.
      // Otherwise the count is forwarded on the thread pool.
      if (_gameStartStopController != null)
      {
        Task.Run(() => _gameStartStopController.GameSetsCountChanged(devices.Count, added));
      }
    }

    private bool _startEnabled;
    public bool StartEnabled
    {
      get { return _startEnabled; }
      protected set
      {
        _startEnabled = value;
        this.NotifyPropertyChanged(this.PropertyChanged, "StartEnabled");
      }
    }

    private bool _stopEnabled;
    public bool StopEnabled
    {
      get { return _stopEnabled; }
      protected set
      {
        _stopEnabled = value;
        this.NotifyPropertyChanged(this.PropertyChanged, "StopEnabled");
      }
    }

    private bool _isGamePaused;
    public bool IsGamePaused
    {
      get { return _isGamePaused; }
      protected set
      {
        _isGamePaused = value;
        this.NotifyPropertyChanged(this.PropertyChanged, "IsGamePaused");
      }
    }

    private bool _isGamePauseEnabled;
    public bool IsGamePauseEnabled
    {
      get { return _isGamePauseEnabled; }
      protected set
      {
        _isGamePauseEnabled = value;
        this.NotifyPropertyChanged(this.PropertyChanged, "IsGamePauseEnabled");
      }
    }

    private int _secondsToEnableStartStop;
    public int SecondsToEnableStartStop
    {
      get { return _secondsToEnableStartStop; }
      // Unlike the other flags, this setter is public. It is normally driven by the controller's
      // SecondsLeftChanged event.
      set
      {
        _secondsToEnableStartStop = value;
        this.NotifyPropertyChanged(this.PropertyChanged, "SecondsToEnableStartStop");
      }
    }
  }
}
