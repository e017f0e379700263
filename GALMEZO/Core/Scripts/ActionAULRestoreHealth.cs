/*
 * Restores health on the AUL device that the action's target resolves to, using the amount held in
 * an optional integer parameter.
 */
using BaseExtentionLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GALMEZO.Core.Scripts
{
    class ActionAULRestoreHealth : ActionAULCustom
    {
        public ActionAULRestoreHealth(CustomEventExecutor eventExecutor) : base(eventExecutor)
        {
        }
        public ParameterInteger paramValue =>
            parameters["paramValue"] as ParameterInteger;

        protected override void initializeParams()
        {
            try
            {
                parameters.Add("paramValue", new ParameterInteger(this, false) { paramValue = 0 });
            }
            catch { xLog.LogMethod(this); throw; }
        }
        protected override Task executeActionAsync(Dictionary<string, object> inputs, System.Threading.CancellationToken cancellationToken)
        {
            try
            {
                // A disabled parameter counts as 0, and Math.Max turns negatives into 0 before the
                // UInt32 cast, so -5 becomes 0 and 7 stays 7.
                aulInGame(inputs).RestoreHealth((UInt32)Math.Max(0, paramValue.isEnabled ? paramValue.paramValue : 0));
                // The device call is synchronous, so an already completed task is returned.
                return Task.FromResult(false);
            }
            catch { xLog.LogMethod(this); throw; }
        }
    }
}
