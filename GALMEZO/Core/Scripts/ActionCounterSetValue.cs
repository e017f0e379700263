/*
 * Sets the counter chosen by one parameter to the integer held in another parameter. The action
 * derives from ActionNoTargetCustom and works without a device target.
 */
using BaseExtentionLibrary;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
namespace GALMEZO.Core.Scripts
{
    public class ActionCounterSetValue : ActionNoTargetCustom
    {
        public ParameterCounter paramCounter => parameters["paramCounter"] as ParameterCounter;
        public ParameterInteger paramValue => parameters["paramValue"] as ParameterInteger;

        public ActionCounterSetValue(CustomEventExecutor eventExecutor) : base(eventExecutor)
        {
        }
        protected override void initializeParams()
        {
            try
            {
                parameters.Add("paramCounter", new ParameterCounter(this, true));
                // The default is 0; the value is read when the action executes, not when it is
                // configured.
                parameters.Add("paramValue", new ParameterInteger(this, true) { paramValue = 0 });
            }
            catch { xLog.LogMethod(this); throw; }
        }

        protected async override Task executeActionAsync(Dictionary<string, object> inputs, System.Threading.CancellationToken cancellationToken)
        {
            try
            {
                // The set call runs through Task.Run. The token is checked only before the
                // delegate starts, and the task finishes when set returns.
                await Task.Run(() =>
                {
                    paramCounter.paramValue.set(paramValue.paramValue);
                }, cancellationToken);
            }
            catch { xLog.LogMethod(this); throw; }
        }
    }
}
