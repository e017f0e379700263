/*
 * Defines the executor types that the AUL device rules run. executeEvents picks executors by these
 * types, and ReadRules recreates them through their (Script, IRules) constructor, so every class
 * keeps that signature even when it adds nothing else. The base class gives each executor a target
 * that reads the device from the inputs under the key "AULInGame". The damage and hit variants add
 * a player target read under "GameSet", which matches the keys the rules put into each inputs
 * dictionary.
 */
using BaseExtentionLibrary;
using GALMEZO.Core.Scripts;
using System.Collections.Generic;

namespace GALMEZO.Core.Devices
{
    public abstract class CustomAULInGameEventExecutor : CustomEventExecutor
    {
        public CustomAULInGameEventExecutor(Script game, IRules rules) : base(game, rules)
        {
            // Every executor derived from this class has IsAul set before its own constructor body
            // runs.
            IsAul = true;
        }

        protected override void initialize()
        {
            try
            {
                // The base targets are built first, so the device target comes after them and
                // derived classes append after it.
                base.initialize();

                // The cast uses as, so a value of another type gives a null device instead of an
                // exception.
                targets = targets.Add(new AULInGameTarget(game, (Dictionary<string, dynamic> i) => i[nameof(AULInGame)] as AULInGame));
            }
            catch { this.LogMethod(); throw; }
        }
    }

    public sealed class AULInGameCountdownStartedEventExecutor : CustomAULInGameEventExecutor
    {
        public AULInGameCountdownStartedEventExecutor(Script game, IRules rules) : base(game, rules) { }
    }
    
    public sealed class AULInGameCountdownFinishedEventExecutor : CustomAULInGameEventExecutor
    {
        public AULInGameCountdownFinishedEventExecutor(Script game, IRules rules) : base(game, rules) { }
    }

    public sealed class AULInGameStartedEventExecutor : CustomAULInGameEventExecutor
    {
        public AULInGameStartedEventExecutor(Script game, IRules rules) : base(game, rules) { }
    }

    public sealed class AULInGameFinishedEventExecutor : CustomAULInGameEventExecutor
    {
        public AULInGameFinishedEventExecutor(Script game, IRules rules) : base(game, rules) { }
    }
    
    public sealed class AULInGameRoundStartedEventExecutor : CustomAULInGameEventExecutor
    {
        public AULInGameRoundStartedEventExecutor(Script game, IRules rules) : base(game, rules) { }
    }

    public sealed class AULInGameRoundFinishedEventExecutor : CustomAULInGameEventExecutor
    {
        public AULInGameRoundFinishedEventExecutor(Script game, IRules rules) : base(game, rules) { }
    }
    
    /// <summary>
    /// Base for executors whose inputs also name the player involved; onGetDamage and onDestroyed
    /// may pass a null player here.
    /// </summary>
    public abstract class CustomAULInGameDamagedOrSuccessHitEventExecutor : CustomAULInGameEventExecutor
    {
        public CustomAULInGameDamagedOrSuccessHitEventExecutor(Script game, IRules rules) : base(game, rules) { }
        
        protected override void initialize()
        {
            try
            {
                base.initialize();

                // The player target reads the GameSet entry, so when no player was resolved the
                // lambda returns null.
                targets = targets.Add(new PlayerTarget(game, (Dictionary<string, dynamic> i) => i[nameof(GameSet)] as GameSet));
            }
            catch { this.LogMethod(); throw; }
        }
    }

    public sealed class AULInGameDamagedByEnemyEventExecutor : CustomAULInGameDamagedOrSuccessHitEventExecutor
    {
        public AULInGameDamagedByEnemyEventExecutor(Script game, IRules rules) : base(game, rules) { }
    }
    
    public sealed class AULInGameDamagedByTeamMateEventExecutor : CustomAULInGameDamagedOrSuccessHitEventExecutor
    {
        public AULInGameDamagedByTeamMateEventExecutor(Script game, IRules rules) : base(game, rules) { }
    }
    
    public sealed class AULInGameGetDamageExecutor : CustomAULInGameDamagedOrSuccessHitEventExecutor
    {
        public AULInGameGetDamageExecutor(Script game, IRules rules) : base(game, rules) { }
    }
    
    public sealed class AULInGameDestroyedExecutor : CustomAULInGameDamagedOrSuccessHitEventExecutor
    {
        public AULInGameDestroyedExecutor(Script game, IRules rules) : base(game, rules) { }
    }
    
    public sealed class AULInGameSuccessHitToEnemyEventExecutor : CustomAULInGameDamagedOrSuccessHitEventExecutor
    {
        public AULInGameSuccessHitToEnemyEventExecutor(Script game, IRules rules) : base(game, rules) { }
    }
}
