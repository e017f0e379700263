/*
 * Declares leaf target types that add nothing but constructors. Each fixes the resolved type,
 * either a nullable double or a nullable AUL input or input state. Each passes its parent target
 * or script, together with the resolve function, to the base. Several of these types share the
 * same value type and differ only in name.
 */
using GALMEZO.Core.Devices;
using System;
using System.Collections.Generic;

namespace GALMEZO.Core.Scripts
{
    public sealed class NumericTarget : Target<double?>
    {
        public NumericTarget(ITarget parent, Func<Dictionary<string, object>, double?> resolve) : base(parent, resolve) { }
        public NumericTarget(Script game, Func<Dictionary<string, object>, double?> resolve) : base(game, resolve) { }
    }
    /// <summary>
    /// CustomPlayersTarget.aliveCount builds this from an integer count, which converts implicitly
    /// to double?.
    /// </summary>
    public sealed class AliveCountTarget : Target<double?>
    {
        public AliveCountTarget(ITarget parent, Func<Dictionary<string, object>, double?> resolve): base(parent, resolve) { }
        public AliveCountTarget(Script game, Func<Dictionary<string, object>, double?> resolve): base(game, resolve){ }
    }

    /// <summary>
    /// Used for both unit tags and team tags, through their tag properties.
    /// </summary>
    public sealed class TagTarget: Target<double?>
    {
        public TagTarget(ITarget parent, Func<Dictionary<string, object>, double?> resolve): base(parent, resolve) { }
        public TagTarget(Script game, Func<Dictionary<string, object>, double?> resolve): base(game, resolve){ }
    }
    public sealed class AULInGameInputTarget: Target<AUL.Inputs?>
    {
        public AULInGameInputTarget(ITarget parent, Func<Dictionary<string, object>, AUL.Inputs?> resolve): base(parent, resolve) { }
        public AULInGameInputTarget(Script game, Func<Dictionary<string, object>, AUL.Inputs?> resolve): base(game, resolve){ }
    }
    public sealed class AULInGameInputStateTarget: Target<AUL.InputState?>
    {
        public AULInGameInputStateTarget(ITarget parent, Func<Dictionary<string, object>, AUL.InputState?> resolve): base(parent, resolve) { }
        public AULInGameInputStateTarget(Script game, Func<Dictionary<string, object>, AUL.InputState?> resolve): base(game, resolve){ }
    }
}
