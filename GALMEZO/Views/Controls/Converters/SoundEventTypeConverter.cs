/*
 * Gives the display name for a sound event type. The value is read as a UInt16 and matched against
 * each Sound.EventType member, and each member maps to its own soundEventType resource string. A
 * number that matches no member throws instead of returning text.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.ComponentModel;
using GALMEZO.Properties;
using GALMEZO.Core.Sounds;

namespace GALMEZO.Views.Controls.Converters
{
    [ValueConversion(typeof(GALMEZO.Core.Sounds.Sound.EventType), typeof(string))]
    public class SoundEventTypeConverter : IValueConverter
    {
        public object Convert(
            object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // The boxed value must unbox to UInt16; a null or a value of another type fails here
            // before the switch.
            UInt16 soundEvent = (UInt16)(value);
            string name = "";

            switch (soundEvent)
            {
                // Each case casts the enum member to UInt16 so it can be compared with the unboxed
                // number.
                case (UInt16)Sound.EventType.NoRadioSignal:
                    name = Resources.soundEventType0;
                    break;

                case (UInt16)Sound.EventType.StartGame:
                    name = Resources.soundEventType1;
                    break;

                case (UInt16)Sound.EventType.FinishGame:
                    name = Resources.soundEventType2;
                    break;

                case (UInt16)Sound.EventType.RevivalPlayer:
                    name = Resources.soundEventType3;
                    break;

                case (UInt16)Sound.EventType.DeathPlayer:
                    name = Resources.soundEventType4;
                    break;

                case (UInt16)Sound.EventType.Shot:
                    name = Resources.soundEventType5;
                    break;

                case (UInt16)Sound.EventType.DamagedPlayer:
                    name = Resources.soundEventType6;
                    break;

                case (UInt16)Sound.EventType.Countdown:
                    name = Resources.soundEventType7;
                    break;

                case (UInt16)Sound.EventType.RoundStart:
                    name = Resources.soundEventType8;
                    break;

                case (UInt16)Sound.EventType.RoundFinish:
                    name = Resources.soundEventType9;
                    break;

                // An unknown number throws InvalidEnumArgumentException, so the binding gets no
                // fallback text.
                default:
                    throw new InvalidEnumArgumentException();
            }

            return name;
        }

        public object ConvertBack(
            object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // One-way only; a display name cannot be turned back into an event type.
            throw new NotImplementedException();
        }
    }
}
