    /*
     * Abstract base for counter executors: after the generic setup it appends a target reading the
     * "counter" entry, logging and rethrowing any setup failure.
     */
    namespace GALMEZO.Core.Devices
    {
        using Scripts;
        using BaseExtentionLibrary;

        public abstract class CustomAULInGameCounterEventExecutor : CustomAULInGameEventExecutor
        {
            public CustomAULInGameCounterEventExecutor(Script game, IRules rules) : base(game, rules) { }

            protected override void initialize()
            {
                try
                {
                    base.initialize();
                    // The as-cast gives null instead of throwing when the entry is not a Counter.
                    targets = targets.Add(new CounterTarget(game, i => i["counter"] as Counter));
                }
                catch
                {
                    xLog.LogMethod(this, nameof(initialize));
                    throw;
                }
            }
        }
    }
