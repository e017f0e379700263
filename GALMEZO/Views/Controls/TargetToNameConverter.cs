/*
 * Builds display names for script targets. Each known target kind maps to a localized resource
 * string. With the "full" parameter, the names of the target and all its parent targets are joined
 * with dots, outermost parent first. A shared instance is created on the first read of Converter
 * so other converters can call it directly, as the team target converter does. Conversion is one
 * way only, because ConvertBack throws.
 */
using GALMEZO.Core.Scripts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace GALMEZO.Views.Controls
{
    public class TargetToNameConverter : IValueConverter
    {
        #region Static

        private static TargetToNameConverter _Converter;
        public static TargetToNameConverter Converter {
            get {
                if (_Converter == null) {
                    _Converter = new TargetToNameConverter();
                }
                return _Converter;
            }
        }

        #endregion

        #region IValueConverter

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null or any value that is not an ITarget gives an empty string rather than null.
            if (value == null || !(value is ITarget)) return string.Empty;
            var target = value as ITarget;
            // Only a parameter whose string form is exactly "full" (case-sensitive) turns on the
            // parent walk. A null or any other parameter gives only the target's own name.
            bool needFull = parameter == null ? false : parameter.ToString().Equals("full");
            var names = new List<string>();
            // The do-while always records the starting target, then follows parentTarget only when
            // needFull is set. Inserting at index 0 puts each parent before its child: a target A
            // whose parent is B, whose parent is C, yields the list [C, B, A] and the text "C.B.A"
            // in terms of their names.
            do {
                names.Insert(0, getName(target));
                target = target.parentTarget;
            } while (target != null && needFull);
            // string.Join writes a null entry as an empty string, so a target kind that getName
            // does not know leaves an empty segment, as in "C..A".
            return string.Join(".", names);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion

        /// <summary>
        /// Returns the localized name from the first type test that matches, or null when none
        /// does. The `is` checks also match subclasses, so when one target type derives from
        /// another listed type, the earlier branch wins. RandomTarget&lt;&gt; and
        /// SelectedByTagTarget&lt;&gt; are matched by their generic type definition, so any type
        /// argument counts.
        /// </summary>
        protected string getName(ITarget value)
        {
            if (value is PlayerTarget) {
                return Properties.Resources.scripts_Target_Player;
            }
            else if (value is RivalTarget) {
                return Properties.Resources.scripts_Target_Rival;
            }
            else if (value is LeaderTarget) {
                return Properties.Resources.scripts_Target_Leader;
            }
            else if (value is PreviousLeaderTarget) {
                return Properties.Resources.scripts_Target_PreviousLeader;
            }
            else if (value is ZoneTarget) {
                return Properties.Resources.scripts_Target_Zone;
            }
            else if (value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(RandomTarget<>)) {
                return Properties.Resources.scripts_Target_Random;
            }
            else if (value is PlayersTarget) {
                return Properties.Resources.scripts_Target_Players;
            }
            else if (value is TeamTarget) {
                return Properties.Resources.scripts_Target_Team;
            }
            else if (value is LeaderTeamTarget) {
                return Properties.Resources.scripts_Target_Leader_Team;
            }
            else if (value is TeamsTarget) {
                return Properties.Resources.scripts_Target_Teams;
            }
            else if (value is GameTarget) {
                return Properties.Resources.scripts_Target_Game;
            }
            else if (value is NumericTarget) {
                return Properties.Resources.scripts_Target_Count;
            }
            else if (value is AliveCountTarget) {
                return Properties.Resources.scripts_Target_AliveCount;
            }
            else if (value is PlayerStateTarget) {
                return Properties.Resources.scripts_Target_PlayerState;
            }
            else if (value is AULInGameInputTarget) {
                return Properties.Resources.aul_Target_Input;
            }
            else if (value is AULInGameInputStateTarget) {
                return Properties.Resources.aul_Target_InputState;
            }
            else if (value is AULInGameTarget) {
                return Properties.Resources.aul_Target_Aul;
            }
            else if (value is HealthTarget) {
                return Properties.Resources.scripts_Target_Health;
            }
            else if (value is TagTarget) {
                return Properties.Resources.scripts_Target_Tag;
            }
            else if (value is CounterTarget) {
                return Properties.Resources.scripts_Target_Counter;
            }
            else if (value is ValueOfCounterTarget) {
                return Properties.Resources.scripts_Target_CounterValue;
            }
            else if (value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(SelectedByTagTarget<>)) {
                return Properties.Resources.scripts_Target_SelectedByTag;
            }
            return null;
        }
    }
}
