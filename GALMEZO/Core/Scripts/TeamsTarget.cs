/*
 * Wraps a sequence of Team objects as an enumerable target, the type returned by a game's teams
 * property. The abstract and sealed classes add only constructors, so any further behaviour comes
 * from CustomIEnumerableTarget.
 */
using GALMEZO.Core.Devices;
using System;
using System.Collections.Generic;

namespace GALMEZO.Core.Scripts
{
    public abstract class CustomTeamsTarget : CustomIEnumerableTarget<Team>
    {
        public CustomTeamsTarget(ITarget parent, Func<Dictionary<string, object>, IEnumerable<Team>> resolve): base(parent, resolve) { }
        public CustomTeamsTarget(Script game, Func<Dictionary<string, object>, IEnumerable<Team>> resolve): base(game, resolve){ }
    }

    public sealed class TeamsTarget : CustomTeamsTarget
    {
        public TeamsTarget(ITarget parent, Func<Dictionary<string, object>, IEnumerable<Team>> resolve): base(parent, resolve) { }
        public TeamsTarget(Script game, Func<Dictionary<string, object>, IEnumerable<Team>> resolve): base(game, resolve){ }
    }
}
