/*
 * Gives a script parameter its localized label by finding which field of its owning action holds
 * that exact parameter object. Convert reads the parameter's action and checks first for the delay
 * and repeat parameters, which are taken from the base Action. It then narrows by the action's
 * runtime type and compares the parameter against that type's parameter fields. When nothing
 * matches, the result is an empty string, so the label shows blank. Like the action converter, it
 * exposes one lazily created instance through Converter and supports only one-way binding.
 */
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
        /// <summary>
        /// Holds the shared instance once Converter has been read. The converter keeps no
        /// per-binding state.
        /// </summary>
        private static ScriptParameterConverter _Converter;
        public static ScriptParameterConverter Converter
        {
            get
            {
                // The instance is created on the first read and reused afterwards.
                if (_Converter == null)
                {
                    _Converter = new ScriptParameterConverter();
                }
                return _Converter;
            }
        }

        /// <summary>
        /// Expects a Parameter whose action field is set. A value of any other type becomes null
        /// through as and is dereferenced on the next line.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Parameter scriptParameter = value as Parameter;
            Action action = scriptParameter.action;
            // Unmatched parameters fall back to an empty string rather than null, so the binding
            // shows an empty label.
            string result = string.Empty;
            // Delay and repeat are tested before any type branch, so they get the same two labels
            // on every action type, whatever that type declares.
            if (scriptParameter == action.paramDelay)
            {
                result = Resources.script_parameter_delay;
            }
            else if (scriptParameter == action.paramRepeat)
            {
                result = Resources.script_parameter_repeat;
            }
            else if (action is ActionAddRating)
            {
                ActionAddRating targetAction = action as ActionAddRating;
                // Within each branch, a parameter that matches none of the listed fields leaves
                // result empty.
                if (scriptParameter == targetAction.paramValue)
                {
                    result = Resources.script_parameter_rating;
                }
            }
            else if (action is ActionChangeTeam)
            {
                ActionChangeTeam targetAction = action as ActionChangeTeam;
                if (scriptParameter == targetAction.paramTeam)
                {
                    result = Resources.script_parameter_team;
                }
            }
            else if (action is ActionGameSettings)
            {
                // Fifteen parameter fields of the game settings action map to labels here. The
                // normal, damaged and death colors each have their own color and frequency labels.
                ActionGameSettings targetAction = action as ActionGameSettings;
                if (scriptParameter == targetAction.paramColor)
                {
                    result = Resources.script_parameter_teamColor;
                }
                else if (scriptParameter == targetAction.paramColorFrequency)
                {
                    result = Resources.script_parameter_frequency;
                }
                else if (scriptParameter == targetAction.paramColorDamaged)
                {
                    result = Resources.script_parameter_damagedColor;
                }
                else if (scriptParameter == targetAction.paramColorDamagedFrequency)
                {
                    result = Resources.script_parameter_damagedFrequency;
                }
                else if (scriptParameter == targetAction.paramColorDeath)
                {
                    result = Resources.script_parameter_deathColor;
                }
                else if (scriptParameter == targetAction.paramColorDeathFrequency)
                {
                    result = Resources.script_parameter_deathFrequency;
                }
                else if (scriptParameter == targetAction.paramTimeUnbreakable)
                {
                    result = Resources.script_parameter_timeUnbreakable;
                }
                else if (scriptParameter == targetAction.paramTimeBetweenShots)
                {
                    result = Resources.script_parameter_timeBetweenShots;
                }
                else if (scriptParameter == targetAction.paramHealthPoints)
                {
                    result = Resources.script_parameter_healthPoints;
                }
                else if (scriptParameter == targetAction.paramTimeRevival)
                {
                    result = Resources.script_parameter_timeRevival;
                }
                else if (scriptParameter == targetAction.paramTimeShock)
                {
                    result = Resources.script_parameter_timeShock;
                }
                else if (scriptParameter == targetAction.paramDamageFromEnemyLeft)
                {
                    // Damage taken is labeled separately for enemy hits from the left, right, back
                    // and from a blaster.
                    result = Resources.script_parameter_damageFromEnemyLeft;
                }
                else if (scriptParameter == targetAction.paramDamageFromEnemyRight)
                {
                    result = Resources.script_parameter_damageFromEnemyRight;
                }
                else if (scriptParameter == targetAction.paramDamageFromEnemyBack)
                {
                    result = Resources.script_parameter_damageFromEnemyBack;
                }
                else if (scriptParameter == targetAction.paramDamageFromEnemyBlaster)
                {
                    result = Resources.script_parameter_damageFromEnemyBlaster;
                }
            }
            else if (action is ActionRoundStart)
            {
                // Round start and round stop both label their paramSoundNumber field with the same
                // soundEventType resource.
                ActionRoundStart targetAction = action as ActionRoundStart;
                if (scriptParameter == targetAction.paramSoundNumber)
                {
                    result = Resources.script_parameter_soundEventType;
                }
            }
            else if (action is ActionRoundStop)
            {
                ActionRoundStop targetAction = action as ActionRoundStop;
                if (scriptParameter == targetAction.paramSoundNumber)
                {
                    result = Resources.script_parameter_soundEventType;
                }
            }
            else if (action is ActionStopGame)
            {
                // Game stop uses the _stop variants of the color and frequency labels, kept apart
                // from the game settings ones, and adds a glow time label.
                ActionStopGame targetAction = action as ActionStopGame;
                if (scriptParameter == targetAction.paramColor)
                {
                    result = Resources.script_parameter_teamColor_stop;
                }
                else if (scriptParameter == targetAction.paramColorFrequency)
                {
                    result = Resources.script_parameter_frequency_stop;
                }
                else if (scriptParameter == targetAction.paramGlowTime)
                {
                    result = Resources.script_parameter_glowTime;
                }
            }
            else if (action is ActionAULSendIrData)
            {
                // The aul actions below use resources with the aul_ prefix, except where a label
                // is shared with the script group.
                ActionAULSendIrData targetAction = action as ActionAULSendIrData;
                if (scriptParameter == targetAction.paramIrPower)
                {
                    result = Resources.aul_parameter_IrPower;
                }
            }
            else if (action is ActionAULSettings)
            {
                // Nine fields are mapped here: three for the RGB light, four output states, and
                // the sound with its volume. This paramSound gets aul_parameter_Sound, while
                // ActionPlaySound's paramSound gets script_parameter_soundFile.
                ActionAULSettings targetAction = action as ActionAULSettings;
                if (scriptParameter == targetAction.paramRGBColor)
                {
                    result = Resources.aul_parameter_RGBColor;
                }
                else if (scriptParameter == targetAction.paramRGBBrightness)
                {
                    result = Resources.aul_parameter_RGBBrightness;
                }
                else if (scriptParameter == targetAction.paramRGBFrequency)
                {
                    result = Resources.aul_parameter_RGBFrequency;
                }
                else if (scriptParameter == targetAction.paramFirstOutputState)
                {
                    result = Resources.aul_parameter_FirstOutputState;
                }
                else if (scriptParameter == targetAction.paramSecondOutputState)
                {
                    result = Resources.aul_parameter_SecondOutputState;
                }
                else if (scriptParameter == targetAction.paramThirdOutputState)
                {
                    result = Resources.aul_parameter_ThirdOutputState;
                }
                else if (scriptParameter == targetAction.paramFourthOutputState)
                {
                    result = Resources.aul_parameter_FourthOutputState;
                }
                else if (scriptParameter == targetAction.paramSound)
                {
                    result = Resources.aul_parameter_Sound;
                }
                else if (scriptParameter == targetAction.paramSoundVolume)
                {
                    result = Resources.aul_parameter_SoundVolume;
                }
            }
            else if (action is ActionAULTryBeDamaged)
            {
                ActionAULTryBeDamaged targetAction = action as ActionAULTryBeDamaged;
                if (scriptParameter == targetAction.paramDamage)
                {
                    result = Resources.aul_parameter_Damage;
                }
                else if (scriptParameter == targetAction.paramTimeUnbreakable)
                {
                    // The unbreakable-time label is the same resource used by the game settings
                    // action, so both show identical text for it.
                    result = Resources.script_parameter_timeUnbreakable;
                }
                else if (scriptParameter == targetAction.paramKiller)
                {
                    result = Resources.aul_parameter_Killer;
                }
            }
            else if (action is ActionAULRestoreHealth)
            {
                ActionAULRestoreHealth targetAction = action as ActionAULRestoreHealth;
                if (scriptParameter == targetAction.paramValue)
                {
                    // The health restore amount uses the aul addValue label, not the counter or
                    // energizer add labels.
                    result = Resources.aul_parameter_addValue;
                }
            }
            else if (action is ActionPlaySound)
            {
                // Sound type, volume and file are matched separately, so each of the three gets
                // its own label.
                ActionPlaySound targetAction = action as ActionPlaySound;
                if (scriptParameter == targetAction.paramSoundType)
                {
                    result = Resources.script_parameter_soundType;
                }
                else if (scriptParameter == targetAction.paramVolume)
                {
                    result = Resources.script_parameter_soundVolume;
                }
                else if (scriptParameter == targetAction.paramSound)
                {
                    result = Resources.script_parameter_soundFile;
                }
            }
            else if (action is ActionEnergizerSetValue)
            {
                ActionEnergizerSetValue targetAction = action as ActionEnergizerSetValue;
                if (scriptParameter == targetAction.paramScaleValue)
                {
                    // The energiser_ spelling is the actual resource name and has to stay as
                    // written to compile.
                    result = Resources.energiser_parameter_scaleValue;
                }
            }
            else if (action is ActionEnergizerAddValue)
            {
                ActionEnergizerAddValue targetAction = action as ActionEnergizerAddValue;
                if (scriptParameter == targetAction.paramAddValue)
                {
                    result = Resources.energiser_parameter_addValue;
                }
            }
            else if (action is ActionSetTag)
            {
                // The following ActionSetTagRandomOrder branch has an empty body. Any of its
                // parameters other than delay and repeat therefore return the empty string.
                ActionSetTag targetAction = action as ActionSetTag;
                if (scriptParameter == targetAction.paramTag)
                {
                    result = Resources.itag_parameter_tag;
                }
            }
            else if (action is ActionSetTagRandomOrder)
            {
            }
            else if (action is ActionCounterSetValue)
            {
                // The four counter actions share counter_parameter_counter for paramCounter. Only
                // set-value and add-value also label a paramValue, and both use
                // counter_parameter_value.
                ActionCounterSetValue targetAction = action as ActionCounterSetValue;
                if (scriptParameter == targetAction.paramCounter)
                {
                    result = Resources.counter_parameter_counter;
                }
                else if (scriptParameter == targetAction.paramValue)
                {
                    result = Resources.counter_parameter_value;
                }
            }
            else if (action is ActionCounterAddValue)
            {
                ActionCounterAddValue targetAction = action as ActionCounterAddValue;
                if (scriptParameter == targetAction.paramCounter)
                {
                    result = Resources.counter_parameter_counter;
                }
                else if (scriptParameter == targetAction.paramValue)
                {
                    result = Resources.counter_parameter_value;
                }
            }
            else if (action is ActionCounterRun)
            {
                ActionCounterRun targetAction = action as ActionCounterRun;
                if (scriptParameter == targetAction.paramCounter)
                {
                    result = Resources.counter_parameter_counter;
                }
            }
            else if (action is ActionCounterStop)
            {
                ActionCounterStop targetAction = action as ActionCounterStop;
                if (scriptParameter == targetAction.paramCounter)
                {
                    result = Resources.counter_parameter_counter;
                }
            }
            else if (action is ActionCounterSwitch)
            {
                ActionCounterSwitch targetAction = action as ActionCounterSwitch;
                if (scriptParameter == targetAction.paramCounter)
                {
                    result = Resources.counter_parameter_counter;
                }
            }

            // Example: the paramTeam of an ActionChangeTeam fails the delay and repeat checks,
            // skips the ActionAddRating branch, enters the ActionChangeTeam branch and returns
            // script_parameter_team.
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Labels are for display only, so converting text back into a parameter is refused.
            throw new NotSupportedException();
        }
    }
}
