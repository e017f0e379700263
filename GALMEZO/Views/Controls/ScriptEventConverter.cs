/*
 * A one-way converter that names a script event by testing the runtime type of a
 * CustomEventExecutor instance. Each type test returns a localized resource string. Several AUL
 * in-game executor types share a label with their general counterparts.
 */
using GALMEZO.Core.Devices;
using GALMEZO.Core.Scripts;
using System;
using System.Windows.Data;

namespace GALMEZO.Views.Controls
{
    [ValueConversion(typeof(CustomEventExecutor), typeof(string))]
    public class ScriptEventConverter : IValueConverter
    {
        /// <summary>
        /// Created on first access and shared; the converter keeps no state.
        /// </summary>
        private static ScriptEventConverter _Converter;
        public static ScriptEventConverter Converter
        {
            get
            {
                if (_Converter == null)
                {
                    _Converter = new ScriptEventConverter();
                }
                return _Converter;
            }
        }

        /// <summary>
        /// The checks run top to bottom and the first match wins. If one executor type derives from
        /// another, the earlier check decides its label. A null value matches no type test.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //Body Revival
            if (value is PlayerRevivalEventExecutor)
            {
                // The player events are tested first, each with a distinct script_event_ key.
                return Properties.Resources.script_event_PlayerRevival;
            }
            //Shot
            if (value is PlayerShotEventExecutor)
            {
                return Properties.Resources.script_event_PlayerShot;
            }
            //Rating change
            if (value is PlayerRatingChangedEventExecutor)
            {
                return Properties.Resources.script_event_PlayerRatingChanged;
            }
            //Damage
            if (value is PlayerDamagedEventExecutor)
            {
                return Properties.Resources.script_event_PlayerDamaged;
            }
            //Hit by opponent
            if (value is PlayerHitEventExecutor)
            {
                return Properties.Resources.script_event_PlayerHit;
            }
            //Death
            if (value is PlayerDiedEventExecutor)
            {
                return Properties.Resources.script_event_PlayerDied;
            }
            //Kill
            if (value is PlayerKillEventExecutor)
            {
                return Properties.Resources.script_event_PlayerKill;
            }
            //Start of the countdown
            if ((value is CountdownStartedEventExecutor) || (value is AULInGameCountdownStartedEventExecutor))
            {
                // The countdown, game and round checks accept either the general executor or its
                // AUL in-game variant and return the same string for both.
                return Properties.Resources.script_event_CountdownStarted;
            }
            // End of Countdown
            if ((value is CountdownFinishedEventExecutor) || (value is AULInGameCountdownFinishedEventExecutor))
            {
                return Properties.Resources.script_event_CountdownFinished;
            }
            // Start of the game
            if ((value is GameStartedEventExecutor) || (value is AULInGameStartedEventExecutor))
            {
                return Properties.Resources.script_event_GameStarted;
            }
            // End of game
            if ((value is GameFinishedEventExecutor) || (value is AULInGameFinishedEventExecutor))
            {
                return Properties.Resources.script_event_GameFinished;
            }
            //Time is up
            if (value is GameTimeIsUpEventExecutor)
            {
                // Only the general executor is accepted for the time-is-up event, with no AUL
                // variant.
                return Properties.Resources.script_event_GameTimeIsUp;
            }
            // The beginning of the round
            if ((value is GameRoundStartedEventExecutor) || (value is AULInGameRoundStartedEventExecutor))
            {
                return Properties.Resources.script_event_GameRoundStarted;
            }
            // End of round
            if ((value is GameRoundFinishedEventExecutor) || (value is AULInGameRoundFinishedEventExecutor))
            {
                return Properties.Resources.script_event_GameRoundFinished;
            }
            // Change of Leadership
            if (value is GameLeaderChangedEventExecutor)
            {
                return Properties.Resources.script_event_GameLeaderChanged;
            }
            //Added to the team
            if (value is TeamPlayerAddedEventExecutor)
            {
                return Properties.Resources.script_event_TeamPlayerAdded;
            }
            // Dropped from the team
            if (value is TeamPlayerRemovedEventExecutor)
            {
                return Properties.Resources.script_event_TeamPlayerRemoved;
            }
            //Removal from the game
            if (value is PlayerRemovedFromGameEventExecutor)
            {
                return Properties.Resources.script_event_PlayerRemovedFromGame;
            }
            //Adding to the Game
            if (value is PlayerAddedToGameEventExecutor)
            {
                return Properties.Resources.script_event_PlayerAddedToGame;
            }
            //AUL:  An enemy touched the AUL
            if (value is AULInGameDamagedByEnemyEventExecutor)
            {
                // The AUL-specific events use aul_event_ keys and are tested only after all
                // general events.
                return Properties.Resources.aul_event_DamagedByEnemy;
            }
            //AUL:  A team member has touched the AUL
            if (value is AULInGameDamagedByTeamMateEventExecutor)
            {
                return Properties.Resources.aul_event_DamagedByTeamMate;
            }
            //AUL: Received damage from an enemy or teammate
            if (value is AULInGameGetDamageExecutor)
            {
                return Properties.Resources.aul_event_GetDamage;
            }
            //AUL: Destroyed
            if (value is AULInGameDestroyedExecutor)
            {
                return Properties.Resources.aul_event_Destroyed;
            }
            //AUL: Input state changed
            if (value is AULInGameInputStateChangedEventExecutor)
            {
                return Properties.Resources.aul_event_InputStateChanged;
            }
            //AUL: Success hitting the opponent
            if (value is AULInGameSuccessHitToEnemyEventExecutor)
            {
                return Properties.Resources.aul_event_SuccessHitToEnemy;
            }
            //AUL: Success hitting a team member
            if (value is AULInGameSuccessHitToTeamMateEventExecutor)
            {
                return Properties.Resources.aul_event_SuccessHitToTeamMate;
            }
            //AUL: Fired a shot
            if (value is AULInGameMadeShotEventExecutor)
            {
                return Properties.Resources.aul_event_MadeShot;
            }
            //AUL: Player hits AUL
            if (value is PlayerHitAulEventExecutor)
            {
                // The player-to-AUL interactions are labelled from the aul_event_ group even
                // though they are player events.
                return Properties.Resources.aul_event_PlayerHitAul;
            }
            //AUL: Player destroys AUL
            if (value is PlayerDestroyAulEventExecutor)
            {
                return Properties.Resources.aul_event_PlayerDestroyAul;
            }
            //Counter: Changing counter value
            if (value is CounterValueChangedEventExecutor)
            {
                return Properties.Resources.counter_event_ValueChanged;
            }
            //Counter from AUL: Changing counter value
            if (value is AULInGameCounterValueChangedEventExecutor)
            {
                // Both counter executors resolve to the same counter_event_ValueChanged label.
                return Properties.Resources.counter_event_ValueChanged;
            }            

            // Reached for any value not matched above, including null. The binding then receives
            // null instead of a string.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
