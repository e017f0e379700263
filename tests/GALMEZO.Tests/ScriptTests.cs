/*
 * Scenario tests that run against the real Core.Core singleton, ConfigurationSettings and the
 * rules engine. The lazy `program` property is the one place that starts Core. On its first read
 * it creates a temporary Scripts folder, points the settings at it and prepares devices or a
 * database, then copies the default scenarios there. The static folder and the settings it changes
 * are shared by every test. Code that builds a new Script must read `program` first, as newScript
 * does. Tests build scenarios and rules in code, save and load them through ConfigurationSettings,
 * and check clause results, counters and rule execution.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using GALMEZO.Core.Devices;
using GALMEZO.Core.Scripts;
using Xunit;
using static GALMEZO.Core.Scripts.Team;

namespace GALMEZO.Tests
{
    /// <summary>
    /// Scenarios through the program's own Core, ConfigurationSettings, Script and rules engine. The game sets come
    /// from the database, whose model does not load under Mono (shared/NOTES.md): there Core is started knowing no
    /// game set. The Scripts folder is a temporary one that holds the default scenarios, copied as App start does.
    /// </summary>
    public class ScriptTests
    {
        /// <summary>
        /// Guards the one-time start so that concurrent first reads of `program` create only one
        /// folder and start Core once.
        /// </summary>
        private static readonly object startLock = new object();
        /// <summary>
        /// Stays null until the first read of `program`, so it also serves as the "already started"
        /// flag; afterwards tests use it to build scenario file paths.
        /// </summary>
        private static string scriptsFolder;

        /// <summary>
        /// The first read does the whole setup inside the lock; each later read only returns
        /// Core.Core.Instance.
        /// </summary>
        private static Core.Core program
        {
            get
            {
                lock (startLock)
                {
                    if (scriptsFolder == null)
                    {
                        // The "N" format gives 32 hex digits without dashes, so each test run gets
                        // a folder of its own.
                        scriptsFolder = Path.Combine(Path.GetTempPath(), "galmezo-scripts-" + Guid.NewGuid().ToString("N"));
                        Directory.CreateDirectory(scriptsFolder);
                        // These settings are set before Core.Core.Instance is first read at the
                        // end of this block.
                        ConfigurationSettings.ScriptsFolder = scriptsFolder;

                        // Type.GetType("Mono.Runtime") is non-null only under Mono. There the
                        // private static device list is set by reflection to an empty
                        // ImmutableArray, so Core starts with no game set.
                        if (Type.GetType("Mono.Runtime") != null)
                            typeof(Device).GetField("_allDevices", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, ImmutableArray<Device>.Empty);
                        else
                        {
                            // a database of its own, there before the start (a first start would fill the real sound and playlist folders)
                            ConfigurationSettings.ApplicationDataFolder = scriptsFolder;
                            // The packaged database is written as db.sqlite into the temp folder,
                            // which was made the ApplicationDataFolder just above.
                            File.WriteAllBytes(Path.Combine(scriptsFolder, "db.sqlite"), DataLibrary.Properties.Resources.db);
                            // DatabaseContext is looked up by name in Core's assembly, and its
                            // static Initialize is invoked by reflection with a single null
                            // argument.
                            typeof(Core.Core).Assembly.GetType("GALMEZO.Database.DatabaseContext").GetMethod("Initialize").Invoke(null, new object[] { null });
                        }

                        // after the database, as App start does (its migration 17 deletes the default scenarios)
                        foreach (var script in ConfigurationSettings.DefaultScripts)
                            File.WriteAllBytes(Path.Combine(scriptsFolder, script), (byte[])ScriptLibrary.Properties.Resources.ResourceManager.GetObject(script));
                    }
                    // Read inside the lock, so no caller sees Core before the folder and scenarios
                    // are ready.
                    return Core.Core.Instance;
                }
            }
        }

        /// <summary>
        /// `program` is read only to force the start; the local is otherwise unused.
        /// </summary>
        private static Script newScript()
        {
            var core = program;
            return new Script();
        }

        [Fact]
        public void CancellingANewScenarioReloadsNothingAndAddsNothing()
        {
            var script = newScript();

            // A script that was never saved comes back from ReloadScript as the same object and is
            // not added to Core's scenario list.
            Assert.Same(script, ConfigurationSettings.ReloadScript(script));
            Assert.DoesNotContain(script, program.scripts);
        }

        [Fact]
        public void EachDefaultScenarioReadsAsAScenario()
        {
            var scripts = program.scripts;
            // Exactly 25 defaults are expected. Each must be found in Core's list by its file
            // name, read without corruption, have both names, 1 to 4 teams and a popularity flag
            // matching DefaultScriptsByPopular.
            Assert.Equal(25, ConfigurationSettings.DefaultScripts.Length);

            foreach (var file in ConfigurationSettings.DefaultScripts)
            {
                var script = ConfigurationSettings.ScriptByFileName(Path.Combine(scriptsFolder, file));

                Assert.Contains(script, scripts);
                Assert.False(script.IsCorrupted, file);
                Assert.False(string.IsNullOrEmpty(script.nameen), file);
                Assert.False(string.IsNullOrEmpty(script.nameru), file);
                Assert.InRange(script.teamsCount, 1, 4);
                Assert.Equal(ConfigurationSettings.DefaultScriptsByPopular[file], script.IsPopularScenario);
                Assert.All(script.teams, t => Assert.False(string.IsNullOrEmpty(t.Nameen)));
                // Across all game-finished rules there must be exactly one action whose type is
                // named ActionStopGame, and it must target the players.
                var stopGame = script.events.OfType<GameFinishedEventExecutor>().SelectMany(e => e.actions).Single(a => a.GetType().Name == "ActionStopGame");
                Assert.Equal("GameTarget.players", stopGame.target.ToPath());
            }
        }

        [Fact]
        public void ARoundTimeSetOnALoadedScenarioIsSavedToItsFile()
        {
            var file = Path.Combine(scriptsFolder, ConfigurationSettings.DefaultScripts[0]);
            // Single also checks that Core's list holds this scenario exactly once.
            var script = program.scripts.Single(s => s == ConfigurationSettings.ScriptByFileName(file));

            // 7 min 30 s is 450 s. With no SaveScript call, the file's roundTime attribute already
            // holds "450", so setting the property writes whole seconds straight to the file.
            script.roundTime = new TimeSpan(0, 7, 30);

            Assert.Equal("450", XDocument.Load(file).Root.Attribute("roundTime").Value);
        }

        [Theory]
        [InlineData("part1", "Energizer 1", 1)]
        public void AGameBaseFromTheTeamMenuJoinsTheTeam(string part, string name, int rules)
        {
            var core = program;
            // The Tag_script resource becomes part1.script, then it is loaded and added to Core.
            var file = Path.Combine(scriptsFolder, part + ".script");
            File.WriteAllBytes(file, ScriptLibrary.Properties.Resources.Tag_script);
            var script = ConfigurationSettings.LoadScript(file);
            core.addScripts(script);
            // The snippet resource named by `part` is an XML element whose Nameen attribute must
            // match the expected game base name.
            var snippet = ScriptLibrary.Properties.Resources.ResourceManager.GetString(part);
            Assert.Equal(name, XElement.Parse(snippet).Attribute("Nameen").Value);

            // After the command runs, ScriptByFileName returns a different object that is in
            // core.scripts, so the scenario was reloaded from its file and replaced in Core.
            new TeamMenu.AddCommand(script.teams[1], name, snippet).Execute(null);

            var reloaded = ConfigurationSettings.ScriptByFileName(file);
            Assert.NotSame(script, reloaded);
            Assert.Contains(reloaded, core.scripts);
            ConfigurationSettings.SaveScript(reloaded);
            // A further save and reload checks that the game base survives a second round trip.
            // Both copies need one game base in team 1, linked back to that team, with its rule
            // count, and each rule with a single action targeting AULInGameTarget.
            var again = ConfigurationSettings.ReloadScript(reloaded);

            foreach (var read in new[] { reloaded, again })
            {
                Assert.False(read.IsCorrupted);
                var gameBase = Assert.Single(read.teams[1].AULs);
                Assert.Equal(name, gameBase.Nameen);
                Assert.Same(read.teams[1], gameBase.Team);
                Assert.Equal(rules, gameBase.rules.events.Length);
                Assert.All(gameBase.rules.events, e => Assert.Equal("AULInGameTarget", Assert.Single(e.actions).target.ToPath()));
            }
        }

        [Theory]
        [InlineData("ru-RU")]
        public void AWrittenScenarioReadsBackWithItsTeamsRulesAndCounters(string culture)
        {
            // ru-RU writes 2.5 as "2,5", so 720.5 s and the cost of 2.5 must still read back
            // exactly; this shows numbers are saved independently of the culture.
            var threadCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(culture);
            try
            {
                writtenScenarioReadsBack();
            }
            finally
            {
                // Restored in finally so later tests on this thread keep their own culture.
                Thread.CurrentThread.CurrentCulture = threadCulture;
            }
        }

        private static void writtenScenarioReadsBack()
        {
            var script = newScript();
            script.name = "Goals";
            // A teamsCount of 3 gives a teams array of 4, as the read-back checks.
            script.teamsCount = 3;
            script.timeToStartInSec = 5;
            script.Penalty = 7;
            script.Order = 3;
            script.roundTime = TimeSpan.FromSeconds(720.5);
            script.teams[1].Name = "Red team";
            script.teams[1].settings.color100 = TeamColor.red;
            script.teams[1].settings.healthPoints = HealthPoints.hp10;
            // Goals is created first, so after reading it is Counters[0], the counter the add
            // action must point to.
            var goals = script.createCounter("Goals");
            script.createCounter("Time");

            var rule = new CounterValueChangedEventExecutor(script, script) { Comment = "a goal" };
            script.addEvents(rule);
            // The rule offers exactly one CounterTarget and one GameTarget; their Value and
            // teamLeader become the clauses' first arguments.
            var counterValue = rule.targets.OfType<CounterTarget>().Single().Value;
            // The first clause holds when the changed counter is at least 3. The clause added next
            // comes back as its nextClause, a chain that the read-back walks.
            rule.addClause(new Clause<double>(rule) { firstArgument = counterValue, secondArgument = new ConstValueTarget<double>(3, script), operand = Operand.GreaterOrEqual });
            var game = rule.targets.OfType<GameTarget>().Single();
            rule.addClause(new ClauseNullable<Team>(rule) { firstArgument = game.teamLeader, secondArgument = new ConstNullableValueTarget<Team>(script.teams[1], script), operand = Operand.Equal });

            // Actions are made with the rule as parent and no separate add call. They come back in
            // rule.actions in creation order: the add first, then the tag.
            var add = new ActionCounterAddValue(rule);
            add.paramCounter.paramValue = goals;
            add.paramValue.paramValue = 5;
            add.paramDelay.paramValue = 2;
            // Delay is enabled and repeat is left disabled; both flags are checked after reading.
            add.paramDelay.isEnabled = true;
            // A comment on this parameter makes it the single entry in the read script's Dynamics.
            add.paramValue.Comment = "points per goal";
            // The target selects teams by tag 2 from the game's team list; the read-back checks
            // its parent path is GameTarget.teams.
            var tag = new ActionSetTag(rule) { target = new SelectedByTagTarget<Team>(game.teams) { Value = 2 } };
            tag.paramTag.paramValue = 4;

            script.Cost = 2.5;

            // SaveScript returns the file path, and LoadScript builds a new Script from it, so
            // every check below is on fresh objects.
            var file = ConfigurationSettings.SaveScript(script);
            var read = ConfigurationSettings.LoadScript(file);

            Assert.False(read.IsCorrupted);
            Assert.Equal("Goals", read.name);
            Assert.Equal(3, read.teamsCount);
            Assert.Equal(5, read.timeToStartInSec);
            Assert.Equal(7, read.Penalty);
            Assert.Equal(3, read.Order);
            Assert.Equal(2.5, read.Cost);
            Assert.Equal(TimeSpan.FromSeconds(720.5), read.roundTime);
            Assert.Equal(4, read.teams.Length);
            Assert.Equal("Red team", read.teams[1].Name);
            Assert.Equal(TeamColor.red, read.teams[1].settings.color100);
            Assert.Equal(HealthPoints.hp10, read.teams[1].settings.healthPoints);
            Assert.Equal(new[] { "Goals", "Time" }, read.Counters.Select(c => c.Name));

            var readRule = Assert.IsType<CounterValueChangedEventExecutor>(Assert.Single(read.events));
            Assert.Equal("a goal", readRule.Comment);
            var first = Assert.IsType<Clause<double>>(readRule.clause);
            Assert.Equal(Operand.GreaterOrEqual, first.operand);
            // Paths are compared, not objects, because the read targets are new instances.
            Assert.Equal("CounterTarget.Value", first.firstArgument.ToPath());
            Assert.Equal(3d, ((ConstValueTarget<double>)first.secondArgument).Value);
            var second = Assert.IsType<ClauseNullable<Team>>(first.nextClause);
            Assert.Equal("GameTarget.teamLeader", second.firstArgument.ToPath());
            // The team constant must resolve to the read scenario's own team, not a copy.
            Assert.Same(read.teams[1], ((ConstNullableValueTarget<Team>)second.secondArgument).Value);

            Assert.Equal(2, readRule.actions.Length);
            var readAdd = Assert.IsType<ActionCounterAddValue>(readRule.actions[0]);
            Assert.Same(read.Counters[0], readAdd.paramCounter.paramValue);
            Assert.Equal(5, readAdd.paramValue.paramValue);
            Assert.True(readAdd.paramDelay.isEnabled);
            Assert.Equal(2, readAdd.paramDelay.paramValue);
            Assert.False(readAdd.paramRepeat.isEnabled);
            // Parameter order values must survive, compared in the order the parameter dictionary
            // enumerates.
            Assert.Equal(add.parameters.Values.Select(p => p.order), readAdd.parameters.Values.Select(p => p.order));
            Assert.Same(readAdd.paramValue, Assert.Single(read.Dynamics));
            var readTag = Assert.IsType<ActionSetTag>(readRule.actions[1]);
            Assert.Equal(4, readTag.paramTag.paramValue);
            var selected = Assert.IsType<SelectedByTagTarget<Team>>(readTag.target);
            Assert.Equal(2, selected.Value);
            Assert.Equal("GameTarget.teams", selected.parentTarget.ToPath());
        }

        /// <summary>
        /// Builds a rule that, whenever a counter change reports a value equal to 3, sets Result to
        /// 7; Goals is the counter the tests change.
        /// </summary>
        private static (Script script, Counter goals, Counter result) scoring()
        {
            var script = newScript();
            var goals = script.createCounter("Goals");
            var result = script.createCounter("Result");
            var rule = new CounterValueChangedEventExecutor(script, script);
            script.addEvents(rule);
            rule.addClause(new Clause<double>(rule) { firstArgument = rule.targets.OfType<CounterTarget>().Single().Value, secondArgument = new ConstValueTarget<double>(3, script), operand = Operand.Equal });
            var set = new ActionCounterSetValue(rule);
            set.paramCounter.paramValue = result;
            set.paramValue.paramValue = 7;
            return (script, goals, result);
        }

        [Fact]
        public void AConstantOfARuleReadsBackFromItsPath()
        {
            var script = newScript();
            var time = script.createCounter("Time (s)");
            var rule = new CounterValueChangedEventExecutor(script, script);

            // Each constant is turned into its path and rebuilt. The counter constant resolves to
            // the same Counter instance, and null team and counter constants come back as null
            // with no parent target.
            var counter = (ConstNullableValueTarget<Counter>)rule.ITargetFromPath(new ConstNullableValueTarget<Counter>(time, script).ToPath());
            var noTeam = (ConstNullableValueTarget<Team>)rule.ITargetFromPath(new ConstNullableValueTarget<Team>(null, script).ToPath());
            var noCounter = (ConstNullableValueTarget<Counter>)rule.ITargetFromPath(new ConstNullableValueTarget<Counter>(null, script).ToPath());

            Assert.Same(time, counter.Value);
            Assert.Null(noTeam.Value);
            Assert.Null(noTeam.parentTarget);
            Assert.Null(noCounter.Value);
        }

        [Fact]
        public void AClauseWithoutArgumentsIsNotConfigured()
        {
            var script = newScript();
            var rule = new CounterValueChangedEventExecutor(script, script);
            script.addEvents(rule);

            // A clause with neither argument set leaves the whole scenario not fully configured.
            rule.addClause(new ClauseNullable<Team>(rule));

            Assert.False(script.IsFullyConfigured);
        }

        [Fact]
        public void AClauseDoesNotHoldWhenItsSecondArgumentHasNoValue()
        {
            var script = newScript();
            var rule = new CounterValueChangedEventExecutor(script, script);
            var clause = new Clause<double>(rule) { firstArgument = new ConstValueTarget<double>(3, script), secondArgument = rule.targets.OfType<CounterTarget>().Single().Value, operand = Operand.Greater };

            // With "counter" mapped to null, the second argument has no value. resolve returns
            // false for 3 > nothing instead of throwing.
            Assert.False(clause.resolve(new Dictionary<string, object> { ["counter"] = null }));
        }

        [Fact]
        public void TeamsAndCountersCompareByTheirPlaceInTheScenario()
        {
            var script = newScript();
            var first = script.createCounter("First");
            var second = script.createCounter("Second");
            var rule = new CounterValueChangedEventExecutor(script, script);
            // The local function compares two constants, so the argument dictionary can stay
            // empty. Teams order by their index, and counters by creation order: First < Second.
            bool holds<T>(T left, Operand operand, T right) where T : class, IComparable =>
                new ClauseNullable<T>(rule) { firstArgument = new ConstNullableValueTarget<T>(left, script), secondArgument = new ConstNullableValueTarget<T>(right, script), operand = operand }
                    .resolve(new Dictionary<string, object>());

            Assert.True(holds(script.teams[0], Operand.Less, script.teams[1]));
            Assert.False(holds(script.teams[1], Operand.Less, script.teams[0]));
            Assert.True(holds(script.teams[1], Operand.Greater, script.teams[0]));
            Assert.True(holds(first, Operand.Less, second));
            Assert.False(holds(second, Operand.LessOrEqual, first));
            Assert.True(holds(second, Operand.Equal, second));
        }

        [Fact]
        public async Task ARuleWhoseClauseDoesNotHoldRunsNoAction()
        {
            var (script, goals, result) = scoring();
            // 2 is not 3, so the clause fails. The scenario has no game-finished rules, so the
            // second call also leaves Result at 0.
            goals.set(2);

            await script.executeEvents<CounterValueChangedEventExecutor>(new Dictionary<string, object> { ["counter"] = goals });
            await script.executeEvents<GameFinishedEventExecutor>();

            Assert.Equal(0, result.Value);
        }

        [Fact]
        public void ACounterCountsAndFiresItsValueChangedEvent()
        {
            var script = newScript();
            var counter = script.createCounter("Time");
            var changes = new List<Tuple<int, int>>();
            // The handler receives the counter and its old value; the list is locked because ticks
            // of a running counter can fire from another thread.
            counter.ValueChangedEvent += (c, old) => { lock (changes) changes.Add(Tuple.Create(old, c.Value)); };

            // The expected changes trace as set 5 (0→5), add 2 (5→7), then the running counter's
            // first tick (7→8), after which it is stopped within 5 s.
            counter.set(5);
            counter.add(2);
            counter.run();
            Assert.Equal(Counter.CounterState.Running, counter.State);
            SpinWait.SpinUntil(() => counter.Value >= 8, 5000);
            counter.stop();

            Assert.Equal(Counter.CounterState.Stopped, counter.State);
            Assert.Equal(8, counter.Value);

            // a tick that was already due when the counter stopped adds nothing
            typeof(Counter).GetMethod("onTimer", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(counter, new object[] { null });
            Assert.Equal(8, counter.Value);
            lock (changes)
                Assert.Equal(new[] { Tuple.Create(0, 5), Tuple.Create(5, 7), Tuple.Create(7, 8) }, changes);
        }

        [Fact]
        public void WhilePlayingACounterChangeRunsTheScenarioRules()
        {
            var (script, goals, result) = scoring();
            goals.set(3);
            // Outside the playing state a change to 3 runs no rules, so Result stays 0 for the
            // full second.
            Assert.False(SpinWait.SpinUntil(() => result.Value != 0, 1000));

            script.state = Script.ScriptState.ssPlaying;
            // Setting the same value 3 again, now while playing, runs the rules, which set Result
            // to 7 asynchronously.
            goals.set(3);

            Assert.True(SpinWait.SpinUntil(() => result.Value == 7, 5000));
        }

        [Fact]
        public void AGameBaseDestroyedRunsTheScenarioRulesForIt()
        {
            var script = newScript();
            var destroyed = script.createCounter("Destroyed");
            var rule = new PlayerDestroyAulEventExecutor(script, script);
            script.addEvents(rule);
            var count = new ActionCounterAddValue(rule);
            count.paramCounter.paramValue = destroyed;
            count.paramValue.paramValue = 1;
            // A game base with no device, 10 health points and the one-rule scenario is moved to
            // team 0 before it is damaged.
            var gameBase = new AULInGame(null, script) { rules = new AulInGameRules(), SettingsHealthPoints = 10 };
            gameBase.MoveToTeam(script.teams[0]);
            Thread.Sleep(20);

            // 4 damage leaves 6. The next 10 exceeds what is left, yet Health ends at 0 rather
            // than wrapping, and the destroy rule adds 1 exactly once.
            gameBase.MakeDamage(4, TimeUnbreakable.tu0_0s, null, new Dictionary<string, object>());
            Thread.Sleep(20);
            gameBase.MakeDamage(10, TimeUnbreakable.tu0_0s, null, new Dictionary<string, object>());

            Assert.Equal(0u, gameBase.Health);
            Assert.True(SpinWait.SpinUntil(() => destroyed.Value == 1, 5000));
        }
    }
}
