using GALMEZO.Core.Commands;
using GALMEZO.Core.Devices;
using System.Collections.Immutable;

namespace GALMEZO.Core.Scripts
{
    /// <summary>
    /// Все события которые связаны с действиями игрока
    /// </summary>
    public abstract class PlayerEventExecutor : CustomEventExecutor
    {
        public PlayerEventExecutor(Script game, IRules rules) : base(game, rules)
        {
        }
        /// <summary>
        /// Every player event starts with the player target, since subclasses call
        /// base.initialize() before adding their own.
        /// </summary>
        protected override void initialize()
        {
            try
            {
                base.initialize();
                // A value under "player" that is not a GameSet resolves to null through as.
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
    /// Все события которые связаны с определённой позиции в игре
    /// </summary>
    public abstract class PlayerWithRivalEventExecutor : PlayerEventExecutor
    {
        public PlayerWithRivalEventExecutor(Script game, IRules rules) : base(game, rules)
        {
        }
        /// <summary>
        /// Target order here is player, then rival.
        /// </summary>
        protected override void initialize()
        {
            try
            {
                base.initialize();
                targets = targets.Add(new RivalTarget(game, (i) => i["rival"] as GameSet));
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }
    }
    /// <summary>
    /// Все события которые связаны с определённой позиции и зоны в игре
    /// </summary>
    public abstract class PlayerWithRivalAndZoneEventExecutor : PlayerWithRivalEventExecutor
    {
        public PlayerWithRivalAndZoneEventExecutor(Script game, IRules rules) : base(game, rules)
        {
        }
        /// <summary>
        /// Target order for damage and hit events is player, rival, zone, because each level
        /// appends after its base.
        /// </summary>
        protected override void initialize()
        {
            try
            {
                base.initialize();
                // Unlike the other selectors this is a direct cast, not as: a value under "zone"
                // of another type throws InvalidCastException when the selector runs, instead of
                // yielding null.
                targets = targets.Add(new ZoneTarget(game, (i) => (EventsCommand.Zone)i["zone"]));
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }
    }
    /// <summary>
    /// Восстановление Здоровья — Событие, происходящее при восстановлении здоровья игроком
    /// </summary>
    public sealed class PlayerRevivalEventExecutor : PlayerEventExecutor 
    {
        public PlayerRevivalEventExecutor(Script game, IRules rules) : base(game, rules) {}
    }
    /// <summary>
    /// Стрельба — Событие, происходящее при выстреле игрока
    /// </summary>
    public sealed class PlayerShotEventExecutor : PlayerEventExecutor
    {
        public PlayerShotEventExecutor(Script game, IRules rules) : base(game, rules) { }
    }
    /// <summary>
    /// Exposes only the player target.
    /// </summary>
    public sealed class PlayerRatingChangedEventExecutor : PlayerEventExecutor
    {
        public PlayerRatingChangedEventExecutor(Script game, IRules rules) : base(game, rules) { }
    }
    /// <summary>
    /// Получение урона противника — Событие, происходящее при получении урона игроком
    /// </summary>
    public sealed class PlayerDamagedEventExecutor : PlayerWithRivalAndZoneEventExecutor
    {
        public PlayerDamagedEventExecutor(Script game, IRules rules) : base(game, rules) { }
    }
    /// <summary>
    /// Попадание в противника — Событие, происходящее при попадании в другого игрока
    /// </summary>
    public sealed class PlayerHitEventExecutor : PlayerWithRivalAndZoneEventExecutor
    {
        public PlayerHitEventExecutor(Script game, IRules rules) : base(game, rules) { }
    }
    /// <summary>
    /// Смерть — Событие, происходящее при смерти игрока
    /// </summary>
    public sealed class PlayerDiedEventExecutor : PlayerWithRivalEventExecutor
    {
        /// <summary>
        /// Death and kill events carry player and rival but no zone.
        /// </summary>
        public PlayerDiedEventExecutor(Script game, IRules rules) : base(game, rules) { }
    }
    /// <summary>
    /// Убийство — Событие, происходящее при убийстве другого игрока
    /// </summary>
    public sealed class PlayerKillEventExecutor : PlayerWithRivalEventExecutor
    {
        public PlayerKillEventExecutor(Script game, IRules rules) : base(game, rules) { }
    }
}
