/*
 * Turns a script action object into its localized display name for one-way data binding. Convert
 * tests the value's runtime type against each known action class in a fixed order and returns the
 * matching resource string. An unlisted type or a null value yields null. A single instance,
 * created on first use, is exposed through Converter so markup can reference it without declaring
 * a resource.
 */
using GALMEZO.Core.Scripts;
using System;
using System.Globalization;
using System.Windows.Data;
using GALMEZO.Properties;
using Action = GALMEZO.Core.Scripts.Action;

namespace GALMEZO.Views.Controls
{
    [ValueConversion(typeof(Action), typeof(string))]
    public class ScriptActionConverter : IValueConverter
    {
        /// <summary>
        /// Holds the shared instance once Converter has been read. The converter keeps no state of
        /// its own.
        /// </summary>
        private static ScriptActionConverter _Converter;
        public static ScriptActionConverter Converter
        {
            get
            {
                // The instance is created on the first read and returned unchanged on every later
                // read.
                if (_Converter == null)
                {
                    _Converter = new ScriptActionConverter();
                }
                return _Converter;
            }
        }

        /// <summary>
        /// Type tests use is, which also matches subclasses, so the first listed class that the
        /// value derives from wins. For example, an ActionCounterRun value fails the 20 earlier
        /// tests and returns counter_action_Run.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ActionAddRating)
                return Resources.script_action_AddRating;
            if (value is ActionChangeTeam)
                return Resources.script_action_ChangeTeam;
            if (value is ActionFinishGame)
                return Resources.script_action_FinishGame;
            if (value is ActionGameSettings)
                return Resources.script_action_GameSettings;
            if (value is ActionRestoreGameSettings)
                return Resources.script_action_RestoreGameSettings;
            if (value is ActionRestoreTeam)
                return Resources.script_action_RestoreTeam;
            if (value is ActionRoundStart)
                return Resources.script_action_RoundStart;
            if (value is ActionRoundStop)
                return Resources.script_action_RoundStop;
            if (value is ActionStopGame)
                return Resources.script_action_StopGame;
            // The tests below cover the aul, energizer, itag and counter groups, each mapped to
            // resource names with its own prefix.
            if (value is ActionAULSendIrData)
                return Resources.aul_action_SendIrData;
            if (value is ActionAULSettings)
                return Resources.aul_action_Settings;
            if (value is ActionAULTryBeDamaged)
                return Resources.aul_action_TryBeDamaged;
            if (value is ActionAULRestoreHealth)
                return Resources.aul_action_RestoreHealth;
            if (value is ActionPlaySound)
                return Resources.aul_action_PlaySound;
            if (value is ActionEnergizerSetValue)
                return Resources.energizer_action_SetValue;
            if (value is ActionEnergizerAddValue)
                return Resources.energizer_action_AddValue;
            if (value is ActionSetTag)
                return Resources.itag_action_SetTag;
            if (value is ActionSetTagRandomOrder)
                return Resources.itag_action_SetTagRandomOrder;
            if (value is ActionCounterSetValue)
                return Resources.counter_action_SetValue;
            if (value is ActionCounterAddValue)
                return Resources.counter_action_AddValue;
            if (value is ActionCounterRun)
                return Resources.counter_action_Run;
            if (value is ActionCounterStop)
                return Resources.counter_action_Stop;
            if (value is ActionCounterSwitch)
                return Resources.counter_action_Switch;

            // Any action class missing from this chain gets null, so it shows no name until a test
            // for it is added here.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Names are for display only, so converting text back into an action is refused.
            throw new NotSupportedException();
        }
    }
}
