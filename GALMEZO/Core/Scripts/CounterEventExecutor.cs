using GALMEZO.Core.Commands;
using GALMEZO.Core.Devices;
using System.Collections.Immutable;

namespace GALMEZO.Core.Scripts
{
    /// <summary>
    /// Все события которые касающиеся счётчиков в игре
    /// </summary>
    public abstract class CounterEventExecutor: CustomEventExecutor
    {
        public CounterEventExecutor(Script game, IRules rules) : base(game, rules)
        {
        }
        /// <summary>
        /// Appends the counter target after whatever the base executor sets up.
        /// </summary>
        protected override void initialize()
        {
            try
            {
                base.initialize();
                // A value under "counter" that is not a Counter resolves to null through as.
                targets = targets.Add(new CounterTarget(game, (i) => i["counter"] as Counter));
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }
    }

    /// <summary>
    /// Значение счётчика изменилось — Событие, происходящее при изменении значения определённого счётчика
    /// </summary>
    public sealed class CounterValueChangedEventExecutor: CounterEventExecutor
    {
        /// <summary>
        /// Exposes only the counter target added by its base.
        /// </summary>
        public CounterValueChangedEventExecutor(Script game, IRules rules) : base(game, rules)
        {
        }
    }
}
