using System.Collections.Generic;
using GALMEZO.Core;
using GALMEZO.Core.Devices;
using static GALMEZO.Core.Scripts.Team;
using GALMEZO.Core.Scripts;
using GALMEZO.Core.Commands;
using BaseExtentionLibrary;

namespace GALMEZO.Core.Commands
{
    public class RoundStopCommand : Command
    {
        byte SoundNumber;
        public RoundStopCommand(Device device, byte soundNumber) : base(device)
        {
            SoundNumber = soundNumber;
        }

        protected override byte getCommand()
        {
            return 23;
        }

        protected override IEnumerable<byte> onPrepareBody(Base radioBase)
        {
            try
            {
                byte cmd = (byte)(0x80 | SoundNumber);
                return new byte[] { cmd };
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
