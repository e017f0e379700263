    /*
     * Sealed executor for a made shot that adds no targets and relies wholly on its base.
     */
    namespace GALMEZO.Core.Devices
    {
        using Scripts;

        public sealed class AULInGameMadeShotEventExecutor : CustomAULInGameEventExecutor
        {
            public AULInGameMadeShotEventExecutor(Script game, IRules rules) : base(game, rules) { }
        }
    }
