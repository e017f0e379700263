/*
 * Describes one flash read of up to 255 bytes: command code 11 and a four-byte body made of the
 * address and the length. Its own answer hooks are empty. FlashReadPacketCommand batches these
 * reads and uses each read's FlashAddress to place that read's part of the packet answer.
 */
using GALMEZO.Core.Devices;
using System.Collections.Generic;
using System.Linq;
using BaseExtentionLibrary;
using BaseExtentionLibrary.Extentions;
using GALMEZO.Core;
using GALMEZO.Core.Scripts;


namespace GALMEZO.Core.Commands
{
    public class FlashReadCommand : Command
    {
        public uint FlashAddress { get; protected set; }
        private byte FlashLength;

        public FlashReadCommand(Device device, uint FlashAddress, byte FlashLength) : base(device)
        {
            try
            {
                this.FlashAddress = FlashAddress;
                this.FlashLength = FlashLength;
                this.useRetry = true;
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        protected override byte getCommand()
        {
            return 11;
        }

        protected override IEnumerable<byte> onPrepareBody(Base radioBase)
        {
            try
            {
                // Only the low three address bytes are sent, followed by the length. For example,
                // address 0x012345 and length 30 give 45 23 01 1E.
                return BitConverterEx.GetBytesLittleEndian(FlashAddress).Take(3).Concat(new byte[] { FlashLength });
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
