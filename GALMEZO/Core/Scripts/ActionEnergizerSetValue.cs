/*
 * Replaces the scale value of the target device with a parameter value when the device is an
 * Energizer, then sends the new count to it.
 */
using BaseExtentionLibrary;
using GALMEZO.Core.Devices;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALMEZO.Core.Scripts
{
    class ActionEnergizerSetValue : ActionAULCustom
    {
        public ActionEnergizerSetValue(CustomEventExecutor eventExecutor) : base(eventExecutor)
        {
        }
        public ParameterInteger paramScaleValue =>
            parameters["paramScaleValue"] as ParameterInteger;

        protected override void initializeParams()
        {
            try
            {
                // The parameter declares minValue 0 and maxValue 10, with 1 as the default.
                parameters.Add("paramScaleValue", new ParameterInteger(this, true) { paramValue = 1, minValue = 0, maxValue = 10 });
            }
            catch { xLog.LogMethod(this); throw; }
        }
        protected override Task executeActionAsync(Dictionary<string, object> inputs, System.Threading.CancellationToken cancellationToken)
        {
            try
            {
                // For any other device type nothing is sent, and a completed task is still
                // returned.
                if (aulInGame(inputs).Aul is Energizer energizer)
                {
                    energizer.ScaleValue = (UInt16)paramScaleValue.paramValue;
                    // The block is built after the assignment, so it is constructed from the new
                    // scale value rather than the old one.
                    energizer.SetState(new Energizer.EnergizerCountSetBlock(energizer));
                }
                return Task.FromResult(false);
            }
            catch { xLog.LogMethod(this); throw; }
        }
    }
}
