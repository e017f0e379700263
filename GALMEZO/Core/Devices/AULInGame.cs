/*
 * Wraps one AUL device for a game script. It holds the per-game names, serial number, health and
 * damage flag, and saves them to XML along with its rules. Script lifecycle events, and device
 * events during a game, are forwarded to the AulInGameRules instance, which runs the matching
 * user-defined executors. MakeDamage and RestoreHealth change Health, and health reaching zero
 * raises the destroyed rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Immutable;
using System.Xml;
using System.ComponentModel;
using BaseExtentionLibrary;
using BaseExtentionLibrary.Extentions;

using GALMEZO.Core.Scripts;

namespace GALMEZO.Core.Devices
{
    /// <summary>
    /// Представляет разгружаемое устройство приема ИК сигнала.
    /// </summary>
    public class AULInGame : INotifyPropertyChanged, IConfiguredInfo, ITag
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public delegate void AULInGameEventHandler(AULInGame sender);
        public string Name { get { return _Name; } set { _Name = value; this.NotifyPropertyChanged(PropertyChanged, "Name"); } }
        public string Nameen { get { return _Nameen; } set { _Nameen = value; this.NotifyPropertyChanged(PropertyChanged, "Nameen"); } }
        public string Nameru { get { return _Nameru; } set { _Nameru = value; this.NotifyPropertyChanged(PropertyChanged, "Nameru"); } }
        private string _Name, _Nameen, _Nameru;

        /// <summary>
        /// A new serial clears the cached device, so the next read of Aul searches again, and
        /// listeners are told that both AulSerialNumber and Aul changed.
        /// </summary>
        public byte[] AulSerialNumber { get { return _AulSerialNumber; } set { _AulSerialNumber = value; _aul = null; this.NotifyPropertyChanged(PropertyChanged, "AulSerialNumber", "Aul"); } }
        private byte[] _AulSerialNumber;

        /// <summary>
        /// Cached result of the device lookup; null means it has not been found yet or was cleared
        /// by a serial change.
        /// </summary>
        private AUL _aul;
        public AUL Aul {
            get {
                if (AulSerialNumber == null)
                    return null;

                // Takes the first base in Game.core.bases whose serialNumber matches byte for byte
                // over the base's serial length. A match that is not an AUL gives null, and a null
                // result is not cached, so the scan repeats on the next read.
                if (_aul == null)
                    _aul = Game.core.bases.FirstOrDefault(b => {
                        for (int i = 0; i < b.serialNumber.Length; i++)
                            if (b.serialNumber[i] != AulSerialNumber[i])
                                return false;
                        return true;
                    }) as AUL;

                return _aul;
            }
        }

        /// <summary>
        /// Предоставляет активный игровой режим.
        /// </summary>
        public Script Game { get; protected set; }

        /// <summary>
        /// Предоставляет игровую команду, за которую играет данное разгружаемое устройство.
        /// </summary>
        public Team Team { get; protected set; }

        /// <summary>
        /// Every lifecycle and device handler calls into this, so it must be set before the script
        /// raises events; Read creates it.
        /// </summary>
        public AulInGameRules rules { get; set; }
        
        /// <summary>
        /// Предоставляет игровой ID, идентифицирующий данное устройство.
        /// </summary>
        public byte ID { get; set; }
        
        /// <summary>
        /// Предоставляет количество очков, установленное в настройках.
        /// </summary>
        public uint SettingsHealthPoints { get; set; } = 10;
        
        /// <summary>
        /// Предоставляет возможность нанесения урона, при вхождении во вражеский трансмитер.
        /// </summary>
        public bool CanMakeDamage { get; set; }
        
        /// <summary>
        /// Предоставляет количество очков жизни.
        /// </summary>
        public uint Health { get { return _Health; } protected set { _Health = value; this.NotifyPropertyChanged(PropertyChanged, "Health"); } }
        private uint _Health = 10;

        /// <summary>
        /// End of the invulnerability window, which starts at construction time. MakeDamage ignores
        /// hits until the clock passes it.
        /// </summary>
        private DateTime canBeDamagedAfter = DateTime.Now;

        public int Tag { get { return tag; } set { tag = value; this.NotifyPropertyChanged(PropertyChanged, "Tag"); } }
        private int tag;

        private const double SERIALIZATION_VERSION = 3d;

        public void Write(XmlElement element)
        {
            try
            {
                element.SetAttribute(nameof(SERIALIZATION_VERSION), SERIALIZATION_VERSION.ToString());
                // Both localized names are written first. The attribute for the current locale is
                // then overwritten with Name, so edits to Name are saved under the active
                // language.
                element.SetAttribute(nameof(Nameru), Nameru);
                element.SetAttribute(nameof(Nameen), Nameen);

                if (ConfigurationSettings.Locale() == "ru")
                    element.SetAttribute(nameof(Nameru), Name);
                else
                    element.SetAttribute(nameof(Nameen), Name);

                element.SetAttribute(nameof(SettingsHealthPoints), SettingsHealthPoints.ToString());
                element.SetAttribute(nameof(CanMakeDamage), CanMakeDamage.ToString());

                // BitConverter writes the bytes as hex pairs joined by dashes, so {0x0A, 0xFF}
                // becomes "0A-FF", the form Read splits apart again.
                if (AulSerialNumber != null)
                    element.SetAttribute(nameof(AulSerialNumber), BitConverter.ToString(AulSerialNumber));

                var rulesElement = element.OwnerDocument.CreateElement("Rules");
                element.AppendChild(rulesElement);

                rules.WriteRules(rulesElement);
            }
            catch { this.LogMethod(); throw; }
        }

        public void Read(XmlElement element)
        {
            try
            {
                var version = double.Parse(element.GetAttribute(nameof(SERIALIZATION_VERSION)));

                Nameru = element.GetAttribute(nameof(Nameru));
                Nameen = element.GetAttribute(nameof(Nameen));

                Name = ConfigurationSettings.Locale() == "ru" ? Nameru : Nameen;

                // Cleared first so an element without the attribute keeps no serial from an
                // earlier load; the setter also drops the cached device.
                AulSerialNumber = null;
                if (element.HasAttribute(nameof(AulSerialNumber)))
                    AulSerialNumber = element.GetAttribute(nameof(AulSerialNumber)).Split('-').Select(s => System.Convert.ToByte(s, 16)).ToArray();

                // Version 1 elements have no health attribute, so the current values are kept.
                // From version 2 on, Health is reset to the loaded setting.
                if (version >= 2d)
                {
                    SettingsHealthPoints = uint.Parse(element.GetAttribute(nameof(SettingsHealthPoints)));
                    Health = SettingsHealthPoints;
                }

                if (version >= 3d)
                {
                    CanMakeDamage = bool.Parse(element.GetAttribute(nameof(CanMakeDamage)));
                }

                var rulesElement = element["Rules"];

                // A fresh rules object replaces any existing one. ReadRules builds its executors
                // with Game, which the constructor has already set.
                rules = new Devices.AulInGameRules();

                rules.ReadRules(rulesElement, Game);
            }
            catch { this.LogMethod(); throw; }
        }

        public bool IsSelfConfigured { get { return true; } }
        public bool IsChildrenConfigured { get { return !rules.events.Any(p => !p.IsFullyConfigured); } }
        public bool IsFullyConfigured { get { return IsSelfConfigured && IsChildrenConfigured; } }

        /// <summary>
        /// Вызывает конструктор нового экземпляра AULInGame класса.
        /// Использует подключенную к компьютеру радиоразгружаемую базу по серийному номеру.
        /// </summary>
        /// <param name="serial">Серийный номер базы AUL.</param>
        /// <param name="game">Игровой режим, активирующий данную базу.</param>
        public AULInGame(byte[] serial, Script game)
        {
            try
            {
                // Set through the property so the device cache starts empty. Rules stay null here
                // and must come from Read or the rules setter.
                AulSerialNumber = serial;

                Game = game;
                Game.CountdownStartedEvent += onCountdownStartedEvent;
                Game.CountdownFinishedEvent += onCountdownFinishedEvent;
                Game.GameStartedEvent += onGameStartedEvent;
                Game.GameFinishedEvent += onGameFinishedEvent;
                Game.RoundStartedEvent += onRoundStartedEvent;
                Game.RoundFinishedEvent += onRoundFinishedEvent;
                Game.CounterValueChangedEvent += onCounterValueChangedEvent;
            }
            catch { this.LogMethod(); throw; }
        }

        private void onCountdownStartedEvent(Script sender)
        {
            try
            {
                rules.onCountdownStarted(this);
            }
            catch { this.LogMethod(); throw; }
        }

        private void onCountdownFinishedEvent(Script sender)
        {
            try
            {
                rules.onCountdownFinished(this);
            }
            catch { this.LogMethod(); throw; }
        }

        private void onGameStartedEvent(Script sender)
        {
            try
            {
                // Aul must resolve at game start. The handlers added here are removed in
                // onGameFinishedEvent, which keeps one subscription per game.
                Aul.AulDamagedEvent += onDamagedEvent;
                Aul.AulInputChanelStateChangedEvent += onInputChanelStateChangedEvent;
                Aul.AulSentIrDataEvent += onSentIrDataEvent;

                Health = SettingsHealthPoints;

                rules.onGameStarted(this);
            }
            catch { this.LogMethod(); throw; }
        }

        private void onGameFinishedEvent(Script sender)
        {
            try
            {
                Aul.AulDamagedEvent -= onDamagedEvent;
                Aul.AulInputChanelStateChangedEvent -= onInputChanelStateChangedEvent;
                Aul.AulSentIrDataEvent -= onSentIrDataEvent;

                rules.onGameFinished(this);
            }
            catch { this.LogMethod(); throw; }
        }

        private void onRoundStartedEvent(Script sender)
        {
            try
            {
                rules.onRoundStarted(this);
            }
            catch { this.LogMethod(); throw; }
        }

        private void onRoundFinishedEvent(Script sender)
        {
            try
            {
                rules.onRoundFinished(this);
            }
            catch { this.LogMethod(); throw; }
        }

        private void onCounterValueChangedEvent(Counter sender, int oldValue)
        {
            try
            {
                rules.onCounterValueChanged(this, sender, oldValue);
            }
            catch { this.LogMethod(); throw; }
        }
        
        private void onDamagedEvent(AUL sender, int chanelId, int teamId, int playerId)
        {
            try
            {
                // Hits that carry this device's own ID are ignored, as are IDs at or above
                // Script.AUL_START_ID, so only lower IDs are looked up among players.
                if (playerId == ID) return;
                if (playerId >= Script.AUL_START_ID) return;
                
                // The player is the game set whose current ID matches the reported one. If none
                // matches, null is passed to onPlayerHitAul and to the rules.
                var player = Game.gameSets.FirstOrDefault(g => g.currentPlayerId == playerId);
                Game.onPlayerHitAul(player, this);

                // The hit is classified by comparing this device's team number with the team ID
                // the device reported; Team is assigned only through MoveToTeam.
                if (Team.teamNumber == teamId)
                    rules.onDamagedByTeamMate(this, player);
                else rules.onDamagedByEnemy(this, player);
            }
            catch { this.LogMethod(); throw; }
        }

        private void onInputChanelStateChangedEvent(AUL sender, AUL.InputState state, AUL.Inputs chanel)
        {
            try
            {
                rules.onInputChanelStateChanged(this, chanel, state);
            }
            catch { this.LogMethod(); throw; }
        }

        private void onSentIrDataEvent(AUL sender)
        {
            try
            {
                rules.onMadeShot(this);
            }
            catch { this.LogMethod(); throw; }
        }

        public void NotifySuccessHit(GameSet player)
        {
            try
            {
                if (Team.teamNumber == player.team.teamNumber)
                    rules.onSuccessHitToTeamMate(this, player);
                else rules.onSuccessHitToEnemy(this, player);
            }
            catch { this.LogMethod(); throw; }
        }

        /// <summary>
        /// Предоставляет возможность переместить данное разгружаемое устройство в другую команду.
        /// </summary>
        /// <param name="team">Команда, в которую следует переместить данное разгружаемое устройство.</param>
        public void MoveToTeam(Team team)
        {
            try
            {
                // The old team drops this device before the new team adds it. A null argument
                // removes the device from its team without joining another.
                Team?.RemoveAULInGame(this);
                team?.AddAULInGame(this);
                Team = team;
            }
            catch { this.LogMethod(); throw; }
        }
        
        /// <summary>
        /// Наносит урон.
        /// </summary>
        /// <param name="value">Количество очков урона.</param>
        public void MakeDamage(uint value, Scripts.Team.TimeUnbreakable timeUnbreakable, CustomPlayerTarget playerTarget, Dictionary<string, object> inputs)
        {
            try
            {
                // Health is unsigned, so this blocks hits only when health is already zero;
                // onDestroyed therefore fires once per depletion.
                if (Health <= 0) return;
                if (canBeDamagedAfter >= DateTime.Now) return;

                // Each accepted hit opens a window of timeUnbreakable units of 100 ms, so a value
                // of 5 blocks further hits for 500 ms.
                canBeDamagedAfter = DateTime.Now.AddMilliseconds((int)timeUnbreakable * 100);

                // The subtraction is clamped so the unsigned value cannot wrap: health 3 hit for 5
                // becomes 0.
                Health = Health > value ? Health - value : 0;

                var player = playerTarget?.resolve(inputs);

                rules.onGetDamage(this, player);

                if (Health <= 0)
                    rules.onDestroyed(this, player);
            }
            catch { this.LogMethod(); throw; }
        }
        
        /// <summary>
        /// Добавляет здоровье.
        /// </summary>
        /// <param name="value">Количество очков здоровья.</param>
        public void RestoreHealth(uint value)
        {
            try
            {
                // A value of zero refills health to SettingsHealthPoints. Any other value is added
                // without a cap, so 8 plus 5 gives 13 even when the setting is 10.
                if (value == 0)
                    Health = SettingsHealthPoints;
                else Health += value;
            }
            catch { this.LogMethod(); throw; }
        }
    }
}
