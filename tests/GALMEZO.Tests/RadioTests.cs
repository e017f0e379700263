using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GALMEZO.Core;
using GALMEZO.Core.Commands;
using GALMEZO.Core.Devices;
using GALMEZO.Core.Scripts;
using GALMEZO.Core.Sounds;
using Xunit;
using static GALMEZO.Core.Scripts.Team;

namespace GALMEZO.Tests
{
    /// <summary>
    /// The radio jobs through the program's own Core, Script, GameSet, commands, Base and NetAdapter. The constructors
    /// of Core, game sets and network cards read the database, whose model does not load under Mono (shared/NOTES.md):
    /// Core is made by its statistics constructor, game sets and the network card without their constructors, with the
    /// fields set that those constructors set and the jobs read. Core stays in the game state: when idle it lights the
    /// game sets with the glow settings of the database. Test code reaches the program's ImmutableArrays by reflection:
    /// under Mono the test host's System.Collections.Immutable is not the one the program binds to.
    /// While they run they are Core's instance and game sets, so no other test runs beside them; Core's bases are
    /// forgotten after.
    /// </summary>
    [CollectionDefinition(nameof(RadioTests), DisableParallelization = true)]
    [Collection(nameof(RadioTests))]
    public class RadioTests : IDisposable
    {
        private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        /// <summary>
        /// This is Core's static instance. The constructor swaps in the test core and Dispose puts
        /// the program's back.
        /// </summary>
        private static readonly FieldInfo instance = typeof(Core.Core).GetField("_instatnce", Fields);
        private static readonly FieldInfo allDevices = typeof(Device).GetField("_allDevices", Fields);
        /// <summary>
        /// One Core serves the whole class. Anything a test leaves in it, such as the selected
        /// scenario, carries into the next test. Dispose forgets only the bases.
        /// </summary>
        private static readonly Core.Core core = new Core.Core(true, null);
        private static readonly FieldInfo coreBases = typeof(Core.Core).GetField("_bases", Fields);
        /// <summary>
        /// This is the base list Core holds before any base is found. Putting it back keeps bases
        /// found by one test out of the next.
        /// </summary>
        private static readonly object noBases = coreBases.GetValue(core);
        private static readonly GameSet[] gameSets = { gameSet(0), gameSet(1), gameSet(2), gameSet(3) };
        private static readonly object devices = immutableArray(gameSets.ToArray<Device>());
        /// <summary>
        /// The frames expected below carry the power in their third byte, so they only hold with
        /// this power setting.
        /// </summary>
        private static readonly Base radioBase = new Base(new byte[12], null, IPAddress.Loopback) { power = Base.Power.power_18dBm };

        private readonly object programCore = instance.GetValue(null);
        private readonly object programDevices = allDevices.GetValue(null);

        static RadioTests()
        {
            // The state setter is not public.
            typeof(Core.Core).GetProperty(nameof(core.state)).GetSetMethod(true).Invoke(core, new object[] { Core.Core.SystemState.Game });
        }

        public RadioTests()
        {
            // The field initializers above run before this body, so the program's own values are
            // captured before they are replaced.
            instance.SetValue(null, core);
            allDevices.SetValue(null, devices);
        }

        public void Dispose()
        {
            instance.SetValue(null, programCore);
            allDevices.SetValue(null, programDevices);
            coreBases.SetValue(core, noBases);
        }

        // the program's ImmutableArray<T> of the items
        private static object immutableArray<T>(params T[] items) => allDevices.FieldType.Assembly.GetType("System.Collections.Immutable.ImmutableArray").GetMethods()
            .First(m => m.Name == "Create" && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsArray)
            .MakeGenericMethod(typeof(T)).Invoke(null, new object[] { items });

        private static GameSet gameSet(byte id)
        {
            // GetUninitializedObject skips every constructor and field initializer, so each field
            // the jobs touch has to be set here. A lock taken on a field left null throws
            // ArgumentNullException.
            var g = (GameSet)FormatterServices.GetUninitializedObject(typeof(GameSet));
            typeof(Device).GetProperty(nameof(g.ID)).GetSetMethod(true).Invoke(g, new object[] { id });
            typeof(Device).GetField("statUpdatorLock", Fields).SetValue(g, new object());
            typeof(Device).GetField("RunScriptTaskLocker", Fields).SetValue(g, new object());
            typeof(Device).GetField("repeatTimes", Fields).SetValue(g, 1000);
            typeof(GameSet).GetField("_teamByScript", Fields).SetValue(g, new ConcurrentDictionary<Script, Team>());
            g.brightness = 100;
            g.isHandSensorEnabled = true;
            return g;
        }

