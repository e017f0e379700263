/*
 * Sends several commands as one radio exchange with command code 0, whose body is their bodies in
 * order, and checks one answer for all of them. The answer is split by length prefixes into one
 * part per command; a zero length byte, a nonzero second byte or a parse error fails the whole
 * packet. On failure the packet is re-enqueued on the device's radio base until the retry count
 * runs out, and then failure is reported. On success the answering base is recorded and the full
 * answer goes to onOkAnswer.
 */
using GALMEZO.Core.Devices;
using System.Collections.Generic;
using System.Linq;
using BaseExtentionLibrary;
using GALMEZO.Core.Scripts;
using GALMEZO.Core;


namespace GALMEZO.Core.Commands
{
    public class PacketCommand : Command
    {
        protected Command[] commands;
        public int Length { get { return commands.Length; } }

        public PacketCommand(Device device, Command[] commands) : base(device)
        {
            this.commands = commands;
            this.useRetry = true;
        }

        protected override byte getCommand()
        {
            return 0;
        }

        public override IEnumerable<byte> prepareBody(Base radioBase)
        {
            try
            {
                // Bypasses the base prepareBody and returns the concatenated command bodies
                // directly.
                return onPrepareBody(radioBase);
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        protected override IEnumerable<byte> onPrepareBody(Base radioBase)
        {
            try
            {
                IEnumerable<byte> res = new byte[0];
                foreach (Command c in commands)
                {
                    res = res.Concat(c.prepareBody(radioBase));
                }
                return res;
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        public override void onAnswerReceived(Base radioBase, byte[] answer)
        {
            try
            {
                isSuccessful = true;
                // A single 0x00 answer fails the whole packet.
                if ((answer.Length == 1) && (answer[0] == 0x00))
                {
                    isSuccessful = false;
                }

                else
                {
                    try
                    {
                        IEnumerable<byte> dataBuffer = answer;
                        for (int i = 0; i < commands.Length; i++)
                        {
                            // For example, 03 00 11 22 02 00 33 splits into 03 00 11 22 and 02 00
                            // 33. Each part needs a nonzero first byte and a zero second byte.
                            int currentCmdSize = dataBuffer.First() + 1;
                            byte[] currentData = dataBuffer.Take(currentCmdSize).ToArray();
                            if ((currentData[0] == 0x00) || (currentData[1] != 0x00))
                            {
                                isSuccessful = false;
                            }
                            dataBuffer = dataBuffer.Skip(currentCmdSize);
                        }
                    }
                    catch
                    {
                        // An answer that is too short makes First or the index throw; this counts
                        // as failure instead of escaping.
                        isSuccessful = false;
                    }
                }
                if (isSuccessful)
                {
                    // Records which base answered, so a later retry of this packet is enqueued on
                    // that base.
                    device.radioBase = radioBase;
                    device.updateStatistics(true);
                    onOkAnswer(answer);
                    CommandCompletedSource.TrySetResult(true);
                }
                else
                {
                    // wasRetried is incremented at every check, so re-sends stop once it reaches
                    // RETRY_COUNT_DEFAULT. With no radio base the packet fails at once.
                    if (!isBroadcast && useRetry)
                        if (wasRetried++ < RETRY_COUNT_DEFAULT)
                            if (device.radioBase != null)
                            {
                                device.radioBase.enqueueCommand(this);
                                return;
                            }
                    device.updateStatistics(false);
                    onFaildAnswer();
                    CommandCompletedSource.TrySetResult(false);
                }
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
