/*
 * Moves each targeted game set into the team chosen by a parameter. It then writes the updated
 * game settings to every moved set and awaits all the writes together.
 */
using BaseExtentionLibrary;
using GALMEZO.Core.Devices;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALMEZO.Core.Scripts
{
    class ActionChangeTeam : ActionOnPlayer
    {
        public ParameterTarget<TeamTarget> paramTeam => parameters["paramTeam"] as ParameterTarget<TeamTarget>;

        public ActionChangeTeam(CustomEventExecutor eventExecutor) : base(eventExecutor)
        {
        }
        protected override void initializeParams()
        {
            try
            {
                parameters.Add("paramTeam", new ParameterTarget<TeamTarget>(this, true) { paramValue = null });
            }
            catch { xLog.LogMethod(this); throw; }
        }
        protected async override Task executeActionAsync(Dictionary<string, object> inputs, System.Threading.CancellationToken cancellationToken)
        {
            try
            {
                // The new team is resolved once, before the loop, so every selected game set goes
                // to the same team.
                var newTeam = paramTeam.paramValue.resolve(inputs);
                var selectedGameSets = getTargets(inputs);
                var localTasks = new List<Task>();
                foreach (GameSet gameSet in selectedGameSets)
                {
                    // Checked before each set. On cancellation, sets already moved keep their new
                    // team, and writes already started are not awaited here.
                    cancellationToken.ThrowIfCancellationRequested();
                    script.moveDevice(gameSet, gameSet.team, newTeam);
                    // Writes are started without awaiting so they run at the same time;
                    // Task.WhenAll then waits for all of them and surfaces any failure.
                    localTasks.Add(gameSet.writeGameSettingsAsync(cancellationToken));
                }
                await Task.WhenAll(localTasks);
            }
            catch { xLog.LogMethod(this); throw; }
        }
    }
}