        /// <summary>
        /// This is read by reflection and cast to IEnumerable&lt;Base&gt; because the property's
        /// declared type is the program's ImmutableArray.
        /// </summary>
        private static IEnumerable<Base> bases() => (IEnumerable<Base>)typeof(Core.Core).GetProperty(nameof(core.bases)).GetValue(core);

        // a scenario without rules, selected, its teams red, their game sets given player ids as at the start of a game
        private class Scenario : Script
        {
            public Scenario(params GameSet[][] teamsGameSets)
            {
                // Core is shared, so each new Scenario replaces the one a previous test selected.
                core.selectedScript = this;
                var teams = ((IEnumerable<Team>)typeof(Script).GetProperty(nameof(this.teams)).GetValue(this)).ToList();
                for (int t = 0; t < teamsGameSets.Length; t++)
                {
                    var s = teams[t].settings;
                    // The expected settings frame encodes these values: red colours, 10 HP, 0.5 s
                    // between shots and back damage 2.
                    s.color100 = s.colorDeath = s.colorDamaged = TeamColor.red;
                    s.healthPoints = HealthPoints.hp10;
                    s.timeBetweenShots = TimeBetweenShots.tbs0_50s;
                    s.damageFromEnemyBack = Damage.d2;
                    foreach (var g in teamsGameSets[t])
                    {
                        moveDevice(g, null, teams[t]);
                    }
                }
                // This runs once every team has its game sets, so player ids run across the whole
                // scenario. For example, one game set in each of two teams gets ids 0 and 1.
                prepareGameSets();
            }
        }

        // the radio base stand-in on 127.0.0.1:8505 (dotnet test builds it beside the tests); its lines go to output
        private static Process standIn(string args, BlockingCollection<string> output)
        {
            var exe = Path.Combine(Path.GetDirectoryName(typeof(RadioTests).Assembly.Location), "RadioBaseStandIn.exe");
            // Under Mono the exe is handed to the mono runtime, with its path quoted in case it
            // contains spaces.
            var mono = Type.GetType("Mono.Runtime") != null;
            var process = new Process { StartInfo = new ProcessStartInfo(mono ? "mono" : exe, mono ? $"\"{exe}\" {args}" : args) { UseShellExecute = false, RedirectStandardOutput = true } };
            // A null line means the output has ended. CompleteAdding then lets a waiting TryTake
            // return false at once instead of running out its timeout.
            process.OutputDataReceived += (s, e) => { if (e.Data != null) output.Add(e.Data); else output.CompleteAdding(); };
            process.Start();
            process.BeginOutputReadLine();
            return process;
        }

        // once the stand-in says it listens: a network card as Core.scanAdapters makes it, on the loopback, and the scan it broadcasts every 10 s
        private static async Task scan(BlockingCollection<string> output)
        {
            // The first line printed is taken as the listening notice. If the process exits first,
            // TryTake returns false and the test fails.
            Assert.True(output.TryTake(out _, 30000));
            // Built without its constructor, like the game sets. _map holds the answers still
            // awaited and _dGramIdLocker guards the datagram id.
            var adapter = (NetAdapter)FormatterServices.GetUninitializedObject(typeof(NetAdapter));
            typeof(NetAdapter).GetField("_map", Fields).SetValue(adapter, new ConcurrentDictionary<int, TaskCompletionSource<NetAdapter.AnswerFromBase>>());
            typeof(NetAdapter).GetField("_dGramIdLocker", Fields).SetValue(adapter, new object());
            adapter.LocalIP = adapter.BroadcastIP = IPAddress.Loopback;
            // Port 0 lets the system choose any free local port.
            adapter.client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            adapter.startReceiver();
            // The scan is sent once here; the tests then poll bases() instead of waiting for a
            // repeat.
            await adapter.sendCommandAsync(0x01);
        }

        private static async Task until(Func<bool> done)
        {
            // Waits up to 300 × 100 ms = 30 s. A timeout is reported by the final assertion.
            for (int i = 0; i < 300 && !done(); i++)
            {
                await Task.Delay(100);
            }
            Assert.True(done());
        }

