/*
 * Base for actions that act on one in-game AUL device. aulInGame resolves the action's target
 * against the event inputs, and targetResultType tells callers that the target must produce an
 * AULInGame.
 */
using BaseExtentionLibrary;
using GALMEZO.Core.Devices;
using System;
using System.Collections.Generic;

namespace GALMEZO.Core.Scripts
{
    abstract class ActionAULCustom:Action
    {
        public ActionAULCustom(CustomEventExecutor eventExecutor) : base(eventExecutor)
        {
        }
        public AULInGame aulInGame(Dictionary<string, object> inputs)
        {
            try
            {
                // If the target is not an AULInGameTarget, the cast yields null and the call
                // throws; the exception is logged and then rethrown.
                return (target as AULInGameTarget).resolve(inputs);
            }
            catch { xLog.LogMethod(this); throw; }
        }

        public override Type targetResultType => typeof(AULInGame);

    }
}
