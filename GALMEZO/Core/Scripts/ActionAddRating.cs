/*
 * Adds a fixed number of rating points, 2 by default, to every game set the action targets. Each
 * addition is recorded as a Hit score action.
 */
using BaseExtentionLibrary;
using GALMEZO.Core.Devices;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALMEZO.Core.Scripts
{
    public class ActionAddRating : ActionOnPlayer
    {
        public ParameterInteger paramValue => parameters["paramValue"] as ParameterInteger;
        public ActionAddRating(CustomEventExecutor eventExecutor) : base(eventExecutor)
        {
        }
        protected override void initializeParams()
        {
            try
            {
                parameters.Add("paramValue", new ParameterInteger(this, true) { paramValue = 2 });
            }
            catch { xLog.LogMethod(this); throw; }
        }
        protected override async Task executeActionAsync(Dictionary<string, object> inputs, System.Threading.CancellationToken cancellationToken)
        {
            try
            {
                // The token is handed to Task.Run, so it can only stop the loop from starting.
                // Once the loop runs, every resolved game set gets its points.
                await Task.Run(() =>
                {
                    foreach (var gameSet in getTargets(inputs))
                    {
                        gameSet.addToRating(paramValue.paramValue, GameSet.ScoreAction.Hit);
                    }
                }, cancellationToken);
            }
            catch { xLog.LogMethod(this); throw; }
        }
    }
}
