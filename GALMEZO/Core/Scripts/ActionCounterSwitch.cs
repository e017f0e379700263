/*
 * Toggles the state of the counter chosen by its single counter parameter through switchState. No
 * device target is needed.
 */
using BaseExtentionLibrary;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
namespace GALMEZO.Core.Scripts
{
    public class ActionCounterSwitch : ActionNoTargetCustom
    {
        public ParameterCounter paramCounter => parameters["paramCounter"] as ParameterCounter;
        public ActionCounterSwitch(CustomEventExecutor eventExecutor) : base(eventExecutor)
        {
        }
        protected override void initializeParams()
        {
            try
            {
                parameters.Add("paramCounter", new ParameterCounter(this, true));
            }
            catch { xLog.LogMethod(this); throw; }
        }

        protected async override Task executeActionAsync(Dictionary<string, object> inputs, System.Threading.CancellationToken cancellationToken)
        {
            try
            {
                // Task.Run runs the toggle off the caller's thread. The token can only keep the
                // delegate from starting; a started toggle is never interrupted.
                await Task.Run(() =>
                {
                    paramCounter.paramValue.switchState();
                }, cancellationToken);
            }
            catch { xLog.LogMethod(this); throw; }
        }
    }
}
