/*
 * Raises the scale value of the target device when that device is an Energizer, then sends the new
 * count to it with a state block.
 */
using BaseExtentionLibrary;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALMEZO.Core.Scripts
{
    class ActionEnergizerAddValue : ActionAULCustom
    {
        public ActionEnergizerAddValue(CustomEventExecutor eventExecutor) : base(eventExecutor)
        {
        }
        public ParameterInteger paramAddValue =>
            parameters["paramAddValue"] as ParameterInteger;

        protected override void initializeParams()
        {
            try
            {
                parameters.Add("paramAddValue", new ParameterInteger(this, true) { paramValue = 1 });
            }
            catch { xLog.LogMethod(this); throw; }
        }
        protected override Task executeActionAsync(Dictionary<string, object> inputs, System.Threading.CancellationToken cancellationToken)
        {
            try
            {
                // Devices that are not Energizers are left untouched, and the action still
                // completes normally.
                if (aulInGame(inputs).Aul is Energizer energizer)
                {
                    energizer.ScaleValue += (UInt16)paramAddValue.paramValue;
                    // The set block is built only after ScaleValue changes, so it is created from
                    // the updated value. For example, 3 plus the default 1 gives 4.
                    energizer.SetState(new Energizer.EnergizerCountSetBlock(energizer));
                }
                return Task.FromResult(false);
            }
            catch { xLog.LogMethod(this); throw; }
        }
    }
}
