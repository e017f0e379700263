/*
 * Builds a chain of child targets over an AULInGame unit, each created lazily. Each property wraps
 * this target's resolve function and reads one member. Evaluating a child with a parameter
 * dictionary first resolves the unit, then reads its health, tag or team, or its team's script. A
 * null unit gives a null result through the ?. operator.
 */
using System;
using System.Collections.Generic;
using GALMEZO.Core.Devices;

namespace GALMEZO.Core.Scripts
{
    public abstract class CustomAULInGameTarget: Target<AULInGame>
    {
        /// <summary>
        /// These are cached children. Each is created on first access, and the same instance is
        /// returned afterwards, so anything holding a child keeps the same object.
        /// </summary>
        HealthTarget _health;
        TagTarget    _tag;
        TeamTarget   _team;
        GameTarget   _game;

        public CustomAULInGameTarget(ITarget parent, Func<Dictionary<string, object>, AULInGame> resolve): base(parent, resolve) { }
        public CustomAULInGameTarget(Script game, Func<Dictionary<string, object>, AULInGame> resolve): base(game, resolve){ }

        
        public HealthTarget health {
            get {
                if (_health == null)
                    _health = new HealthTarget(this, (i) => resolve(i)?.Health);
                return _health;
            }

        }
        public TagTarget tag {
            get {
                if (_tag == null)
                    _tag = new TagTarget(this, (i) => resolve(i)?.Tag);
                return _tag;
            }

        }
        public TeamTarget team {
            get {
                if (_team == null)
                    _team = new TeamTarget(this, (i) => resolve(i)?.Team);
                return _team;
            }

        }
        public GameTarget game {
            get {
                // The game is reached through the unit's team rather than through the unit itself.
                if (_game == null)
                    _game = new GameTarget(this, (i) => resolve(i)?.Team.script);
                return _game;
            }

        }
    }

    public sealed class HealthTarget : Target<double?>
    {
        public HealthTarget(ITarget parent, Func<Dictionary<string, object>, double?> resolve) : base(parent, resolve) { }
        public HealthTarget(Script game, Func<Dictionary<string, object>, double?> resolve) : base(game, resolve) { }
    }

    public sealed class AULInGameTarget : CustomAULInGameTarget
    {
        public AULInGameTarget(ITarget parent, Func<Dictionary<string, object>, AULInGame> resolve): base(parent, resolve) { }
        public AULInGameTarget(Script game, Func<Dictionary<string, object>, AULInGame> resolve): base(game, resolve){ }
    }
}
