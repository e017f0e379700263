/*
 * Turns script and device values into what WPF bindings display: enums become localized resource
 * strings or percentage text, health points become an integer, team targets become names, and the
 * binding system's disconnected-item placeholder becomes null. Every converter works one way only,
 * because each ConvertBack throws NotImplementedException, so bindings must be one-way. Several
 * classes expose one shared instance through a static property that creates it on first read, so
 * code can call Convert directly. ConstantTeamTargetToStringConverter uses TargetToNameConverter's
 * shared instance in this way. Values are read with `as` casts, so in the enum converters a value
 * of another type is not an invalid-cast error; it falls to the empty-string or fallback branch.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using GALMEZO.Core;
using GALMEZO.Core.Commands;
using static GALMEZO.Core.AUL;
using static GALMEZO.Core.Commands.EventsCommand;
using GALMEZO.Core.Devices;
using GALMEZO.Core.Scripts;

namespace GALMEZO.Views.Controls.Converters
{
    /// <summary>
    /// Maps a Team.HealthPoints value to the number Extentions.GetHealthPoints returns for it.
    /// </summary>
    [ValueConversion(typeof(Team.HealthPoints), typeof(Int32))]
    public class HealthPointsToIntConverter : IValueConverter
    {
        private static HealthPointsToIntConverter _Converter;

        /// <summary>
        /// Creates the instance on the first read and returns that same instance afterwards, so
        /// code-behind can call Convert without building a converter.
        /// </summary>
        public static HealthPointsToIntConverter Converter {
            get {
                if (_Converter == null)  {
                    _Converter = new HealthPointsToIntConverter();
                }
                return _Converter;
            }
        }

        #region IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A boxed HealthPoints unboxes here. Null or any other type gives a null nullable,
            // which falls back to hp1 on the next line; for example, a null binding value is shown
            // as the hp1 amount.
            var hp = value as Team.HealthPoints?;
            return Extentions.GetHealthPoints(hp == null ? Team.HealthPoints.hp1 : hp.Value); 
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    /// <summary>
    /// Displays a team-valued target: a concrete Team shows its own Name, and anything else is
    /// named through TargetToNameConverter.
    /// </summary>
    [ValueConversion(typeof(ConstNullableValueTarget<Core.Scripts.Team>), typeof(string))]
    public class ConstantTeamTargetToStringConverter : IValueConverter
    {

        #region Static

        private static ConstantTeamTargetToStringConverter _converter;
        public static ConstantTeamTargetToStringConverter converter
        {
            get
            {
                if (_converter == null)
                {
                    _converter = new ConstantTeamTargetToStringConverter();
                }
                return _converter;
            }
        }

        #endregion

        #region IValueConverter 

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // If value is a Team with a non-null Name, that name is the result. Otherwise value is
            // cast to TeamTarget and passed with the "full" parameter, so the whole parent chain
            // is joined with dots. A value that is neither becomes null there, which
            // TargetToNameConverter turns into an empty string. targetType and culture are passed
            // as null because that Convert does not read them.
            return (value as Core.Scripts.Team)?.Name ??
                TargetToNameConverter.Converter.Convert(value as TeamTarget, null, "full", null);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion

    }

    /// <summary>
    /// Replaces BindingOperations.DisconnectedSource with null. WPF puts that sentinel in a
    /// DataContext whose item container has been detached from its collection, so bindings see null
    /// instead of the placeholder object. Any other value passes through unchanged.
    /// </summary>
    public class DisconnectedItemIgnoreConverter : IValueConverter
    {
        #region Static

        private static DisconnectedItemIgnoreConverter _Converter;

        public static DisconnectedItemIgnoreConverter Converter
        {
            get
            {
                if (_Converter == null)
                {
                    _Converter = new DisconnectedItemIgnoreConverter();
                }
                return _Converter;
            }
        }

        #endregion

        #region IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return BindingOperations.DisconnectedSource != value ? value : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    [ValueConversion(typeof(EventsCommand.Zone), typeof(string))]
    public class ZoneConverter : IValueConverter
    {
        #region IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // `as` on a nullable enum gives null for null or non-Zone input, so those skip the
            // switch and return the empty string, as does a Zone with no case.
            var zone = value as EventsCommand.Zone?;
            if(zone != null)
            {
                switch(zone)
                {
                    case EventsCommand.Zone.Back: return Properties.Resources.dialogTeamZoneBack;
                    case EventsCommand.Zone.Left: return Properties.Resources.dialogTeamZoneLeft;
                    case EventsCommand.Zone.Right: return Properties.Resources.dialogTeamZoneRight;
                    case EventsCommand.Zone.Blaster: return Properties.Resources.dialogTeamZoneBlaster;
                }
            }

            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    [ValueConversion(typeof(GameSet.PlayerState), typeof(string))]
    public class PlyerStateConverter : IValueConverter
    {
        #region IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Normal and Death have text. Any other PlayerState, null, or a non-PlayerState
            // value gives an empty string.
            var state = value as GameSet.PlayerState?;
            if(state != null)
            {
                switch(state)
                {
                    case GameSet.PlayerState.Normal: return Properties.Resources.player_State_Normal;
                    case GameSet.PlayerState.Death: return Properties.Resources.player_State_Death;
                }
            }

            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    [ValueConversion(typeof(InputState), typeof(string))]
    public class AULInputStateConverter : IValueConverter
    {
        private static AULInputStateConverter _Converter;
        public static AULInputStateConverter Converter
        {
            get
            {
                if (_Converter == null)
                {
                    _Converter = new AULInputStateConverter();
                }
                return _Converter;
            }
        }

        #region IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // InputState comes from AUL through the static using. Low and High map to localized
            // text, and everything else maps to an empty string.
            InputState? state = value as InputState?;
            if (state != null)
            {
                switch (state)
                {
                    case InputState.Low: return Properties.Resources.aul_InputState_Low;
                    case InputState.High: return Properties.Resources.aul_InputState_High;
                }
            }

            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }

    [ValueConversion(typeof(Inputs), typeof(string))]
    public class AULInputsConverter : IValueConverter
    {
        private static AULInputsConverter _Converter;
        public static AULInputsConverter Converter
        {
            get
            {
                if (_Converter == null)
                {
                    _Converter = new AULInputsConverter();
                }
                return _Converter;
            }
        }

        #region IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Same pattern for Inputs: First and Second have localized text, and anything else
            // yields an empty string.
            Inputs? inputs = value as Inputs?;
            if (inputs != null)
            {
                switch (inputs)
                {
                    case Inputs.First: return Properties.Resources.aul_Inputs_First;
                    case Inputs.Second: return Properties.Resources.aul_Inputs_Second;
                }
            }

            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }

    [ValueConversion(typeof(IrPower), typeof(string))]
    public class IrPowerConverter : IValueConverter
    {
        #region IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // IrPower values are shown as fixed, non-localized percentages; for example, power35
            // becomes "35%". An unlisted value, null, or another type gives string.Empty.
            IrPower? ir = value as IrPower?;
            if (ir != null)
            {
                switch (ir)
                {
                    case IrPower.power5: return "5%";
                    case IrPower.power10: return "10%";
                    case IrPower.power15: return "15%";
                    case IrPower.power25: return "25%";
                    case IrPower.power35: return "35%";
                    case IrPower.power50: return "50%";
                    case IrPower.power70: return "70%";
                    case IrPower.power100: return "100%";
                }
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    [ValueConversion(typeof(SoundVolume), typeof(string))]
    public class SoundVolumeConverter : IValueConverter
    {
        #region IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // GetValueOrDefault turns null or a non-SoundVolume value into the enum's zero value,
            // so those show the switched-off text just like a real zero.
            var soundVolume = (value as SoundVolume?).GetValueOrDefault();
            // The enum is compared with the literal 0, which C# allows without a cast. Zero
            // selects the switch-off resource instead of a percentage.
            if(soundVolume == 0)
            {
                return Properties.Resources.switchOffPart;
            }
            else
            {
                // Starts at 0, so a non-zero value with no case below is shown as "0%".
                byte val = 0;
                // Each level maps to a fixed displayed percentage taken only from this table; for
                // example, soundVolume20 gives val 25 and "25%", and soundVolume90 gives 150 and
                // "150%". A byte holds the largest entry, 200.
                switch (soundVolume)
                {
                    case SoundVolume.soundVolume10: val = 10; break;
                    case SoundVolume.soundVolume20: val = 25; break;
                    case SoundVolume.soundVolume30: val = 35; break;
                    case SoundVolume.soundVolume40: val = 50; break;
                    case SoundVolume.soundVolume50: val = 60; break;
                    case SoundVolume.soundVolume60: val = 75; break;
                    case SoundVolume.soundVolume70: val = 85; break;
                    case SoundVolume.soundVolume80: val = 100; break;
                    case SoundVolume.soundVolume90: val = 150; break;
                    case SoundVolume.soundVolume100: val = 200; break;
                }

                return string.Format("{0}%", (val));
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion

    }
}
