/*
 * A one-way converter that maps each CustomEventExecutor.ActionType value to a localized display
 * string from the application's resources.
 */
using GALMEZO.Core.Scripts;
using System;
using System.Windows.Data;

namespace GALMEZO.Views.Controls
{
    [ValueConversion(typeof(CustomEventExecutor.ActionType), typeof(string))]
    public class ScriptActionTypeConverter : IValueConverter
    {
        /// <summary>
        /// Created on first access and then reused; the converter keeps no state.
        /// </summary>
        private static ScriptActionTypeConverter _Converter;
        public static ScriptActionTypeConverter Converter
        {
            get
            {
                if (_Converter == null)
                {
                    _Converter = new ScriptActionTypeConverter();
                }
                return _Converter;
            }
        }        

        /// <summary>
        /// Unboxes value directly, so the binding must supply an ActionType. The culture argument
        /// is not used; strings come from the Resources class's own lookup. Any action type not
        /// listed here yields an empty string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch ((CustomEventExecutor.ActionType)value)
            {
                case CustomEventExecutor.ActionType.AddRating:
                    // The game-level actions read script_action_ keys whose names match the enum
                    // member.
                    return Properties.Resources.script_action_AddRating;
                case CustomEventExecutor.ActionType.ChangeTeam:
                    return Properties.Resources.script_action_ChangeTeam;
                case CustomEventExecutor.ActionType.FinishGame:
                    return Properties.Resources.script_action_FinishGame;
                case CustomEventExecutor.ActionType.GameSettings:
                    return Properties.Resources.script_action_GameSettings;
                case CustomEventExecutor.ActionType.RestoreGameSettings:
                    return Properties.Resources.script_action_RestoreGameSettings;
                case CustomEventExecutor.ActionType.RestoreTeam:
                    return Properties.Resources.script_action_RestoreTeam;
                case CustomEventExecutor.ActionType.RoundStart:
                    return Properties.Resources.script_action_RoundStart;
                case CustomEventExecutor.ActionType.RoundStop:
                    return Properties.Resources.script_action_RoundStop;
                case CustomEventExecutor.ActionType.StopGame:
                    return Properties.Resources.script_action_StopGame;
                case CustomEventExecutor.ActionType.AulChangeSettings:
                    // From here the keys follow device prefixes, and some differ from the enum
                    // name. For example, AulTryGetDamage reads aul_action_TryBeDamaged, and
                    // PlaySound reads an aul_ key.
                    return Properties.Resources.aul_action_Settings;
                case CustomEventExecutor.ActionType.AulSendIrData:
                    return Properties.Resources.aul_action_SendIrData;
                case CustomEventExecutor.ActionType.AulTryGetDamage:
                    return Properties.Resources.aul_action_TryBeDamaged;
                case CustomEventExecutor.ActionType.AulRestoreHealth:
                    return Properties.Resources.aul_action_RestoreHealth;
                case CustomEventExecutor.ActionType.PlaySound:
                    return Properties.Resources.aul_action_PlaySound;
                case CustomEventExecutor.ActionType.EnergizerSet:
                    // Energizer, tag and counter actions each read their own resource group:
                    // energizer_, itag_ and counter_.
                    return Properties.Resources.energizer_action_SetValue;
                case CustomEventExecutor.ActionType.EnergizerAdd:
                    return Properties.Resources.energizer_action_AddValue;
                case CustomEventExecutor.ActionType.SetTag:
                    return Properties.Resources.itag_action_SetTag;
                case CustomEventExecutor.ActionType.SetTagRandomOrder:
                    return Properties.Resources.itag_action_SetTagRandomOrder;
                case CustomEventExecutor.ActionType.CounterSet:
                    return Properties.Resources.counter_action_SetValue;
                case CustomEventExecutor.ActionType.CounterAdd:
                    return Properties.Resources.counter_action_AddValue;
                case CustomEventExecutor.ActionType.CounterRun:
                    return Properties.Resources.counter_action_Run;
                case CustomEventExecutor.ActionType.CounterStop:
                    return Properties.Resources.counter_action_Stop;
                case CustomEventExecutor.ActionType.CounterSwitch:
                    return Properties.Resources.counter_action_Switch;

                default:
                    return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }  

    }
}
