    /*
     * Input state change executor that keeps the base setup and appends two targets: the input
     * channel cast from the "chanel" entry and the input state cast from the "state" entry.
     */
    using static GALMEZO.Core.AUL;


    namespace GALMEZO.Core.Devices
    {
        using Scripts;
        using BaseExtentionLibrary;

        public sealed class AULInGameInputStateChangedEventExecutor : CustomAULInGameEventExecutor
        {
            public AULInGameInputStateChangedEventExecutor(Script game, IRules rules) : base(game, rules) { }

            protected override void initialize()
            {
                try
                {
                    // Base targets are built first, so the two input targets come after them.
                    base.initialize();

                    targets = targets.Add(new AULInGameInputTarget(game, i => (Inputs)i["chanel"]));
                    targets = targets.Add(new AULInGameInputStateTarget(game, i => (InputState)i["state"]));
                }catch
                {
                    // Failures are logged with this instance and method name, then rethrown so
                    // callers still see them.
                    xLog.LogMethod(this, nameof(initialize));
                    throw;
                }
            }
        }
    }
