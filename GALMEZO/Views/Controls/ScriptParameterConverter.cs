using GALMEZO.Core.Scripts;
using System;
using System.Globalization;
using System.Windows.Data;
using GALMEZO.Properties;
using Action = GALMEZO.Core.Scripts.Action;

namespace GALMEZO.Views.Controls
{
    [ValueConversion(typeof(Parameter), typeof(string))]
    public class ScriptParameterConverter : IValueConverter
    {
        private static ScriptParameterConverter _Converter;
        public static ScriptParameterConverter Converter
        {
            get
            {
                if (_Converter == null)
                {
                    _Converter = new ScriptParameterConverter();
                }
                return _Converter;
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Parameter parameters = value as Parameter;
            Action action = parameters.action;
            string result = string.Empty;
            if (parameters == action.paramDelay)
            {
                result = Resources.script_parameter_delay;
            }
            else if (parameters == action.paramRepeat)
            {
                result = Resources.script_parameter_repeat;
            }
            else if (action is ActionAddRating)
            {
                ActionAddRating targetAction = action as ActionAddRating;
                if (parameters == targetAction.paramValue)
                {
                    result = Resources.script_parameter_rating;
                }
            }
            else if (action is ActionChangeTeam)
            {
                ActionChangeTeam targetAction = action as ActionChangeTeam;
                if (parameters == targetAction.paramTeam)
                {
                    result = Resources.script_parameter_team;
                }
            }
            else if (action is ActionGameSettings)
            {
                ActionGameSettings targetAction = action as ActionGameSettings;
                if (parameters == targetAction.paramColor)
                {
                    result = Resources.script_parameter_teamColor;
                }
                else if (parameters == targetAction.paramColorFrequency)
                {
                    result = Resources.script_parameter_frequency;
                }
                else if (parameters == targetAction.paramColorDamaged)
                {
                    result = Resources.script_parameter_damagedColor;
                }
                else if (parameters == targetAction.paramColorDamagedFrequency)
                {
                    result = Resources.script_parameter_damagedFrequency;
                }
                else if (parameters == targetAction.paramColorDeath)
                {
                    result = Resources.script_parameter_deathColor;
                }
                else if (parameters == targetAction.paramColorDeathFrequency)
                {
                    result = Resources.script_parameter_deathFrequency;
                }
                else if (parameters == targetAction.paramTimeUnbreakable)
                {
                    result = Resources.script_parameter_timeUnbreakable;
                }
                else if (parameters == targetAction.paramTimeBetweenShots)
                {
                    result = Resources.script_parameter_timeBetweenShots;
                }
                else if (parameters == targetAction.paramHealthPoints)
                {
                    result = Resources.script_parameter_healthPoints;
                }
                else if (parameters == targetAction.paramTimeRevival)
                {
                    result = Resources.script_parameter_timeRevival;
                }
                else if (parameters == targetAction.paramTimeShock)
                {
                    result = Resources.script_parameter_timeShock;
                }
                else if (parameters == targetAction.paramDamageFromEnemyLeft)
                {
                    result = Resources.script_parameter_damageFromEnemyLeft;
                }
                else if (parameters == targetAction.paramDamageFromEnemyRight)
                {
                    result = Resources.script_parameter_damageFromEnemyRight;
                }
                else if (parameters == targetAction.paramDamageFromEnemyBack)
                {
                    result = Resources.script_parameter_damageFromEnemyBack;
                }
                else if (parameters == targetAction.paramDamageFromEnemyBlaster)
                {
                    result = Resources.script_parameter_damageFromEnemyBlaster;
                }
            }
            else if (action is ActionRoundStart)
            {
                ActionRoundStart targetAction = action as ActionRoundStart;
                if (parameters == targetAction.paramSoundNumber)
                {
                    result = Resources.script_parameter_soundEventType;
                }
            }
            else if (action is ActionRoundStop)
            {
                ActionRoundStop targetAction = action as ActionRoundStop;
                if (parameters == targetAction.paramSoundNumber)
                {
                    result = Resources.script_parameter_soundEventType;
                }
            }
            else if (action is ActionStopGame)
            {
                ActionStopGame targetAction = action as ActionStopGame;
                if (parameters == targetAction.paramColor)
                {
                    result = Resources.script_parameter_teamColor_stop;
                }
                else if (parameters == targetAction.paramColorFrequency)
                {
                    result = Resources.script_parameter_frequency_stop;
                }
                else if (parameters == targetAction.paramGlowTime)
                {
                    result = Resources.script_parameter_glowTime;
                }
            }
            else if (action is ActionAULSendIrData)
            {
                ActionAULSendIrData targetAction = action as ActionAULSendIrData;
                if (parameters == targetAction.paramIrPower)
                {
                    result = Resources.aul_parameter_IrPower;
                }
            }
            else if (action is ActionAULSettings)
            {
                ActionAULSettings targetAction = action as ActionAULSettings;
                if (parameters == targetAction.paramRGBColor)
                {
                    result = Resources.aul_parameter_RGBColor;
                }
                else if (parameters == targetAction.paramRGBBrightness)
                {
                    result = Resources.aul_parameter_RGBBrightness;
                }
                else if (parameters == targetAction.paramRGBFrequency)
                {
                    result = Resources.aul_parameter_RGBFrequency;
                }
                else if (parameters == targetAction.paramFirstOutputState)
                {
                    result = Resources.aul_parameter_FirstOutputState;
                }
                else if (parameters == targetAction.paramSecondOutputState)
                {
                    result = Resources.aul_parameter_SecondOutputState;
                }
                else if (parameters == targetAction.paramThirdOutputState)
                {
                    result = Resources.aul_parameter_ThirdOutputState;
                }
                else if (parameters == targetAction.paramFourthOutputState)
                {
                    result = Resources.aul_parameter_FourthOutputState;
                }
                else if (parameters == targetAction.paramSound)
                {
                    result = Resources.aul_parameter_Sound;
                }
                else if (parameters == targetAction.paramSoundVolume)
                {
                    result = Resources.aul_parameter_SoundVolume;
                }
            }
            else if (action is ActionAULTryBeDamaged)
            {
                ActionAULTryBeDamaged targetAction = action as ActionAULTryBeDamaged;
                if (parameters == targetAction.paramDamage)
                {
                    result = Resources.aul_parameter_Damage;
                }
                else if (parameters == targetAction.paramTimeUnbreakable)
                {
                    result = Resources.script_parameter_timeUnbreakable;
                }
                else if (parameters == targetAction.paramKiller)
                {
                    result = Resources.aul_parameter_Killer;
                }
            }
            else if (action is ActionAULRestoreHealth)
            {
                ActionAULRestoreHealth targetAction = action as ActionAULRestoreHealth;
                if (parameters == targetAction.paramValue)
                {
                    result = Resources.aul_parameter_addValue;
                }
            }
            else if (action is ActionPlaySound)
            {
                ActionPlaySound targetAction = action as ActionPlaySound;
                if (parameters == targetAction.paramSoundType)
                {
                    result = Resources.script_parameter_soundType;
                }
                else if (parameters == targetAction.paramVolume)
                {
                    result = Resources.script_parameter_soundVolume;
                }
                else if (parameters == targetAction.paramSound)
                {
                    result = Resources.script_parameter_soundFile;
                }
            }
            else if (action is ActionEnergizerSetValue)
            {
                ActionEnergizerSetValue targetAction = action as ActionEnergizerSetValue;
                if (parameters == targetAction.paramScaleValue)
                {
                    result = Resources.energiser_parameter_scaleValue;
                }
            }
            else if (action is ActionEnergizerAddValue)
            {
                ActionEnergizerAddValue targetAction = action as ActionEnergizerAddValue;
                if (parameters == targetAction.paramAddValue)
                {
                    result = Resources.energiser_parameter_addValue;
                }
            }
            else if (action is ActionSetTag)
            {
                ActionSetTag targetAction = action as ActionSetTag;
                if (parameters == targetAction.paramTag)
                {
                    result = Resources.itag_parameter_tag;
                }
            }
            else if (action is ActionSetTagRandomOrder)
            {
            }
            else if (action is ActionCounterSetValue)
            {
                ActionCounterSetValue targetAction = action as ActionCounterSetValue;
                if (parameters == targetAction.paramCounter)
                {
                    result = Resources.counter_parameter_counter;
                }
                else if (parameters == targetAction.paramValue)
                {
                    result = Resources.counter_parameter_value;
                }
            }
            else if (action is ActionCounterAddValue)
            {
                ActionCounterAddValue targetAction = action as ActionCounterAddValue;
                if (parameters == targetAction.paramCounter)
                {
                    result = Resources.counter_parameter_counter;
                }
                else if (parameters == targetAction.paramValue)
                {
                    result = Resources.counter_parameter_value;
                }
            }
            else if (action is ActionCounterRun)
            {
                ActionCounterRun targetAction = action as ActionCounterRun;
                if (parameters == targetAction.paramCounter)
                {
                    result = Resources.counter_parameter_counter;
                }
            }
            else if (action is ActionCounterStop)
            {
                ActionCounterStop targetAction = action as ActionCounterStop;
                if (parameters == targetAction.paramCounter)
                {
                    result = Resources.counter_parameter_counter;
                }
            }
            else if (action is ActionCounterSwitch)
            {
                ActionCounterSwitch targetAction = action as ActionCounterSwitch;
                if (parameters == targetAction.paramCounter)
                {
                    result = Resources.counter_parameter_counter;
                }
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