        [Fact]
        public void GameFlowFramesForAGameSet()
        {
            // game set 1 (radio address 0x0D), player 0 of team 0; frame [address][length][command | 0x80 (answer) | power << 5][body]
            var gameSet = gameSets[0];
            new Scenario(new[] { gameSet });

            // red at 100 % = 0x002A with the frequency in the high nibble (alive off, dead 1 s, damaged 0.2 s) ×5, ×1, ×1;
            // unbreakable << 4 | between shots; HP << 6 | revival; player id; team; friendly fire;
            // damage left/right/back/blaster nibbles; shock; flags (zones used, hand sensor on)
            Assert.Equal(new byte[] { 0x0D, 0x18, 0xF4,
                0x2A, 0x00, 0x2A, 0x00, 0x2A, 0x00, 0x2A, 0x00, 0x2A, 0x00, 0x2A, 0x50, 0x2A, 0x10,
                0x71, 0x85, 0x00, 0x00, 0x00, 0x23, 0x11, 0x03, 0x00 },
                new GameSettingsCommand(gameSet).prepareBody(radioBase));
            Assert.Equal(new byte[] { 0x0D, 0x01, 0xF2 }, new StartGameCommand(gameSet).prepareBody(radioBase));
            Assert.Equal(new byte[] { 0x0D, 0x03, 0xF5, 0x00, 0x00 }, new EventsCommand(gameSet).prepareBody(radioBase));
            Assert.Equal(new byte[] { 0x0D, 0x02, 0xF7, 0x81 }, new RoundStopCommand(gameSet, 1).prepareBody(radioBase));
            Assert.Equal(new byte[] { 0x0D, 0x02, 0xF6, 0x81 }, new RoundNewCommand(gameSet, 1).prepareBody(radioBase));
            Assert.Equal(new byte[] { 0x0D, 0x04, 0xF3, 0x2A, 0x50, 0x0A },
                new StopGameCommand(gameSet, TeamColor.red, TeamColorFrequency.tcf1_0s, 10).prepareBody(radioBase));
        }

        [Fact]
        public void EventsAnswerBecomesPlayerEvents()
        {
            // game set 2 (radio address 0x13) plays as player 0, game set 3 as player 1; an event is player id | code << 6
            var player = gameSets[1];
            var rival = gameSets[2];
            new Scenario(new[] { player }, new[] { rival });

            // [length][status][count][first event id LE]: revival (own id, 1), hit in the back (zone 2) by player 1, shot (own id, 2)
            new EventsCommand(player).onAnswerReceived(radioBase, new byte[] { 7, (byte)CommandErrorCode.CANCELLED, 3, 0, 0, 0x40, 0x81, 0x80 });
            // This is the hp10 set in Scenario less the back damage d2.
            Assert.Equal(10 - 2, player.healthPoints);
            Assert.Equal(1, player.shoots);
            Assert.Equal(1, rival.hits);
            Assert.Equal(GameSet.PlayerState.Normal, player.playerState);
            Assert.Same(radioBase, player.radioBase);

            // died (own id, 0): the rival that hit last makes the frag
            new EventsCommand(player).onAnswerReceived(radioBase, new byte[] { 5, (byte)CommandErrorCode.CANCELLED, 1, 3, 0, 0x00 });
            Assert.Equal(1, player.deathsCount);
            Assert.Equal(0, player.healthPoints);
            Assert.Equal(GameSet.PlayerState.Death, player.playerState);
            Assert.Equal(1, rival.frags);

            // the next poll asks from event 4 on
            Assert.Equal(new byte[] { 0x13, 0x03, 0xF5, 0x04, 0x00 }, new EventsCommand(player).prepareBody(radioBase));

            // no answer: the game set's base is forgotten and the command goes to every radio base
            new EventsCommand(player).onAnswerReceived(radioBase, new byte[] { 0x00 });
            Assert.Null(player.radioBase);

            // no radio base is enabled: the command fails at once
            var enqueued = new EventsCommand(player).Enqueue();
            // The 1 s cap means a command that never finishes fails the test instead of blocking
            // it.
            Assert.True(enqueued.Wait(1000));
            Assert.False(enqueued.Result);
        }

        // an enabled radio base that counts the rounds of the status thread
        private class CountingBase : Base
        {
            /// <summary>
            /// Incremented on the status thread and read on the test thread, hence Interlocked.
            /// </summary>
            public int rounds;

            public CountingBase() : base(new byte[12], null, IPAddress.Loopback)
            {
                IsEnabled = true;
            }

            public override bool isRadio
            {
                get
                {
                    Interlocked.Increment(ref rounds);
                    return true;
                }
            }
        }

        [Fact]
        public async Task StatusThreadWaitsAfterAFailedRound()
        {
            // no game sets: every round fails on the empty device list
            var statusCore = new Core.Core(true, null);
            var countingBase = new CountingBase();
            // These are statusCore's own bases. Dispose resets only the shared core's, so the
            // finally below empties this list while the status thread may still be running.
            coreBases.SetValue(statusCore, immutableArray<Base>(countingBase));
            // The next test's constructor puts the game sets back.
            allDevices.SetValue(null, immutableArray<Device>());
            try
            {
                statusCore.startUpdateDevicesStatusThread();
                await Task.Delay(1000);
            }
            finally
            {
                coreBases.SetValue(statusCore, noBases);
            }
            // At least one round shows the thread ran. A thread retrying without any wait would
            // count far more than 5 rounds in 1 s.
            Assert.InRange(countingBase.rounds, 1, 5);
        }

