/*
 * Extension helpers that turn health and damage enums into integer amounts and run a batch of
 * commands until each one succeeds. Failures are logged with the method name through xLog and
 * rethrown.
 */
using GALMEZO.Core.Commands;
using BaseExtentionLibrary;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static GALMEZO.Core.Scripts.Team;

namespace GALMEZO.Core
{
    public static class Extentions
    {
        public static int GetHealthPoints(this HealthPoints points)
        {
            try
            {
                switch (points)
                {
                    case HealthPoints.hp1: return 1;
                    case HealthPoints.hp5: return 5;
                    case HealthPoints.hp10: return 10;
                    case HealthPoints.hp15: return 15;
                    // Any value outside the four listed levels counts as zero health.
                    default: return 0;
                }
            }
            catch { xLog.LogMethod(typeof(Extentions), "GetHealthPoints"); throw; }
        }

        /// <summary>
        /// The underlying enum value is narrowed to byte before being widened to int.
        /// </summary>
        public static int GetDamage(this Damage damage) => (byte)damage;

        public static async Task ExecuteCommandsAsync(this List<Command> commands, CancellationToken? cancellationToken = null)
        {
            try
            {
                commands.GetHashCode();
                while (commands.Count > 0)
                {
                    cancellationToken?.ThrowIfCancellationRequested();
                    // Each round starts every remaining command at once and waits for all of them.
                    // Only commands not marked successful are kept for the next round, so the loop
                    // ends only when all succeed or cancellation throws. Reassigning builds a new
                    // list, so the caller's list is left unchanged.
                    await Task.WhenAll(commands.Select(c => c.Enqueue()));
                    commands = commands.Where(c => !c.isSuccessful).ToList();
                }
            }
            catch { xLog.LogMethod(typeof(Extentions), "ExecuteCommandsAsync"); throw; }
        }
    }
}
