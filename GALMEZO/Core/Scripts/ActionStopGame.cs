/*
 * Ends the game on each targeted player device with a final colour, colour frequency and glow
 * time. Colour and frequency come from the enabled parameters, or from the target's current
 * settings when a parameter is disabled. Glow time is 0 when its parameter is disabled. Each
 * device call is started in the loop and all of them are awaited together.
 */
using BaseExtentionLibrary.Extentions;
using GALMEZO.Core.Devices;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GALMEZO.Core.Scripts
{
    internal class ActionStopGame : ActionOnPlayer
    {
        public ActionStopGame(CustomEventExecutor eventExecutor) : base(eventExecutor) { }

        public ParameterEnum<Team.TeamColor> paramColor => (ParameterEnum<Team.TeamColor>)parameters["paramColor"];
        public ParameterEnum<Team.TeamColorFrequency> paramColorFrequency => (ParameterEnum<Team.TeamColorFrequency>)parameters["paramColorFrequency"];
        public ParameterInteger paramGlowTime => (ParameterInteger)parameters["paramGlowTime"];

        protected override void initializeParams()
        {
            try
            {
                parameters.Add("paramColor", new ParameterEnum<Team.TeamColor>(this, false) { paramValue = Team.TeamColor.yellow });
                parameters.Add("paramColorFrequency", new ParameterEnum<Team.TeamColorFrequency>(this, false) { paramValue = Team.TeamColorFrequency.tcfOff });
                parameters.Add("paramGlowTime", new ParameterInteger(this, false) { paramValue = 10 });
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }

        protected override async Task executeActionAsync(Dictionary<string, object> inputs, CancellationToken cancellationToken)
        {
            try
            {
                IEnumerable<GameSet> targets = getTargets(inputs);
                var tasks = new List<Task>();

                foreach (GameSet target in targets)
                {
                    // The clone is only read here, to fall back on color100 and color100Frequency;
                    // target.settings itself is not replaced.
                    var settings = (DeviceSettings)target.settings.Clone();

                    var color = paramColor.isEnabled ? paramColor.paramValue : settings.color100;
                    var colorFrequency = paramColorFrequency.isEnabled ? paramColorFrequency.paramValue : settings.color100Frequency;
                    // Glow time is cast to a byte, so the default of 10 passes unchanged, and 0 is
                    // sent when the parameter is disabled.
                    var glowTime = (byte)(paramGlowTime.isEnabled ? paramGlowTime.paramValue : 0);

                    tasks.Add(target.stopGameAsync(color, colorFrequency, glowTime));
                }

                // A failure from any device surfaces only after all calls finish, and the catch
                // logs and rethrows it.
                await Task.WhenAll(tasks);
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }
    }
}
