    /*
     * Sealed executor for a successful hit on a team mate; all its behaviour comes from its base
     * class.
     */
    namespace GALMEZO.Core.Devices
    {
        using Scripts;
        using BaseExtentionLibrary;

        public sealed class AULInGameSuccessHitToTeamMateEventExecutor : CustomAULInGameDamagedOrSuccessHitEventExecutor
        {
            public AULInGameSuccessHitToTeamMateEventExecutor(Script game, IRules rules) : base(game, rules) { }
        }
    }
