    /*
     * Sealed executor for counter value changes that adds nothing of its own and gets its counter
     * target from its base.
     */
    namespace GALMEZO.Core.Devices
    {
        using Scripts;

        public sealed class AULInGameCounterValueChangedEventExecutor : CustomAULInGameCounterEventExecutor
        {
            public AULInGameCounterValueChangedEventExecutor(Script game, IRules rules) : base(game, rules) { }
        }
    }
