/*
 * Editing dialog for one AULInGame device. A nested view model copies the device's name, health,
 * damage flag and linked AUL into editable properties, and exposes the device's own rules object,
 * which the page changes in place. Save first checks that the device is fully configured. If it is
 * not, Save finds the first unconfigured event, action or parameter and scrolls the canvas to it;
 * otherwise it writes the copied fields back, saves and reloads the game script. The add-event and
 * copy-from handlers change the live rules directly.
 */
using System;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;


using System.Runtime.CompilerServices;
using System.Windows.Markup;
using BaseExtentionLibrary.Extentions;
using System.Windows.Documents;
using System.Xml;
using GALMEZO.Core;
using GALMEZO.Core.Scripts;
using GALMEZO.Core.Devices;

namespace GALMEZO.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for AulInGameSettingsDialogPage.xaml
    /// </summary>
    public partial class AulInGameSettingsDialogPage : CustomDialogPage
    {
        public AulInGameSettingsViewModel viewModel { get; protected set; }
        /// <summary>
        /// SetRules is started but not awaited, so Rules reaches the bindings through its change
        /// notification after DataContext is set.
        /// </summary>
        public AulInGameSettingsDialogPage(Core.Devices.AULInGame AULInGame)
        {
            InitializeComponent();
            viewModel = new AulInGameSettingsViewModel(AULInGame);
            viewModel.SetRules();
            this.DataContext = viewModel;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Only a fully configured device is saved and the dialog closed; otherwise the dialog
            // stays open and the view moves to the problem.
            if (!viewModel.AULInGame.IsFullyConfigured)
            {
                // Picks the first event that is not fully configured. If that event is not
                // self-configured, the event itself is shown; otherwise the search goes down to
                // its first unconfigured action.
                var InvalidRule = viewModel.AULInGame.rules.events.First(p => !p.IsFullyConfigured);
                object InvalidConfigurableRule = (!InvalidRule.IsSelfConfigured) ? InvalidRule : (object)InvalidRule.actions.First(p => !p.IsFullyConfigured);
                // Anything that is not an executor here is treated as an action. When the action
                // is self-configured, the target narrows to its first unconfigured enabled
                // parameter; otherwise the action itself is the target.
                if (!(InvalidConfigurableRule is CustomEventExecutor))
                {
                    var Action = InvalidConfigurableRule as Core.Scripts.Action;
                    if (Action.IsSelfConfigured)
                        InvalidConfigurableRule = Action.enabledParameters.FirstOrDefault(p => !p.IsFullyConfigured);
                    else
                        InvalidConfigurableRule = Action;
                }
                // An empty rect from getRectOf leaves the scroll position unchanged.
                var invalidRect = scriptEventsCanvas.getRectOf(InvalidConfigurableRule);
                if (!invalidRect.IsEmpty)
                {
                    // Centres the rect in the viewport as X minus half the viewport plus half the
                    // rect. For example, X 800, width 100 and viewport 600 give 800 - 300 + 50 =
                    // 550.
                    scrollViewer.ScrollToHorizontalOffset(invalidRect.X - scrollViewer.ActualWidth / 2 + invalidRect.Width / 2);
                    scrollViewer.ScrollToVerticalOffset(invalidRect.Y - scrollViewer.ActualHeight / 2 + invalidRect.Height / 2);
                }
            }
            else
            {
                viewModel.save();
                Close();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Name, Health, CanMakeDamage and AUL live only in the view model until save, so
            // closing here never writes them back.
            viewModel.reload();
            Close();
        }

        private void AddEvent_Click(object sender, RoutedEventArgs e)
        {
            // The menu item's DataContext is one of the template executors from newEvents. A new
            // instance of the same runtime type is built so that the template stays in the menu.
            // Each type needs a public constructor taking (game, rules).
            var newEvent = (sender as ContentControl).DataContext as CustomEventExecutor;
            newEvent = Activator.CreateInstance(newEvent.GetType(), newEvent.game, newEvent.rules) as CustomEventExecutor;
            viewModel.AULInGame.rules.addEvents(newEvent);
            addEventButton.IsOpen = false;
        }

        private void CopyFrom_Click(object sender, RoutedEventArgs e)
        {
            // The clicked item carries the source device, whose counters and rules are brought
            // into this one.
            var aulInGame = (sender as ContentControl).DataContext as Core.Devices.AULInGame;
            viewModel.copyFrom(aulInGame);
        }

        /// <summary>
        /// Holds editable copies of the device fields, applied only by save, plus the device's
        /// rules and the add-event templates.
        /// </summary>
        public class AulInGameSettingsViewModel : INotifyPropertyChanged
        {
            private AulInGameRules rules;
            public Core.Devices.AULInGame AULInGame { get; protected set; }
            public CustomEventExecutor[] newEvents { get; protected set; }
            public string Name { get; set; }
            /// <summary>
            /// Choices for the health selector: 101 values, 0 through 100.
            /// </summary>
            public int[] Healths { get; protected set; } = Enumerable.Range(0, 101).ToArray();
            /// <summary>
            /// Every AUL among the core's bases, offered for linking to this device.
            /// </summary>
            public AUL[] AULs { get; protected set; }
            public AUL AUL { get; set; }
            /// <summary>
            /// The setter raises PropertyChanged so that bindings refresh when SetRules replaces
            /// the placeholder.
            /// </summary>
            public AulInGameRules Rules
            {
                get
                {
                    return rules;
                }
                set
                {
                    rules = value;
                    this.NotifyPropertyChanged(PropertyChanged, "Rules");
                }
            }
            public int Health { get; set; }
            public bool CanMakeDamage { get; set; }

            public AulInGameSettingsViewModel(Core.Devices.AULInGame AULInGame)
            {
                this.AULInGame = AULInGame;
                // Empty placeholder rules until SetRules assigns the device's own rules.
                this.Rules = new AulInGameRules();
                AULs = AULInGame.Game.core.bases
                    .Where(b => b is AUL)
                    .Select(b => b as AUL)
                    .ToArray();
                AUL = AULInGame.Aul;
                Name = AULInGame.Name;
                // SettingsHealthPoints is cast to int here and back to uint in save.
                Health = (int)AULInGame.SettingsHealthPoints;
                CanMakeDamage = AULInGame.CanMakeDamage;
                // Templates for the add-event menu, all bound to this device's game and rules.
                // AddEvent_Click clones them rather than inserting them.
                newEvents = new CustomEventExecutor[]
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
            }

            public async Task SetRules()
            {
                // The assignment runs on a thread-pool thread, so the Rules setter raises
                // PropertyChanged from there.
                await Task.Run(() => Rules = AULInGame.rules);
                
            }
            
            public void save()
            {
                // Copies the edited fields back to the device. A null AUL selection stores a null
                // serial number.
                AULInGame.Name = this.Name;
                AULInGame.SettingsHealthPoints = (uint)Health;
                AULInGame.CanMakeDamage = CanMakeDamage;
                AULInGame.AulSerialNumber = AUL?.serialNumber;

                // The script is written with an empty second argument and then reloaded, in that
                // order.
                ConfigurationSettings.SaveScript(AULInGame.Game, "");
                ConfigurationSettings.ReloadScript(AULInGame.Game);
            }

            public void reload()
            {
                ConfigurationSettings.ReloadScript(AULInGame.Game);
            }

            public void copyFrom(Core.Devices.AULInGame sourceAULInGame)
            {
                AulInGameRules sourceRules = sourceAULInGame.rules;
                // Before the rules are read, creates in the target game each source counter whose
                // name (ordinal, case-sensitive Equals) is not already present.
                foreach (Counter sourceCounter in sourceAULInGame.Game.Counters)
                    if (AULInGame.Game.Counters.All(c => !c.Name.Equals(sourceCounter.Name)))
                        AULInGame.Game.createCounter(sourceCounter.Name);

                // Copies the rules by writing the source into a fresh "Rules" element and reading
                // that element back into this device's rules, with the target game passed in.
                XmlDocument doc = new XmlDocument();
                XmlElement node = doc.CreateElement("Rules");
                doc.AppendChild(node);
                sourceRules.WriteRules(node);

                AULInGame.rules.ReadRules(node, AULInGame.Game);
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }

    }
}
