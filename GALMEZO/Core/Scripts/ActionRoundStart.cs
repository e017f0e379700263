/*
 * Starts a round: it tells the script the round has begun, then starts the round on every targeted
 * device with a chosen sound number, all at once. Read loads the action from XML. When the saved
 * version is below 1.1, it converts the older paramSound enum into the integer paramSoundNumber.
 */
using BaseExtentionLibrary.Extentions;
using GALMEZO.Core.Devices;
using GALMEZO.Core.Sounds;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace GALMEZO.Core.Scripts
{
    internal class ActionRoundStart : ActionOnPlayer
    {
        /// <summary>
        /// Sets version 1.1 for this class, the threshold Read compares a saved version against.
        /// </summary>
        public ActionRoundStart(CustomEventExecutor eventExecutor) : base(eventExecutor) => SERIALIZATION_VERSION = 1.1;

        public ParameterInteger paramSoundNumber => (ParameterInteger)parameters["paramSoundNumber"];

        protected override void initializeParams()
        {
            try
            {
                parameters.Add("paramSoundNumber", new ParameterInteger(this, true) { paramValue = 1 });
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
                // The script is notified before any device call, so it sees the round start even
                // with no targets or a failing device.
                script.onRoundStarted();

                IEnumerable<GameSet> targets = getTargets(inputs);
                var tasks = new List<Task>();

                foreach (GameSet target in targets)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    tasks.Add(target.startRoundAsync((byte)paramSoundNumber.paramValue, cancellationToken));
                }

                await Task.WhenAll(tasks);
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }

        public override void Read(XmlElement element)
        {
            try
            {
                // The invariant culture makes "1.1" parse the same where a comma is the decimal
                // separator; a missing or non-numeric attribute makes Parse throw.
                double loadedSerVersion = double.Parse(element.GetAttribute("SERIALIZATION_VERSION"), CultureInfo.InvariantCulture);
                Comment = element.GetAttribute("Comment");
                foreach (XmlElement parameter in element["Parameters"])
                {
                    string name = parameter.GetAttribute("Name");

                    // Saves older than 1.1 store an enum under paramSound, and its underlying
                    // value plus one becomes the sound number; for example, underlying value 2
                    // gives 3. Any other name must already exist in parameters.
                    if (name.Equals("paramSound") && loadedSerVersion < 1.1)
                    {
                        var paramS = new ParameterEnum<Sound.EventType>(this, false) { paramValue = Sound.EventType.RoundStart };
                        paramS.Read(parameter);
                        paramSoundNumber.paramValue = (ushort)paramS.paramValue + 1;
                    }
                    else
                    {
                        parameters[name].Read(parameter);
                    }
                }

                string targetPath = element.GetAttribute("target");
                target = ITargetExtension.ITargetFromPath(eventExecutor, targetPath);
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }
    }
}
