/*
 * Sends one batch of commands to a single AUL device covering RGB colour and brightness, colour
 * frequency, four output lines and a sound. initializeParams registers each setting under a string
 * key with a default value, and the typed properties read them back by that key.
 * executeActionAsync turns each enabled setting into a set block and hands the whole list to the
 * device in one SetState call. Disabled settings add no block.
 */
using BaseExtentionLibrary.Extentions;
using GALMEZO.Core.Devices;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GALMEZO.Core.Scripts
{
    internal class ActionAULSettings : ActionAULCustom
    {
        public ActionAULSettings(CustomEventExecutor eventExecutor) : base(eventExecutor) { }

        /// <summary>
        /// Each property casts the entry stored by initializeParams under the same key, so a key
        /// renamed in only one place makes this lookup fail.
        /// </summary>
        public ParameterEnum<Team.TeamColor> paramRGBColor => (ParameterEnum<Team.TeamColor>)parameters["paramRGBColor"];
        public ParameterEnum<AUL.Brightness> paramRGBBrightness => (ParameterEnum<AUL.Brightness>)parameters["paramRGBBrightness"];
        public ParameterEnum<Team.TeamColorFrequency> paramRGBFrequency => (ParameterEnum<Team.TeamColorFrequency>)parameters["paramRGBFrequency"];

        public ParameterEnum<AUL.OutputStates> paramFirstOutputState => (ParameterEnum<AUL.OutputStates>)parameters["paramFirstOutputState"];
        public ParameterEnum<AUL.OutputStates> paramSecondOutputState => (ParameterEnum<AUL.OutputStates>)parameters["paramSecondOutputState"];
        public ParameterEnum<AUL.OutputStates> paramThirdOutputState => (ParameterEnum<AUL.OutputStates>)parameters["paramThirdOutputState"];
        public ParameterEnum<AUL.OutputStates> paramFourthOutputState => (ParameterEnum<AUL.OutputStates>)parameters["paramFourthOutputState"];

        public ParameterInteger paramSound => (ParameterInteger)parameters["paramSound"];
        public ParameterEnum<AUL.SoundVolume> paramSoundVolume => (ParameterEnum<AUL.SoundVolume>)parameters["paramSoundVolume"];

        protected override void initializeParams()
        {
            try
            {
                parameters.Add("paramRGBColor", new ParameterEnum<Team.TeamColor>(this, false) { paramValue = Team.TeamColor.yellow });
                parameters.Add("paramRGBBrightness", new ParameterEnum<AUL.Brightness>(this, false) { paramValue = AUL.Brightness.brightness100 });
                parameters.Add("paramRGBFrequency", new ParameterEnum<Team.TeamColorFrequency>(this, false) { paramValue = Team.TeamColorFrequency.tcfOff });
                parameters.Add("paramFirstOutputState", new ParameterEnum<AUL.OutputStates>(this, false) { paramValue = AUL.OutputStates.Low });
                parameters.Add("paramSecondOutputState", new ParameterEnum<AUL.OutputStates>(this, false) { paramValue = AUL.OutputStates.Low });
                parameters.Add("paramThirdOutputState", new ParameterEnum<AUL.OutputStates>(this, false) { paramValue = AUL.OutputStates.Low });
                parameters.Add("paramFourthOutputState", new ParameterEnum<AUL.OutputStates>(this, false) { paramValue = AUL.OutputStates.Low });
                // The sound number defaults to 1; executeActionAsync treats 0 or less as silence.
                parameters.Add("paramSound", new ParameterInteger(this, false) { paramValue = 1 });
                parameters.Add("paramSoundVolume", new ParameterEnum<AUL.SoundVolume>(this, false) { paramValue = AUL.SoundVolume.soundVolume80 });
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }

        protected override Task executeActionAsync(Dictionary<string, object> inputs, CancellationToken cancellationToken)
        {
            try
            {
                Devices.AULInGame aulInGame = this.aulInGame(inputs);
                List<AUL.SetBlock> blocks = new List<AUL.SetBlock>();

                // One RGB block carries both colour and brightness, so enabling only one of them
                // still sends the other's stored value. For example, enabling brightness alone
                // sends the default yellow unless paramRGBColor's value was changed.
                if (paramRGBColor.isEnabled || paramRGBBrightness.isEnabled)
                {
                    blocks.Add(new AUL.RGBSetBlock(paramRGBColor.paramValue, paramRGBBrightness.paramValue, aulInGame.Aul));
                }
                if (paramRGBFrequency.isEnabled)
                {
                    blocks.Add(new AUL.RGBFrequencySetBlock(paramRGBFrequency.paramValue, aulInGame.Aul));
                }

                // Each output line gets its own block tagged with its Outputs member, so enabling
                // only the third output sends a single ChangeOutputStateSetBlock for
                // Outputs.Third.
                if (paramFirstOutputState.isEnabled)
                {
                    blocks.Add(new AUL.ChangeOutputStateSetBlock(paramFirstOutputState.paramValue, AUL.Outputs.First, aulInGame.Aul));
                }
                if (paramSecondOutputState.isEnabled)
                {
                    blocks.Add(new AUL.ChangeOutputStateSetBlock(paramSecondOutputState.paramValue, AUL.Outputs.Second, aulInGame.Aul));
                }
                if (paramThirdOutputState.isEnabled)
                {
                    blocks.Add(new AUL.ChangeOutputStateSetBlock(paramThirdOutputState.paramValue, AUL.Outputs.Third, aulInGame.Aul));
                }
                if (paramFourthOutputState.isEnabled)
                {
                    blocks.Add(new AUL.ChangeOutputStateSetBlock(paramFourthOutputState.paramValue, AUL.Outputs.Fourth, aulInGame.Aul));
                }

                if (paramSound.isEnabled)
                {
                    // The sound number is narrowed to a byte, and a number of 0 or less forces
                    // soundVolumeOff whatever paramSoundVolume holds. For example, 0 gives sound
                    // byte 0 with volume off, while 5 gives byte 5 with the chosen volume.
                    blocks.Add(new AUL.PlayeSoundSetBlock((byte)paramSound.paramValue, paramSound.paramValue <= 0 ? AUL.SoundVolume.soundVolumeOff : paramSoundVolume.paramValue, aulInGame.Aul));
                }

                // All blocks go out in one call in the order they were added: RGB, frequency,
                // outputs one to four, then sound. With nothing enabled, an empty array is still
                // sent.
                aulInGame.Aul.SetState(blocks.ToArray());

                // The work is synchronous, so an already completed Task is returned; callers
                // awaiting the non-generic Task do not see the false value.
                return Task.FromResult(false);
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }
    }
}
