/*
 * Makes the target AUL device send infrared data at a configurable power, with a payload byte that
 * identifies the device's team and its ID.
 */
using BaseExtentionLibrary;
using GALMEZO;
using GALMEZO.Core.Devices;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALMEZO.Core.Scripts
{
    class ActionAULSendIrData : ActionAULCustom
    {
        public ActionAULSendIrData(CustomEventExecutor eventExecutor) : base(eventExecutor)
        {
        }
        public ParameterEnum<AUL.IrPower> paramIrPower => parameters["paramIrPower"] as ParameterEnum<AUL.IrPower>;

        protected override void initializeParams()
        {
            try
            {
                parameters.Add("paramIrPower", new ParameterEnum<AUL.IrPower>(this, true) { paramValue = AUL.IrPower.power100 });
            }
            catch { xLog.LogMethod(this); throw; }
        }
        protected override Task executeActionAsync(Dictionary<string, object> inputs, System.Threading.CancellationToken cancellationToken)
        {
            try
            {
                var targetDevice = aulInGame(inputs);
                // The payload holds the team number in the upper bits and the device ID in the
                // lower six bits. For example, team 2 with ID 5 gives 2<<6 | 5 = 128 | 5 = 133.
                // The Byte cast keeps only the low eight bits of the result.
                targetDevice.Aul.SetState(new AUL.SendIrDataSetBlock(0, paramIrPower.paramValue, (Byte)(targetDevice.Team.teamNumber << 6 | targetDevice.ID), targetDevice.Aul));
                return Task.FromResult(false);
            }
            catch { xLog.LogMethod(this); throw; }
        }
    }
}
