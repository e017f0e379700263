/*
 * Edits one AULInGame through a WPF dialog. The page binds an AulDynamicParamsViewModel, which
 * copies the object's name, health, damage flag and AUL into editable properties and exposes the
 * object's own rules as Rules. Save either scrolls the view to the first unconfigured event,
 * action or parameter, or writes the edited values back, then saves and reloads the game's script.
 * Cancel reloads the game's script. copyFrom replaces the rules with those of another AULInGame by
 * round-tripping them through XML.
 */
using GALMEZO.Core;
using GALMEZO.Core.Devices;
using GALMEZO.Core.Scripts;
using BaseExtentionLibrary.Extentions;
using GALMEZO.Views.Controls;
using System;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml;

namespace GALMEZO.Views.Dialogs
{
    /// <summary>
    /// Dialog page to configure a device in game.
    /// </summary>
    public partial class AulDynamicParamsDialogPage : CustomDialogPage
    {
        public AulDynamicParamsDialogPage.AulDynamicParamsViewModel viewModel { get; protected set; }

        public AulDynamicParamsDialogPage(AULInGame AULInGame)
        {
            InitializeComponent();
            viewModel = new AulDynamicParamsViewModel(AULInGame);
            this.DataContext = viewModel;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is written while anything is unconfigured; the dialog stays open and only
            // the view moves.
            if (!viewModel.AULInGame.IsFullyConfigured)
            {
                // Assumes an unconfigured AULInGame has at least one unconfigured event; First
                // throws InvalidOperationException otherwise.
                var unconfiguredEvent = viewModel.AULInGame.rules.events.First(p => !p.IsFullyConfigured);
                // Picks the deepest item to show. If the event's own settings are incomplete, it
                // is the event itself. Otherwise it is the event's first unconfigured action, or,
                // when that action's own settings are complete, the action's first unconfigured
                // enabled parameter, which FirstOrDefault may return as null.
                var toFocus = !unconfiguredEvent.IsSelfConfigured ? unconfiguredEvent : (unconfiguredEvent.actions.First(p => !p.IsFullyConfigured).
                    IsSelfConfigured ? (object)unconfiguredEvent.actions.First(p => !p.IsFullyConfigured).enabledParameters.FirstOrDefault(p => !p.IsFullyConfigured) : unconfiguredEvent.actions.First(p => !p.IsFullyConfigured));
                // An empty Rect means the canvas has no area for toFocus, and no scrolling is
                // done.
                Rect rect = dynamicParamsCanvas.getRectOf(toFocus);
                if (!rect.IsEmpty)
                {
                    // Centres the item in the viewport: the offset is the item's centre minus half
                    // the viewport. For X 800, width 100 and a 600-wide viewport, the offset is
                    // 800 - 300 + 50 = 550.
                    scrollViewer.ScrollToHorizontalOffset(rect.X - scrollViewer.ActualWidth / 2 + rect.Width / 2);
                    scrollViewer.ScrollToVerticalOffset(rect.Y - scrollViewer.ActualHeight / 2 + rect.Height / 2);
                }
            }
            else
            {
                viewModel.save();
                this.Close();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Reloads the game's script from configuration instead of saving; the view model's
            // Rules is the AULInGame's own rules object, not a copy.
            viewModel.reload();
            this.Close();
        }

        /// <summary>
        /// Holds editable copies of the AULInGame's scalar settings until save writes them back,
        /// while Rules is shared with the AULInGame; only Rules raises PropertyChanged.
        /// </summary>
        public class AulDynamicParamsViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// AulInGame object to config
            /// </summary>
            public AULInGame AULInGame { get; protected set; }

            /// <summary>
            /// Rules to store result.
            /// </summary>
            private AulInGameRules rules;

            public AulDynamicParamsViewModel(AULInGame AULInGame)
            {
                this.AULInGame = AULInGame;
                this.Rules = new AulInGameRules();
                // The candidate list is every base in the core that is an AUL, in core order.
                this.AULs = AULInGame.Game.core.bases.Where(b => b is AUL).Select(b => b as AUL).ToArray();
                this.AUL = AULInGame.Aul;
                this.Name = AULInGame.Name;
                // SettingsHealthPoints is cast to int so it can bind against Healths.
                this.Health = (int)AULInGame.SettingsHealthPoints;
                this.CanMakeDamage = AULInGame.CanMakeDamage;
                // Fifteen event executors are offered for adding, each bound to the game and to
                // the AULInGame's rules.
                this.newEvents = new CustomEventExecutor[]
                {
                    new AULInGameCountdownStartedEventExecutor(AULInGame.Game, AULInGame.rules),
                    new AULInGameCountdownFinishedEventExecutor(AULInGame.Game, AULInGame.rules),
                    new AULInGameStartedEventExecutor(AULInGame.Game, AULInGame.rules),
                    new AULInGameFinishedEventExecutor(AULInGame.Game, AULInGame.rules),
                    new AULInGameRoundStartedEventExecutor(AULInGame.Game, AULInGame.rules),
                    new AULInGameRoundFinishedEventExecutor(AULInGame.Game, AULInGame.rules),

                    new AULInGameDamagedByEnemyEventExecutor(AULInGame.Game, AULInGame.rules),
                    new AULInGameDamagedByTeamMateEventExecutor(AULInGame.Game, AULInGame.rules),
                    new AULInGameGetDamageExecutor(AULInGame.Game, AULInGame.rules),
                    new AULInGameDestroyedExecutor(AULInGame.Game, AULInGame.rules),
                    new AULInGameInputStateChangedEventExecutor(AULInGame.Game, AULInGame.rules),
                    new AULInGameSuccessHitToEnemyEventExecutor(AULInGame.Game, AULInGame.rules),
                    new AULInGameSuccessHitToTeamMateEventExecutor(AULInGame.Game, AULInGame.rules),
                    new AULInGameMadeShotEventExecutor(AULInGame.Game, AULInGame.rules),
                    new AULInGameCounterValueChangedEventExecutor(AULInGame.Game, AULInGame.rules)
                };
                // Rules ends up as the AULInGame's own rules object, replacing the new
                // AulInGameRules set above, so changes made through Rules act on the AULInGame
                // directly.
                this.Rules = AULInGame.rules;
                // Writes the game's Dynamics into those shared rules, so the AULInGame itself is
                // changed as soon as the dialog is built, whether or not it is later saved.
                this.Rules.Dynamics = AULInGame.Game.Dynamics;
            }

            /// <summary>
            /// AUL list to choose.
            /// </summary>
            public AUL[] AULs { get; protected set; }

            /// <summary>
            /// Currently selected AUL.
            /// </summary>
            public AUL AUL { get; set; }

            /// <summary>
            /// Custom AUL name.
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// Setted up health points.
            /// </summary>
            public int Health { get; protected set; }

            /// <summary>
            /// The definition of AUL is it CanMakeDamage or not
            /// </summary>
            public bool CanMakeDamage { get; protected set; }

            /// <summary>
            /// Rules to store result.
            /// </summary>
            public AulInGameRules Rules
            {
                get { return rules; }
                set
                {
                    rules = value;
                    this.NotifyPropertyChanged(PropertyChanged, "Rules");
                }
            }

            /// <summary>
            /// Values to choose health points.
            /// </summary>
            public int[] Healths { get; protected set; } = Enumerable.Range(0, 101).ToArray();

            /// <summary>
            /// NOTIFY ONLY Rules!
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            public CustomEventExecutor[] newEvents { get; protected set; }

            /// <summary>
            /// set only rules when loaded async
            /// </summary>
            /// <returns></returns>
            public async System.Threading.Tasks.Task SetRules()
            {
                // The assignment, and the PropertyChanged it raises, run on a thread-pool thread;
                // the returned task completes after that.
                await System.Threading.Tasks.Task.Run(() =>
                {
                    Rules = AULInGame.rules;
                });
            }

            /// <summary>
            /// save
            /// </summary>
            public void save()
            {
                this.AULInGame.Name = this.Name;
                // Reverses the constructor's uint-to-int cast; values up to int.MaxValue come back
                // unchanged.
                this.AULInGame.SettingsHealthPoints = (uint)this.Health;
                this.AULInGame.CanMakeDamage = this.CanMakeDamage;
                // With no AUL selected, the serial number becomes null.
                this.AULInGame.AulSerialNumber = this.AUL?.serialNumber;
                // Saves the whole game's script, then reloads it from configuration;
                // ReloadScript's return value is not used here.
                ConfigurationSettings.SaveScript(AULInGame.Game, "");
                ConfigurationSettings.ReloadScript(AULInGame.Game);
            }

            /// <summary>
            /// reload
            /// </summary>
            public void reload()
            {
                ConfigurationSettings.ReloadScript(AULInGame.Game);
            }

            /// <summary>
            /// copy from to
            /// </summary>
            /// <param name="sourceAULInGame"></param>
            public void copyFrom(AULInGame sourceAULInGame)
            {
                // Before the rules are copied, every counter name in the source game that the
                // target game lacks, matched with case-sensitive Equals, is created in the target
                // game.
                var sourceRules = sourceAULInGame.rules;

                // create counters if it's not exists
                foreach (var sourceCounter in sourceAULInGame.Game.Counters)
                    if (AULInGame.Game.Counters.All(c => !c.Name.Equals(sourceCounter.Name)))
                        AULInGame.Game.createCounter(sourceCounter.Name);

                // save rules to xml
                var doc = new XmlDocument();
                // The source rules write into a new Rules element, and the target's rules then
                // read that element with the target game as context.
                var element = doc.CreateElement("Rules");
                doc.AppendChild(element);
                sourceRules.WriteRules(element);
                // and read to target
                AULInGame.rules.ReadRules(element, AULInGame.Game);
            }
        }
    }
}
