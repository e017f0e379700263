using GALMEZO.Core.Commands;
using GALMEZO.Core.Devices;

namespace GALMEZO.Core.Scripts
{
    /// <summary>
    /// Все события которые связаны с дополнительным устройством
    /// </summary>
    public abstract class PlayerWithAulEventExecutor: PlayerEventExecutor
    {
        public PlayerWithAulEventExecutor(Script game, IRules rules) : base(game, rules)
        {
        }

        /// <summary>
        /// Appends the AULInGame target after the player target added by the base.
        /// </summary>
        protected override void initialize()
        {
            try
            {
                base.initialize();
                // A value under "aulInGame" that is not an AULInGame resolves to null through as.
                targets = targets.Add(new AULInGameTarget(game, (i) => i["aulInGame"] as AULInGame));
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }
    }

    /// <summary>
    /// Попадание в доп.устройство — Событие, происходящее при попадании игрока в дополнительное устройство
    /// </summary>
    public sealed class PlayerHitAulEventExecutor : PlayerWithAulEventExecutor
    {
        /// <summary>
        /// Hit and destroy events expose the same targets, player then AULInGame, and differ only
        /// by type.
        /// </summary>
        public PlayerHitAulEventExecutor(Script game, IRules rules) : base(game, rules) { }
    }

    /// <summary>
    /// Разрушение доп.устройства — Событие, происходящее при разрушении игроком дополнительного устройства
    /// </summary>
    public sealed class PlayerDestroyAulEventExecutor : PlayerWithAulEventExecutor
    {
        public PlayerDestroyAulEventExecutor(Script game, IRules rules) : base(game, rules) { }
    }
}
