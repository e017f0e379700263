using GALMEZO.Core.Commands;
using GALMEZO.Core.Devices;

namespace GALMEZO.Core.Scripts
{
    /// <summary>
    /// Все события которые связаны с командами в игре
    /// </summary>
    public abstract class TeamEventExecutor : CustomEventExecutor
    {
        public TeamEventExecutor(Script game, IRules rules) : base(game, rules) {}
        /// <summary>
        /// The team target comes first; TeamPlayerEventExecutor appends the player target after it.
        /// </summary>
        protected override void initialize()
        {
            try
            {
                base.initialize();
                // A value under "team" that is not a Team resolves to null through as.
                targets = targets.Add(new TeamTarget(game, (i) => i["team"] as Team));
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }
    }
    /// <summary>
    /// Все события которые связаны с командой и игроком
    /// </summary>
    public abstract class TeamPlayerEventExecutor : TeamEventExecutor
    {
        public TeamPlayerEventExecutor(Script game, IRules rules) : base(game, rules) { }
        /// <summary>
        /// Target order is team, then player, because base.initialize() runs before the Add.
        /// </summary>
        protected override void initialize()
        {
            try
            {
                base.initialize();
                targets = targets.Add(new PlayerTarget(game, (i) => i["player"] as GameSet));
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }
    }
    
    /// <summary>
    /// Игрок был добавлен при подключении — Событие, происходящее при подключении игрока во время игры
    /// </summary>
    public sealed class TeamPlayerAddedEventExecutor : TeamPlayerEventExecutor
    {
        /// <summary>
        /// The four team-player events below share the same targets and differ only by type.
        /// </summary>
        public TeamPlayerAddedEventExecutor(Script game, IRules rules) : base(game, rules) { }
    }

    /// <summary>
    /// Игрок был удален при отключении — Событие, происходящее при отключении игрока во время игры
    /// </summary>
    public sealed class TeamPlayerRemovedEventExecutor : TeamPlayerEventExecutor
    {
        public TeamPlayerRemovedEventExecutor(Script game, IRules rules) : base(game, rules) { }
    }

    /// <summary>
    /// Игрок удалён из игры — Событие, происходящее при удалении игрока из игры
    /// </summary>
    public sealed class PlayerRemovedFromGameEventExecutor : TeamPlayerEventExecutor
    {
        public PlayerRemovedFromGameEventExecutor(Script game, IRules rules) : base(game, rules) { }
    }

    /// <summary>
    /// Игрок добавлен в игру — Событие, происходящее при добавлении игрока в текущую игру
    /// </summary>
    public sealed class PlayerAddedToGameEventExecutor : TeamPlayerEventExecutor
    {
        public PlayerAddedToGameEventExecutor(Script game, IRules rules) : base(game, rules) { }
    }   
}
