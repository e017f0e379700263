/*
 * Wraps an enumerable of GameSet entries as a target and adds an aliveCount child computed from
 * the same resolve function. PlayersTarget is the sealed leaf, used for both a game's players and
 * a team's players.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALMEZO.Core.Devices;

namespace GALMEZO.Core.Scripts
{
    public abstract class CustomPlayersTarget: CustomIEnumerableTarget<GameSet>
    {
        private AliveCountTarget _aliveCount;

        public CustomPlayersTarget(ITarget parent, Func<Dictionary<string, object>, IEnumerable<GameSet>> resolve) : base(parent, resolve){ }

        public CustomPlayersTarget(Script game, Func<Dictionary<string, object>, IEnumerable<GameSet>> resolve) : base(game, resolve){ }


        public AliveCountTarget aliveCount
        {
            get
            {
                // Counts only the sets whose playerState is Normal. With three sets, two of them
                // Normal, the result is 2. A null sequence gives null rather than 0.
                if (_aliveCount == null)
                    _aliveCount = new AliveCountTarget(
                        this
                        , (i) => resolve(i)?.Where(g => g.playerState == GameSet.PlayerState.Normal).Count()
                    );
                return _aliveCount;
            }

        }
    }

    public sealed class PlayersTarget : CustomPlayersTarget
    {
        public PlayersTarget(ITarget parent, Func<Dictionary<string, object>, IEnumerable<GameSet>> resolve) : base(parent, resolve) { }
        public PlayersTarget(Script game, Func<Dictionary<string, object>, IEnumerable<GameSet>> resolve) : base(game, resolve) { }
    }


}
