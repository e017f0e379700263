/*
 * Edits a team's settings. The constructor copies each value from team.settings into a page
 * property, and the view binds to the page and picks from the available option lists. Save writes
 * every property back to team.settings, persists the team's script through
 * ConfigurationSettings.SaveScript and closes. Close discards the edits, because they live only in
 * the page properties. Only the three colour-frequency properties raise PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Linq;
using BaseExtentionLibrary.Extentions;
using GALMEZO.Core.Scripts;
using GALMEZO.Views.Pages;
using System.Windows;
using System.Windows.Controls;

namespace GALMEZO.Views.Dialogs
{
    public partial class TeamEditDialogPage : CustomDialogPage, INotifyPropertyChanged
    {
        public Team team { get; set; }

        /// <summary>
        /// These are the picker option lists, backed by arrays that are built once per page.
        /// </summary>
        public Team.TeamColor[] availableColors => _availableColors;
        public Team.HealthPoints[] availableeHealthPoints => _availableHealthPoints;
        public bool[] availableZoneUsed => _availableZoneUsed;
        public Team.Damage[] availableDamage => _availableDamage;

        public Team.TimeUnbreakable[] availableTimeUnbreakable => _availableTimeUnbreakable;
        public Team.TimeShock[] availableTimeShock => _availableTimeShock;
        public Team.TimeRevival[] availableTimeRevival => _availableTimeRevival;

        public Team.TeamColor teamColor { get; set; }
        public Team.TeamColor deathColor { get; set; }
        public Team.TeamColor damagedColor { get; set; }

        /// <summary>
        /// Only these frequency properties notify, so only they refresh the view when changed from
        /// code after binding.
        /// </summary>
        Team.TeamColorFrequency _teamColorFrequency;
        public Team.TeamColorFrequency teamColorFrequency
        {
            get { return _teamColorFrequency; }
            set { _teamColorFrequency = value; this.NotifyPropertyChanged(PropertyChanged, nameof(teamColorFrequency)); }
        }
        Team.TeamColorFrequency _deathColorFrequency;
        public Team.TeamColorFrequency deathColorFrequency
        {
            get { return _deathColorFrequency; }
            set { _deathColorFrequency = value; this.NotifyPropertyChanged(PropertyChanged, nameof(deathColorFrequency)); }
        }
        Team.TeamColorFrequency _damagedColorFrequency;
        public Team.TeamColorFrequency damagedColorFrequency
        {
            get { return _damagedColorFrequency; }
            set { _damagedColorFrequency = value; this.NotifyPropertyChanged(PropertyChanged, nameof(damagedColorFrequency)); }
        }


        public Team.HealthPoints healthPoints { get; set; }
        public bool isZoneUsed { get; set; }
        public Team.TimeShock shockTime { get; set; }
        public Team.TimeUnbreakable unbreakableTime { get; set; }
        public Team.TimeRevival revivalTime { get; set; }
        public Team.Damage leftDamage { get; set; }
        public Team.Damage rightDamage { get; set; }
        public Team.Damage backDamage { get; set; }
        public Team.Damage blasterDamage { get; set; }
        public bool isFriendlyFireEnabled { get; set; }

        /// <summary>
        /// Enum.GetValues returns an array of the enum type at runtime, so the as cast succeeds. It
        /// yields every declared value, sorted by the values' unsigned magnitude.
        /// </summary>
        Team.TeamColor[] _availableColors = System.Enum.GetValues(typeof(Team.TeamColor)) as Team.TeamColor[];
        Team.HealthPoints[] _availableHealthPoints = System.Enum.GetValues(typeof(Team.HealthPoints)) as Team.HealthPoints[];
        /// <summary>
        /// Offering both states lets the zone picker bind like the enum pickers.
        /// </summary>
        bool[] _availableZoneUsed = new bool[] { true, false };
        Team.Damage[] _availableDamage = System.Enum.GetValues(typeof(Team.Damage)) as Team.Damage[];
        /// <summary>
        /// Only the first 16 values in sorted order are offered, and if there are fewer, Take
        /// returns them all.
        /// </summary>
        Team.TimeUnbreakable[] _availableTimeUnbreakable = System.Enum.GetValues(typeof(Team.TimeUnbreakable)).Cast<Team.TimeUnbreakable>().Take(16).ToArray();
        Team.TimeShock[] _availableTimeShock = System.Enum.GetValues(typeof(Team.TimeShock)) as Team.TimeShock[];
        Team.TimeRevival[] _availableTimeRevival = System.Enum.GetValues(typeof(Team.TimeRevival)) as Team.TimeRevival[];

        public TeamEditDialogPage(Team team)
        {
            InitializeComponent();

            // The team is kept so Save can write back to it, and team.settings is not touched
            // before Save.
            this.team = team;

            teamColor = team.settings.color100;
            deathColor = team.settings.colorDeath;
            damagedColor = team.settings.colorDamaged;

            teamColorFrequency = team.settings.color100Frequency;
            deathColorFrequency = team.settings.colorDeathFrequency;
            damagedColorFrequency = team.settings.colorDamagedFrequency;

            healthPoints = team.settings.healthPoints;
            isZoneUsed = team.settings.isZoneUsed;
            isFriendlyFireEnabled = team.settings.isFriendlyFireEnabled;
            shockTime = team.settings.timeShock;
            unbreakableTime = team.settings.timeUnbreakable;
            revivalTime = team.settings.timeRevival;
            leftDamage = team.settings.damageFromEnemyLeft;
            rightDamage = team.settings.damageFromEnemyRight;
            backDamage = team.settings.damageFromEnemyBack;
            blasterDamage = team.settings.damageFromEnemyBlaster;

            // DataContext is set last because most properties do not notify, so bindings have to
            // read the values after they are loaded.
            DataContext = this;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {

            // Every field is written back, including ones the user left unchanged.
            team.settings.color100 = teamColor;
            team.settings.colorDeath = deathColor;
            team.settings.colorDamaged = damagedColor;

            team.settings.color100Frequency = teamColorFrequency;
            team.settings.colorDeathFrequency = deathColorFrequency;
            team.settings.colorDamagedFrequency = damagedColorFrequency;

            team.settings.healthPoints = healthPoints;
            team.settings.isZoneUsed = isZoneUsed;
            team.settings.isFriendlyFireEnabled = isFriendlyFireEnabled;
            team.settings.timeShock = shockTime;
            team.settings.timeUnbreakable = unbreakableTime;
            team.settings.timeRevival = revivalTime;
            team.settings.damageFromEnemyLeft = leftDamage;
            team.settings.damageFromEnemyRight = rightDamage;
            team.settings.damageFromEnemyBack = backDamage;
            team.settings.damageFromEnemyBlaster = blasterDamage;

            // The settings are changed on the shared team object first, and then the team's whole
            // script is saved.
            ConfigurationSettings.SaveScript(team.script);

            this.Close();
        }
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
