/*
 * Sends command code 19 with a three-byte body: a color word built the same way as in
 * GameSettingsCommand, followed by the glow time. A Brightness value, when set, replaces the
 * device's brightness for this command only.
 */
using static GALMEZO.Core.Scripts.Team;
using System.Collections.Generic;
using BaseExtentionLibrary;
using BaseExtentionLibrary.Extentions;
using GALMEZO.Core.Devices;
using GALMEZO.Core.Scripts;
using GALMEZO.Core;


namespace GALMEZO.Core.Commands
{
    public class StopGameCommand : Command
    {
        public TeamColor color { get; protected set; }
        public TeamColorFrequency frequency { get; set; }
        public byte glowTime { get; protected set; }
        public byte? Brightness { get; set; }
        public StopGameCommand(GameSet device, TeamColor color, TeamColorFrequency frequency, byte glowTime, byte? brightness = null) : base(device)
        {
            this.color = color;
            this.frequency = frequency;
            this.glowTime = glowTime;
            this.Brightness = brightness;
        }

        protected override byte getCommand()
        {
            return 19;
        }

        protected override IEnumerable<byte> onPrepareBody(Base radioBase)
        {
            try
            {
                // A null Brightness falls back to device.brightness. For example, null with a
                // device brightness of 3 looks up brightness index 3 for the color.
                var colorValue = GameSettingsCommand.colorByBrightness(color, Brightness.HasValue ? Brightness.Value : device.brightness);
                // The frequency goes into the high bits starting at bit 12, and the low byte of
                // the word is sent first.
                var colorBytes = BitConverterEx.GetBytesLittleEndian(colorValue | ((byte)(frequency) << 12));
                return new byte[] { colorBytes[0], colorBytes[1], this.glowTime };
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        protected override void onOkAnswer(byte[] data)
        {
        }

        protected override void onFaildAnswer()
        {
        }
    }
}
