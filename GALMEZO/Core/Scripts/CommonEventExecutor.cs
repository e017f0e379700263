using GALMEZO.Core.Commands;
using GALMEZO.Core.Devices;

namespace GALMEZO.Core.Scripts
{
    /// <summary>
    /// Счёт отсчёта — Событие, происходящее при старте отсчёта на табло
    /// </summary>
    public sealed class CountdownStartedEventExecutor : CustomEventExecutor
    {
        /// <summary>
        /// The countdown, game and round events below add no targets of their own and expose only
        /// what the base executor sets up.
        /// </summary>
        public CountdownStartedEventExecutor(Script game, IRules rules) : base(game, rules) { }
    }

    /// <summary>
    /// Завершен отсчёт — Событие, происходящее при окончании отсчёта на табло
    /// </summary>
    public sealed class CountdownFinishedEventExecutor : CustomEventExecutor
    {
        public CountdownFinishedEventExecutor(Script game, IRules rules) : base(game, rules) { }
    }


    /// <summary>
    /// Игра началась — Событие, происходящее в момент начала игры
    /// </summary>
    public sealed class GameStartedEventExecutor : CustomEventExecutor
    {
        public GameStartedEventExecutor(Script game, IRules rules) : base(game, rules) { }
    }

    /// <summary>
    /// Игра закончилась — Событие, происходящее в момент окончания игры
    /// </summary>
    public sealed class GameFinishedEventExecutor : CustomEventExecutor
    {
        public GameFinishedEventExecutor(Script game, IRules rules) : base(game, rules) { }
    }

    /// <summary>
    /// Время вышло — Событие, происходящее при окончании времени на таймере игры
    /// </summary>
    public sealed class GameTimeIsUpEventExecutor : CustomEventExecutor
    {
        public GameTimeIsUpEventExecutor(Script game, IRules rules) : base(game, rules) { }
    }

    /// <summary>
    /// Раунд начался — Событие, происходящее в момент старта нового раунда
    /// </summary>
    public sealed class GameRoundStartedEventExecutor : CustomEventExecutor
    {
        public GameRoundStartedEventExecutor(Script game, IRules rules) : base(game, rules) { }
    }

    /// <summary>
    /// Раунд закончился — Событие, происходящее в момент окончания какого-либо из раундов
    /// </summary>
    public sealed class GameRoundFinishedEventExecutor : CustomEventExecutor
    {
        public GameRoundFinishedEventExecutor(Script game, IRules rules) : base(game, rules) { }
    }

    /// <summary>
    /// Сменился лидер — Событие, происходящее при смене лидера в текущей игре
    /// </summary>
    public sealed class GameLeaderChangedEventExecutor : CustomEventExecutor
    {
        public GameLeaderChangedEventExecutor(Script game, IRules rules) : base(game, rules) { }

        /// <summary>
        /// Runs the base setup first, then appends two targets: the current leader, then the
        /// previous leader.
        /// </summary>
        protected override void initialize()
        {
            try
            {
                base.initialize();
                // Both selectors use as, so a value under "leader" or "previousLeader" that is not
                // a GameSet resolves to null instead of throwing.
                targets = targets.Add(new LeaderTarget(game, (i) => i["leader"] as GameSet))
                       .Add(new PreviousLeaderTarget(game, (i) => i["previousLeader"] as GameSet));
            }
            catch
            {
                // Logs the failing method, then rethrows with throw; so the original exception and
                // its stack trace still reach the caller.
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }
    }
}
