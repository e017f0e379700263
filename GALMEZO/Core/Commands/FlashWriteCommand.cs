/*
 * Describes one flash write: command code 12 with a body of the three low address bytes, a length
 * byte and the data. It is sent with retries and never as a broadcast; neither answer hook does
 * anything.
 */
using GALMEZO.Core.Devices;
using System.Linq;
using BaseExtentionLibrary;
using BaseExtentionLibrary.Extentions;
using System.Collections.Generic;
using GALMEZO.Core.Scripts;
using GALMEZO.Core;


namespace GALMEZO.Core.Commands
{
    public class FlashWriteCommand : Command
    {
        public uint FlashAddress { get; }
        public byte[] FlashData { get; }
        public FlashWriteCommand(Device device, uint FlashAddress, byte[] FlashData) : base(device)
        {
            try
            {
                this.FlashAddress = FlashAddress;
                this.FlashData = FlashData;
                this.useRetry = true;
                this.isBroadcastEnabled = false;
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        protected override byte getCommand()
        {
            return 12;
        }

        protected override IEnumerable<byte> onPrepareBody(Base radioBase)
        {
            try
            {
                // The body is four bytes longer than the data. For example, address 0x000200 with
                // data AA BB gives 00 02 00 02 AA BB.
                return BitConverterEx.GetBytesLittleEndian(FlashAddress).Take(3).Concat(new byte[] { (byte)(FlashData.Length) }).Concat(FlashData);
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
