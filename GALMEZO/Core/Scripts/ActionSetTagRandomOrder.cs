/*
 * Gives untagged ITag elements distinct tags in random order, drawn from the numbers 1 through the
 * element count that no element already holds. Elements that already have a non-zero tag keep it.
 * A single resolved ITag simply gets 1.
 */
using BaseExtentionLibrary.Extentions;
using GALMEZO.Core.Devices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BaseExtentionLibrary;

namespace GALMEZO.Core.Scripts
{
    public class ActionSetTagRandomOrder : Action
    {
        public override Type targetResultType => typeof(ITag);
        public ActionSetTagRandomOrder(CustomEventExecutor eventExecutor) : base(eventExecutor)
        {
        }

        protected override void initializeParams()
        {
        }
        protected override async Task executeActionAsync(Dictionary<string, object> inputs, System.Threading.CancellationToken cancellationToken)
        {
            try
            {
                await Task.Run(() =>
                {
                    var t = target.value(inputs);


                    // A lone ITag is set to 1 whatever its previous tag was.
                    if (t is ITag)
                    {
                        (t as ITag).Tag = 1;
                        return;
                    }
                    if (t is IEnumerable<ITag>)
                    {
                        var list = (t as IEnumerable<ITag>).ToList();
                        var tags = list.Select(e => e.Tag).Distinct().ToList();
                        // Worked example: tags [0,2,0,5] give count 4 and used {0,2,5}, so the
                        // free values are [1,3,4] and the two zero-tagged elements get two of
                        // them. The tagged elements can use up at most count minus the untagged
                        // count of these numbers, so there are always enough free values.
                        var values = Enumerable.Range(1, list.Count()).Except(tags).ToList();
                        list = list.Where(e => e.Tag == 0).ToList();
                        // When no element has tag 0, nothing is reassigned.
                        if (list.Count == 0) return;
                        list.Shuffle();
                        // Free values are handed out in ascending order along the shuffled list,
                        // so the shuffle decides which element gets which value.
                        for (int i = 0; i < list.Count; i++)
                        {
                            list[i].Tag = values[i];
                        }
                    }
                }, cancellationToken);
            }
            catch { xLog.LogMethod(this); throw; }
        }
    }
}
