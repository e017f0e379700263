/*
 * Ends the running script when the action fires. It takes no parameters, awaits script.stopAsync,
 * and logs and rethrows any failure so the caller still sees it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GALMEZO.Core.Scripts
{
    internal class ActionFinishGame : ActionNoTargetCustom
    {
        public ActionFinishGame(CustomEventExecutor eventExecutor) : base(eventExecutor) { }

        protected override void initializeParams() { }

        protected override async Task executeActionAsync(Dictionary<string, object> inputs, CancellationToken cancellationToken)
        {
            try
            {
                await script.stopAsync();
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }
    }
}
