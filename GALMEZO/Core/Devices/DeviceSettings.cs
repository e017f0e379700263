/*
 * Holds a set of game parameters with defaults, copies them with Clone, and saves or loads them as
 * attributes of one XML element. The members match by name the settings that GameSettingsCommand
 * packs into its 23-byte body, so each enum value chosen here ends up in a bit field sent to the
 * device. Write and Read use the same attribute names and store enums by member name. Renaming an
 * attribute or an enum member therefore makes files saved earlier fail to load.
 */
using BaseExtentionLibrary;
using BaseExtentionLibrary.Extentions;
using static GALMEZO.Core.Scripts.Team;
using System;
using System.ComponentModel;
using System.Xml;

namespace GALMEZO.Core.Devices
{
    /// <summary>
    /// Параметры устройства
    /// </summary>
    public class DeviceSettings: System.ComponentModel.INotifyPropertyChanged, ICloneable
    {
        /// <summary>
        /// Изменение свойства
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        //Команды
        private TeamColor _color100 = TeamColor.yellow;
        /// <summary>
        /// Цвет объекта
        /// </summary>
        public TeamColor color100
        {
            get { return _color100; }
            // Only color100 raises PropertyChanged, after storing the new value. Every other
            // property here is an auto-property, so changes to them notify no subscriber.
            set
            {
                _color100 = value;
                this.NotifyPropertyChanged(PropertyChanged, "color100");
            }
        }
        /// <summary>
        /// Цвет объекта если победил красный или синий
        /// </summary>
        public TeamColor colorDeath { get; set; } = TeamColor.yellow;
        /// <summary>
        /// Цвет объекта выигравшей команды (если победил желтый)
        /// </summary>
        public TeamColor colorDamaged { get; set; } = TeamColor.yellow;

        /// <summary>
        /// Частота цвета
        /// </summary>
        public TeamColorFrequency color100Frequency { get; set; }
        /// <summary>
        /// Частота цвета если победил красный или синий
        /// </summary>
        public TeamColorFrequency colorDeathFrequency { get; set; } = TeamColorFrequency.tcf1_0s;
        /// <summary>
        /// Частота цвета объекта выигравшей команды(если победил желтый)
        /// </summary>
        public TeamColorFrequency colorDamagedFrequency { get; set; } = TeamColorFrequency.tcf0_2s;

        /// <summary>
        /// Время неуязвимости
        /// </summary>
        public TimeUnbreakable timeUnbreakable { get; set; } = TimeUnbreakable.tu0_7s;
        /// <summary>
        /// Время между выстрелами
        /// </summary>
        public TimeBetweenShots timeBetweenShots { get; set; } = TimeBetweenShots.tbs1_00s;
        /// <summary>
        /// Кол-во (ХП)
        /// </summary>
        public HealthPoints healthPoints { get; set; } = HealthPoints.hp15;
        /// <summary>
        /// Время восстановления
        /// </summary>
        public TimeRevival timeRevival { get; set; } = TimeRevival.tr5;
        /// <summary>
        /// Время шока
        /// </summary>
        public TimeShock timeShock { get; set; } = TimeShock.ts0_75s;
        /// <summary>
        /// Урон от попадания в лево
        /// </summary>
        public Damage damageFromEnemyLeft { get; set; } = Damage.d1;
        /// <summary>
        /// Урон от попадания в право 
        /// </summary>
        public Damage damageFromEnemyRight { get; set; } = Damage.d1;
        /// <summary>
        /// Урон от попадания в зад
        /// </summary>
        public Damage damageFromEnemyBack { get; set; } = Damage.d1;
        /// <summary>
        /// Урон от попадания в ствол 
        /// </summary>
        public Damage damageFromEnemyBlaster { get; set; } = Damage.d3;
        /// <summary>
        /// Зона поражения используется/не используется
        /// </summary>
        public bool isZoneUsed { get; set; } = true;
        /// <summary>
        /// Разрешить огонь по своим
        /// </summary>
        public bool isFriendlyFireEnabled { get; set; }

