/*
 * Concrete commands, each supplying a command code and a body for Command.prepareBody and choosing
 * whether to wait for an answer or retry. Most ignore the answer data. InfoCommand copies the
 * answer fields into the device, HardwareSettingsCommand packs volume and power into one byte, and
 * ReloadCommand treats any answer as success.
 */
using BaseExtentionLibrary;
using GALMEZO.Core.Devices;
using System.Collections.Generic;
using System.Linq;
using static BaseExtentionLibrary.Extentions.BitConverterEx;

namespace GALMEZO.Core.Commands
{
    public class HardwareSettingsCommand : Command
    {
        /// <summary>
        /// Shared map from a power percentage 0 to 100 to a 3-bit level, built by the first
        /// constructor; an index outside that range throws in onPrepareBody.
        /// </summary>
        static byte[] powerTable;
        byte vibroPattern;
        byte firePattern;
        byte timeIgnoreNoRadio;
        byte[] soundList;
        public HardwareSettingsCommand(GameSet device, byte vibroPattern, byte firePattern, byte timeIgnoreNoRadio, byte[] soundList)
            : base(device)
        {
            try
            {
                this.vibroPattern = vibroPattern;
                this.firePattern = firePattern;
                this.timeIgnoreNoRadio = timeIgnoreNoRadio;
                this.soundList = soundList;
                // i steps up at each power of two, so 0 and 1 map to 0, 2–3 to 1, 4–7 to 2, and so
                // on up to 64–100 mapping to 6.
                if (powerTable == null)
                {
                    powerTable = new byte[101];
                    byte i = 0;
                    for (int j = 0; j < powerTable.Length; j++)
                    {
                        if (j == 2)
                            i++;
                        else if (j == 4)
                            i++;
                        else if (j == 8)
                            i++;
                        else if (j == 16)
                            i++;
                        else if (j == 32)
                            i++;
                        else if (j == 64)
                            i++;
                        else if (j == 128)
                            i++;
                        powerTable[j] = i;
                    }
                }
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        protected override byte getCommand()
        {
            return 0x10;
        }

        protected override IEnumerable<byte> onPrepareBody(Base radioBase)
        {
            try
            {
                // Volume 0–100 is scaled to 0–31 in the low five bits and the level fills the top
                // three. Example: volume 50 gives 1550/100 = 15, power 50 gives level 5, 5<<5 =
                // 0xA0, so the byte is 0xAF.
                byte volumeAndPower = (byte)(device.volume * 31 / 100);
                volumeAndPower = (byte)(volumeAndPower | ((byte)(powerTable[device.power] << 5)));
                // soundList follows the four fixed bytes unchanged, so the frame count grows with
                // its length.
                return (new byte[] { volumeAndPower, vibroPattern, firePattern, timeIgnoreNoRadio }).Concat(soundList);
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

    /// <summary>
    /// Sent without the answer flag. Its own onAnswerReceived reports success on any answer and
    /// skips the base class's retry and broadcast logic.
    /// </summary>
    public class ReloadCommand : Command
    {
        public ReloadCommand(Device device):base(device)
        {
            waitForAnswer = false;
        }

        protected override byte getCommand()
        {
            return 0x02;
        }

        protected override IEnumerable<byte> onPrepareBody(Base radioBase)
        {
            return new byte[0];
        }

        public override void onAnswerReceived(Base radioBase, byte[] answer)
        {
            try
            {
                onOkAnswer(new byte[0]);
                CommandCompletedSource.TrySetResult(true);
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

    /// <summary>
    /// Uses the base defaults: it waits for an answer, does not retry, and falls back to broadcast
    /// when no answer comes.
    /// </summary>
    public class JumpCommand : Command
    {
        public JumpCommand(Device device):base(device)
        {
        }

        protected override byte getCommand()
        {
            return 0x05;
        }

        protected override IEnumerable<byte> onPrepareBody(Base radioBase)
        {
            return new byte[0];
        }

        protected override void onOkAnswer(byte[] data)
        {

        }

        protected override void onFaildAnswer()
        {
            
        }
    }

    /// <summary>
    /// Writes bytes into device RAM, with direct retries enabled.
    /// </summary>
    public class RamWriteCommand : Command
    {
        ushort RamAddress;
        byte[] RamData;
        public RamWriteCommand(Device device, ushort RamAddress, byte[] RamData) : base(device)
        {
            try
            {
                this.RamAddress = RamAddress;
                this.RamData = RamData;
                useRetry = true;
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        protected override byte getCommand()
        {
            return 0x09;
        }

        protected override IEnumerable<byte> onPrepareBody(Base radioBase)
        {
            try
            {
                // The body is the address in little-endian order, a length byte, then the data;
                // address 0x1234 with data AA BB gives 34 12 02 AA BB. The length is cast to a
                // single byte.
                return GetBytesLittleEndian(RamAddress)
                                             .Concat(new byte[] { (byte)RamData.Length })
                                             .Concat(RamData);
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

    /// <summary>
    /// Sends a channel list with a leading count byte and asks for no answer.
    /// </summary>
    public class AvailableChanelsCommand : Command
    {
        byte[] chanels;
        public AvailableChanelsCommand(Device device, byte[] chanels) : base(device)
        {
            try
            {
                this.chanels = chanels;
                waitForAnswer = false;
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        protected override byte getCommand()
        {
            return 14;
        }

        protected override IEnumerable<byte> onPrepareBody(Base radioBase)
        {
            try
            {
                return (new byte[] { (byte)chanels.Length }).Concat(chanels);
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

    public class InfoCommand : Command
    {
        public InfoCommand(Device device):base(device)
        {
            
        }

        protected override byte getCommand()
        {
            return 0x03;
        }

        protected override IEnumerable<byte> onPrepareBody(Base radioBase)
        {
            return new byte[0];
        }

        /// <summary>
        /// data is the answer without its first two bytes: firmware ID, a little-endian 16-bit
        /// manufactured date at offsets 1–2, loader version, then voltage. Fewer than five bytes
        /// throws, and the exception is logged and rethrown.
        /// </summary>
        protected override void onOkAnswer(byte[] data)
        {
            try
            {
                device.firmwareID = data[0];
                device.manufacturedDate = ToUInt16LittleEndian(data, 1);
                device.loaderVersion = data[3];
                device.voltage = data[4];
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

    /// <summary>
    /// Has no device, so address falls back to BROADCAST_ADDRESS and Enqueue rejects it; the body
    /// is three fixed bytes and no answer is requested.
    /// </summary>
    public class BeaconCommand : Command
    {
        public BeaconCommand()
        {
            waitForAnswer = false;            
        }

        protected override byte getCommand()
        {
            return 0x00;
        }

        protected override IEnumerable<byte> onPrepareBody(Base radioBase)
        {
            return new byte[] { 0x4C, 0x57, 0x41 };
        }

        protected override void onOkAnswer(byte[] data)
        {
        }

        protected override void onFaildAnswer()
        {
        }
    }
}
