/*
 * Sends command code 22 with one body byte made from the sound number in the same way as
 * PlaySoundCommand. Retries stay as the base command sets them, and neither answer hook does
 * anything.
 */
using System.Collections.Generic;
using GALMEZO.Core;
using GALMEZO.Core.Devices;
using static GALMEZO.Core.Scripts.Team;
using GALMEZO.Core.Scripts;
using GALMEZO.Core.Commands;
using BaseExtentionLibrary;

namespace GALMEZO.Core.Commands
{
    public class RoundNewCommand : Command
    {
        byte SoundNumber;
        public RoundNewCommand(Device device, byte soundNumber) : base(device)
        {
            SoundNumber = soundNumber;
        }

        protected override byte getCommand()
        {
            return 22;
        }

        protected override IEnumerable<byte> onPrepareBody(Base radioBase)
        {
            try
            {
                // The high bit is set and the number sits in the low bits. For example, sound 2
                // gives 0x82.
                return new byte[] { (byte)(0x80 | SoundNumber) };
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