        /// <summary>
        /// Written as the first attribute by Write and parsed first by Read, before any setting is
        /// assigned.
        /// </summary>
        private const double SERIALIZATION_VERSION = 1.0;

        /// <summary>
        /// Клонирование
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Builds a new instance field by field, copying all 17 settings. All of them are enums
            // or bools, so the copy shares no state with the source. PropertyChanged handlers are
            // not carried over, because the new object starts with none. A setting added to the
            // class must also be added here, or clones get that setting's default instead.
            try
            {
                return new DeviceSettings()
                {
                    color100 = this.color100,
                    colorDeath = this.colorDeath,
                    colorDamaged = this.colorDamaged,
                    color100Frequency = this.color100Frequency,
                    colorDeathFrequency = this.colorDeathFrequency,
                    colorDamagedFrequency = this.colorDamagedFrequency,
                    timeUnbreakable = this.timeUnbreakable,
                    timeBetweenShots = this.timeBetweenShots,
                    healthPoints = this.healthPoints,
                    timeRevival = this.timeRevival,
                    timeShock = this.timeShock,
                    damageFromEnemyLeft = this.damageFromEnemyLeft,
                    damageFromEnemyRight = this.damageFromEnemyRight,
                    damageFromEnemyBack = this.damageFromEnemyBack,
                    damageFromEnemyBlaster = this.damageFromEnemyBlaster,
                    isZoneUsed = this.isZoneUsed,
                    isFriendlyFireEnabled = this.isFriendlyFireEnabled
                };
            }
            catch
            {
                // Logs the failing method against this object and rethrows the same exception, so
                // callers still see the failure.
                xLog.LogMethod(this);
                throw;
            }

        }
        /// <summary>
        /// Запись параметров в файл
        /// </summary>
        /// <param name="element">Настройки</param>
        public void Write(XmlElement element)
        {
            try
            {
                // Every value is written with ToString, so enums are stored as member names and
                // bools as True or False; Read parses exactly these forms.
                element.SetAttribute("SERIALIZATION_VERSION", SERIALIZATION_VERSION.ToString());
                element.SetAttribute("color100", this.color100.ToString());
                // colorDeath and colorDamaged, each with its frequency written below, supply the
                // second and third color words that GameSettingsCommand sends after the five
                // color100 words.
                element.SetAttribute("colorDeath", this.colorDeath.ToString());
                element.SetAttribute("colorDamaged", this.colorDamaged.ToString());
                // color100Frequency has no initializer, so a fresh object writes the enum's zero
                // value here.
                element.SetAttribute("color100Frequency", this.color100Frequency.ToString());
                element.SetAttribute("colorDeathFrequency", this.colorDeathFrequency.ToString());
                element.SetAttribute("colorDamagedFrequency", this.colorDamagedFrequency.ToString());
                // timeUnbreakable and timeBetweenShots share one byte in the settings packet, and
                // healthPoints shares one with timeRevival, so the values chosen for these enums
                // must fit those bit fields.
                element.SetAttribute("timeUnbreakable", this.timeUnbreakable.ToString());
                element.SetAttribute("timeBetweenShots", this.timeBetweenShots.ToString());
                element.SetAttribute("healthPoints", this.healthPoints.ToString());
                element.SetAttribute("timeRevival", this.timeRevival.ToString());
                element.SetAttribute("timeShock", this.timeShock.ToString());
                // The four damage values fill the four nibbles of one 16-bit word, left first and
                // blaster last.
                element.SetAttribute("damageFromEnemyLeft", this.damageFromEnemyLeft.ToString());
                element.SetAttribute("damageFromEnemyRight", this.damageFromEnemyRight.ToString());
                element.SetAttribute("damageFromEnemyBack", this.damageFromEnemyBack.ToString());
                element.SetAttribute("damageFromEnemyBlaster", this.damageFromEnemyBlaster.ToString());
                // isZoneUsed is sent inverted, as bit 0 of the flags byte, and
                // isFriendlyFireEnabled as a separate 0 or 1 byte.
                element.SetAttribute("isZoneUsed", this.isZoneUsed.ToString());
                element.SetAttribute("isFriendlyFireEnabled", this.isFriendlyFireEnabled.ToString());
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }

        }
        /// <summary>
        /// Чтение настроек из файла
        /// </summary>
        /// <param name="element">Настройки</param>
        public void Read(XmlElement element)
        {
            // Reads the attributes in the order Write stores them. If any attribute is missing or
            // holds text that does not parse, that Parse call throws and the catch logs and
            // rethrows. Settings assigned before that point keep their new values, so a failed
            // Read can leave the object partly updated.
            try
            {
                double ver = double.Parse(element.GetAttribute("SERIALIZATION_VERSION"));
                // Assigning color100 through its property raises PropertyChanged, while the other
                // assignments raise nothing.
                this.color100 = (TeamColor)Enum.Parse(typeof(TeamColor), element.GetAttribute("color100"));
                // This Enum.Parse overload is case-sensitive, matches member names exactly as
                // ToString wrote them, and also accepts numeric text.
                this.colorDeath = (TeamColor)Enum.Parse(typeof(TeamColor), element.GetAttribute("colorDeath"));
                this.colorDamaged = (TeamColor)Enum.Parse(typeof(TeamColor), element.GetAttribute("colorDamaged"));
                this.color100Frequency = (TeamColorFrequency)Enum.Parse(typeof(TeamColorFrequency), element.GetAttribute("color100Frequency"));
                this.colorDeathFrequency = (TeamColorFrequency)Enum.Parse(typeof(TeamColorFrequency), element.GetAttribute("colorDeathFrequency"));
                this.colorDamagedFrequency = (TeamColorFrequency)Enum.Parse(typeof(TeamColorFrequency), element.GetAttribute("colorDamagedFrequency"));
                this.timeUnbreakable = (TimeUnbreakable)Enum.Parse(typeof(TimeUnbreakable), element.GetAttribute("timeUnbreakable"));
                this.timeBetweenShots = (TimeBetweenShots)Enum.Parse(typeof(TimeBetweenShots), element.GetAttribute("timeBetweenShots"));
                this.healthPoints = (HealthPoints)Enum.Parse(typeof(HealthPoints), element.GetAttribute("healthPoints"));
                this.timeRevival = (TimeRevival)Enum.Parse(typeof(TimeRevival), element.GetAttribute("timeRevival"));
                this.timeShock = (TimeShock)Enum.Parse(typeof(TimeShock), element.GetAttribute("timeShock"));
                this.damageFromEnemyLeft = (Damage)Enum.Parse(typeof(Damage), element.GetAttribute("damageFromEnemyLeft"));
                this.damageFromEnemyRight = (Damage)Enum.Parse(typeof(Damage), element.GetAttribute("damageFromEnemyRight"));
                this.damageFromEnemyBack = (Damage)Enum.Parse(typeof(Damage), element.GetAttribute("damageFromEnemyBack"));
                this.damageFromEnemyBlaster = (Damage)Enum.Parse(typeof(Damage), element.GetAttribute("damageFromEnemyBlaster"));
                // bool.Parse ignores case and surrounding whitespace, so the True and False text
                // written by Write reads back.
                this.isZoneUsed = bool.Parse(element.GetAttribute("isZoneUsed"));
                this.isFriendlyFireEnabled = bool.Parse(element.GetAttribute("isFriendlyFireEnabled"));
            }
            catch
            {
                // Logs the failing method against this object and rethrows the same exception, so
                // the caller learns that the element could not be read.
                xLog.LogMethod(this);
                throw;
            }

        }

    }

}
