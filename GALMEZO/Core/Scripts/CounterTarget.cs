/*
 * Exposes a Counter device as a target. Its Value child resolves the counter first and then reads
 * its numeric value, giving null when the counter resolves to null. The child is built on first
 * access and cached. CounterTarget and ValueOfCounterTarget are sealed leaves that add only
 * constructors: one takes a parent target, the other takes the script directly.
 */
using GALMEZO.Core.Devices;
using System;
using System.Collections.Generic;

namespace GALMEZO.Core.Scripts
{
    public abstract class CustomCounterTarget : Target<Counter>
    {
        private ValueOfCounterTarget _value;

        public CustomCounterTarget(ITarget parent, Func<Dictionary<string, object>, Counter> resolve): base(parent, resolve) { }
        public CustomCounterTarget(Script game, Func<Dictionary<string, object>, Counter> resolve): base(game, resolve){ }
        
        public ValueOfCounterTarget Value
        {
            get {
                if (_value == null)
                    _value = new ValueOfCounterTarget(this, (i) => resolve(i)?.Value);
                return _value;
            }
        }
    }

    public sealed class CounterTarget : CustomCounterTarget
    {
        public CounterTarget(ITarget parent, Func<Dictionary<string, object>, Counter> resolve): base(parent, resolve) { }
        public CounterTarget(Script game, Func<Dictionary<string, object>, Counter> resolve): base(game, resolve){ }
    }

    public sealed class ValueOfCounterTarget : Target<double?>
    {
        public ValueOfCounterTarget(ITarget parent, Func<Dictionary<string, object>, double?> resolve): base(parent, resolve) { }
        public ValueOfCounterTarget(Script game, Func<Dictionary<string, object>, double?> resolve): base(game, resolve){ }
    }

}