        [Fact]
        public void GameBaseInAScenarioFollowsItsSerialNumber()
        {
            var first = new AUL(Encoding.ASCII.GetBytes("GAMEBASE0001"), null, IPAddress.Loopback);
            var second = new AUL(Encoding.ASCII.GetBytes("GAMEBASE0002"), null, IPAddress.Loopback);
            coreBases.SetValue(core, immutableArray<Base>(first, second));
            // Aul is looked up among Core's bases by serial number, and looked up again when the
            // serial number changes.
            var inGame = new AULInGame(first.serialNumber, new Scenario());
            Assert.Same(first, inGame.Aul);

            inGame.AulSerialNumber = second.serialNumber;
            Assert.Same(second, inGame.Aul);
        }

        [Fact]
        public async Task StandInOnLoopbackIsFoundAndRunsAGame()
        {
            // the stand-in plays game set 4 (radio address 0x16), which reports two shots of its player
            var gameSet = gameSets[3];
            var output = new BlockingCollection<string>();
            var process = standIn("127.0.0.1 --gamesets 4 --event 4:0x80,0x80", output);
            Base found = null;
            try
            {
                await scan(output);

                // Core.addBase records it, then reads its settings from the database (not under Mono)
                await until(() => bases().Any());
                found = Assert.Single(bases());
                // The exact type Base, not AUL, marks a radio base.
                Assert.Equal(typeof(Base), found.GetType());
                Assert.Equal("STANDIN00001", Encoding.ASCII.GetString(found.serialNumber));
                Assert.Equal(IPAddress.Loopback, found.address);
                Assert.Equal(new DateTime(2020, 1, 1), found.manufactureDate);

                // switched on, as a new base is: the status thread finds the game set and loads the game program into it
                found.IsEnabled = true;
                core.startUpdateDevicesStatusThread();
                await until(() => gameSet.isInGameMode && gameSet.RunProgress == 1);
                Assert.Same(found, gameSet.radioBase);
                Assert.Equal(80, gameSet.voltage);
                Assert.NotNull(gameSet.soundInfo);

                // a game: settings, start, the events poll, pause and resume, stop
                new Scenario(new[] { gameSet });
                await gameSet.writeGameSettingsAsync(CancellationToken.None);
                await gameSet.startNewGameAsync(CancellationToken.None);
                // This is the hp10 set by the Scenario.
                Assert.Equal(10, gameSet.healthPoints);
                await until(() => gameSet.shoots == 2);
                await core.PauseGameAsync();
                Assert.True(core.IsGamePaused);
                await core.ResumeGameAsync();
                Assert.False(core.IsGamePaused);
                await gameSet.stopGameAsync(TeamColor.red, TeamColorFrequency.tcfOff, 0);
                // The total stays 2 after the stop because each poll asks from the next event id,
                // so shots already counted are not counted again.
                Assert.Equal(2, gameSet.shoots);
            }
            finally
            {
                if (found != null)
                {
                    // the status thread stops polling; its last commands are answered before the stand-in goes
                    found.IsEnabled = false;
                    await Task.Delay(1000);
                }
                process.Kill();
                process.WaitForExit();
            }
        }

        [Fact]
        public async Task StandInGameBaseIsFoundAndGetsItsSoundsThroughAnErase()
        {
            // the stand-in is also a game base (version major 2), whose flash erase takes 3 s
            var output = new BlockingCollection<string>();
            var process = standIn("127.0.0.1 --gamebase", output);
            var file = Path.GetTempFileName();
            try
            {
                await scan(output);

                // both answer the scan
                await until(() => bases().Count() == 2);
                // The game base is the only found base whose isRadio is false.
                var gameBase = Assert.IsType<AUL>(bases().Single(b => !b.isRadio));
                Assert.Equal("STANDIN00002", Encoding.ASCII.GetString(gameBase.serialNumber));

                // the game-base sound list, one converted sound of a sector: the 512-byte table, then the sound from sector 2
                File.WriteAllBytes(file, Enumerable.Repeat((byte)0x81, 256).ToArray());
                core.SoundListForGameBase.Add(new Sound { TypeOfEvent = Sound.EventType.StartGame, FileInfo = new FileInfo(file) });
                Assert.Null(await core.SoundListForGameBase.updateSoundsInGameBasesAsync(new[] { gameBase }, null, CancellationToken.None));

                // what the stand-in keeps, written from the last sector
                await until(() => output.Any(line => line.StartsWith("Game base: flash sector 0 ")));
                Assert.Contains("Game base: flash erased", output);
                Assert.Contains("Game base: flash sector 2 " + BitConverter.ToString(Enumerable.Repeat((byte)0x81, 256).ToArray()), output);
            }
            finally
            {
                // Core is shared, so the sound list is emptied for the other tests.
                core.SoundListForGameBase.Clear();
                File.Delete(file);
                process.Kill();
                process.WaitForExit();
            }
        }
    }
}
