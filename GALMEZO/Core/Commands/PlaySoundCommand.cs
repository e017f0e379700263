/*
 * Sends command code 17 with a single body byte built from the sound number, with retries turned
 * off; neither answer hook does anything.
 */
using GALMEZO.Core.Devices;
using System.Collections.Generic;
using GALMEZO.Core.Scripts;
using BaseExtentionLibrary;
using GALMEZO.Core;


namespace GALMEZO.Core.Commands
{
    public class PlaySoundCommand : Command
    {
        byte SoundNumber;
        public PlaySoundCommand(Device device, byte soundNumber):base(device)
        {
            try
            {
                SoundNumber = soundNumber;
                this.useRetry = false;
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        protected override byte getCommand()
        {
            return 17;
        }

        protected override IEnumerable<byte> onPrepareBody(Base radioBase)
        {
            try
            {
                // The high bit is always set and the number fills the low bits. For example, sound
                // 5 gives 0x85, and a number of 128 or more gives the same byte as that number
                // minus 128.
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
