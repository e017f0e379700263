/*
 * Writes the integer from its tag parameter to whatever the action's target resolves to. That may
 * be a single ITag or a sequence of ITag elements, and each element receives the same value.
 */
using BaseExtentionLibrary;
using GALMEZO.Core.Devices;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALMEZO.Core.Scripts
{
    public class ActionSetTag : Action
    {
        public override Type targetResultType => typeof(ITag);
        /// <summary>
        /// The value defaults to 0 and is read on each execution.
        /// </summary>
        public ParameterInteger paramTag => parameters["paramTag"] as ParameterInteger;
        public ActionSetTag(CustomEventExecutor eventExecutor) : base(eventExecutor)
        {
        }

        protected override void initializeParams()
        {
            try
            {
                parameters.Add("paramTag", new ParameterInteger(this, true) { paramValue = 0 });
            }
            catch { xLog.LogMethod(this); throw; }
        }
        protected override async Task executeActionAsync(Dictionary<string, object> inputs, System.Threading.CancellationToken cancellationToken)
        {
            try
            {
                await Task.Run(() =>
                {
                    var t = target.value(inputs);
                    // A single ITag is checked first, so an object that is both an ITag and a
                    // sequence of them gets only its own tag set.
                    if (t is ITag)
                    {
                        (t as ITag).Tag = paramTag.paramValue;
                        return;
                    }
                    // Every element in the sequence receives the same tag. If the target resolves
                    // to something else, including null, nothing is changed.
                    if (t is IEnumerable<ITag>)
                    {
                        foreach (var tagElement in t as IEnumerable<ITag>)
                        {
                            tagElement.Tag = paramTag.paramValue;
                        }
                        return;
                    }
                }, cancellationToken);
            }
            catch { xLog.LogMethod(this); throw; }
        }
    }
}
