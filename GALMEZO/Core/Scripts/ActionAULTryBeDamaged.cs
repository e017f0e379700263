/*
 * Applies damage to the target AUL device through MakeDamage. It passes a damage amount, an
 * invulnerability time taken from Team.TimeUnbreakable, an optional killer player target and the
 * event inputs.
 */
using BaseExtentionLibrary;
using GALMEZO.Core.Devices;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALMEZO.Core.Scripts
{
    class ActionAULTryBeDamaged : ActionAULCustom
    {
        public ActionAULTryBeDamaged(CustomEventExecutor eventExecutor) : base(eventExecutor)
        {
        }

        public ParameterInteger paramDamage =>
            parameters["paramDamage"] as ParameterInteger;

        public ParameterEnum<Team.TimeUnbreakable> paramTimeUnbreakable =>
            parameters["paramTimeUnbreakable"] as ParameterEnum<Team.TimeUnbreakable>;
        public ParameterTarget<CustomPlayerTarget> paramKiller =>
            parameters["paramKiller"] as ParameterTarget<CustomPlayerTarget>;

        protected override void initializeParams()
        {
            try
            {
                // By default this is one point of damage, the tu1_0s time and no killer, so a
                // freshly added action deals a single hit.
                parameters.Add("paramDamage", new ParameterInteger(this, true) { paramValue = 1 });
                parameters.Add("paramTimeUnbreakable", new ParameterEnum<Team.TimeUnbreakable>(this, true) { paramValue = Team.TimeUnbreakable.tu1_0s });
                parameters.Add("paramKiller", new ParameterTarget<CustomPlayerTarget>(this, true) { paramValue = null });
            }
            catch { xLog.LogMethod(this); throw; }
        }
        protected override Task executeActionAsync(Dictionary<string, object> inputs, System.Threading.CancellationToken cancellationToken)
        {
            try
            {
                // The killer target is passed only when its parameter is enabled; otherwise
                // MakeDamage gets null. The inputs are forwarded unchanged so MakeDamage works in
                // the same event context.
                aulInGame(inputs).MakeDamage((UInt32)paramDamage.paramValue, paramTimeUnbreakable.paramValue, paramKiller.isEnabled ? paramKiller.paramValue : null, inputs);
                return Task.FromResult(false);
            }
            catch { xLog.LogMethod(this); throw; }
        }
    }
}
