/*
 * Reads a block of RAM: command code 8 with a two-byte little-endian address and a length byte,
 * sent with retries. A successful answer is kept as ReadData; until then ReadData is null.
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
    public class RamReadCommand : Command
    {
        private ushort RamAddress;
        private byte Length;

        public RamReadCommand(Device device, ushort RamAddress, byte Length) : base(device)
        {
            try
            {
                this.RamAddress = RamAddress;
                this.Length = Length;
                this.useRetry = true;
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        public byte[] ReadData { get; private set; }

        protected override byte getCommand()
        {
            return 8;
        }

        protected override IEnumerable<byte> onPrepareBody(Base radioBase)
        {
            try
            {
                // Three bytes in all. For example, address 0x0120 and length 16 give 20 01 10.
                return BitConverterEx.GetBytesLittleEndian(RamAddress).Concat(new byte[] { Length });
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        protected override void onOkAnswer(byte[] data)
        {
            try
            {
                // Keeps a reference to the answer array as passed in; the array is not copied or
                // trimmed.
                ReadData = data;
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        protected override void onFaildAnswer()
        {
        }
    }
}
