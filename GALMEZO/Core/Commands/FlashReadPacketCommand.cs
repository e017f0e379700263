/*
 * Reads a flash range of any length by building a two-level tree of commands. The public
 * constructor makes a top-level object that is never sent itself; it splits the range into
 * children of at most 600 bytes. Each child, built by the private constructor, is a packet of up
 * to 20 FlashReadCommand reads of at most 30 bytes. Each child copies its answer into its own
 * buffer and then notifies the top level, which assembles ReadedData once all children have
 * succeeded and completes its task. A failing child completes the top level with false.
 */
using GALMEZO.Core.Devices;
using System.Linq;
using BaseExtentionLibrary;
using GALMEZO.Core;
using GALMEZO.Core.Scripts;
using System.Threading.Tasks;


namespace GALMEZO.Core.Commands
{
    public class FlashReadPacketCommand : PacketCommand
    {
        /// <summary>
        /// Together these cap one child packet at 20 × 30 = 600 bytes.
        /// </summary>
        private const int MAX_COMMANDS_IN_PACKET = 20; // 20 max commands in packet
        private const int MAX_DATA_IN_COMMAND = 30; // 30 max bytes in command
        /// <summary>
        /// Null marks the top-level object, and children point to it. Enqueue, onOkAnswer and
        /// onFaildAnswer all branch on this field.
        /// </summary>
        protected FlashReadPacketCommand parent = null;
        /// <summary>
        /// Sized to the requested length and indexed from flashAddress, so byte k holds flash
        /// address flashAddress + k.
        /// </summary>
        protected byte[] readedData;
        public byte[] ReadedData
        {
            get
            {
                return readedData;
            }
        }
        protected int flashAddress;
        /// <summary>
        /// Parent Constructor
        /// </summary>
        /// <param name="device"></param>
        /// <param name="FlashAddress"></param>
        /// <param name="FlashLength"></param>
        public FlashReadPacketCommand(Device device, int FlashAddress, int FlashLength) : base(device, null)
        {
            try
            {
                parent = null;
                this.flashAddress = FlashAddress;
                readedData = new byte[FlashLength];

                System.Collections.Generic.List<Command> resultCmds = new System.Collections.Generic.List<Command>();

                // For example, address 1000 and length 1300 give children of 600 bytes at 1000 and
                // 1600, and one child of 100 bytes at 2200.
                while (FlashLength > 0)
                {
                    if (FlashLength > (MAX_COMMANDS_IN_PACKET * MAX_DATA_IN_COMMAND))
                    {
                        resultCmds.Add(new FlashReadPacketCommand(parent: this, device: device, FlashAddress: FlashAddress, FlashLength: (MAX_COMMANDS_IN_PACKET * MAX_DATA_IN_COMMAND)));
                        FlashAddress += (MAX_COMMANDS_IN_PACKET * MAX_DATA_IN_COMMAND);
                        FlashLength -= (MAX_COMMANDS_IN_PACKET * MAX_DATA_IN_COMMAND);
                    }
                    else
                    {
                        resultCmds.Add(new FlashReadPacketCommand(parent: this, device: device, FlashAddress: FlashAddress, FlashLength: (FlashLength)));
                        FlashAddress += FlashLength;
                        FlashLength = 0;
                    }
                }

                // At the top level, commands holds child FlashReadPacketCommand objects rather
                // than reads; the cast in onOkAnswer depends on this.
                commands = resultCmds.ToArray();
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
        /// <summary>
        /// Child Constructor
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="device"></param>
        /// <param name="FlashAddress"></param>
        /// <param name="FlashLength"></param>
        private FlashReadPacketCommand(FlashReadPacketCommand parent, Device device, int FlashAddress, int FlashLength) : base(device, null)
        {
            try
            {
                this.parent = parent;
                this.flashAddress = FlashAddress;
                readedData = new byte[FlashLength];

                System.Collections.Generic.List<Command> resultCmds = new System.Collections.Generic.List<Command>();

                // The same split at 30 bytes: the 100-byte child above becomes reads of 30, 30, 30
                // and 10 bytes, and a 600-byte child yields exactly 20 reads.
                while (FlashLength > 0)
                {
                    if (FlashLength > MAX_DATA_IN_COMMAND)
                    {
                        resultCmds.Add(new FlashReadCommand(device: device, FlashAddress: (uint)FlashAddress, FlashLength: (MAX_DATA_IN_COMMAND)));
                        FlashAddress += MAX_DATA_IN_COMMAND;
                        FlashLength -= MAX_DATA_IN_COMMAND;
                    }
                    else
                    {
                        resultCmds.Add(new FlashReadCommand(device: device, FlashAddress: (uint)FlashAddress, FlashLength: (byte)FlashLength));
                        FlashAddress += FlashLength;
                        FlashLength = 0;
                    }
                }


                commands = resultCmds.ToArray();
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        public override Task<bool> Enqueue()
        {
            try
            {
                // The top level only enqueues its children and returns its own task, which
                // onOkAnswer or onFaildAnswer completes. A child goes through the normal packet
                // send.
                if (parent == null)
                {
                    for (int i = 0; i < commands.Length; i++)
                    {
                        commands[i].Enqueue();
                    }
                    return CommandCompletedSource.Task;
                }
                else
                {
                    return base.Enqueue();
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
            try
            {
                // PacketCommand sets isSuccessful before calling this method, so the answering
                // child already counts as successful when the top level checks.
                if (parent != null)
                {
                    var readData = (System.Collections.Generic.IEnumerable<byte>)data;
                    // если это child, тогда выделим echo для каждой из FlashReadCommand
                    foreach (FlashReadCommand frc in commands)
                    {
                        // Each sub-answer starts with a length byte that counts the bytes after
                        // it. The first three bytes are skipped and the rest is flash data. For
                        // example, 05 00 7F AA BB CC is six bytes long and yields AA BB CC.
                        int currentCmdSize = readData.First() + 1;
                        byte[] currentData = readData.Take(currentCmdSize).Skip(3).ToArray();
                        // The offset comes from the read's own address, so data lands in the right
                        // place whatever the order of the reads.
                        long flashOffset = frc.FlashAddress - this.flashAddress;
                        foreach (var b in currentData)
                        {
                            readedData[flashOffset++] = b;
                        }
                        readData = readData.Skip(currentCmdSize);
                    }
                    // Asks the top level to re-check all children; the data argument is not used
                    // on that path.
                    parent.onOkAnswer(null);
                }
                else
                {
                    // если это parent, проверим что все child успешно завершились и выполним необходимые действия
                    if (commands.All((c) => { return c.isSuccessful; }))
                    {
                        // Reached once per child answer. Only the call made after the last child
                        // succeeds passes the All check, and it copies every child's buffer to its
                        // address offset.
                        foreach (var cmd in commands)
                        {
                            var frpc = (FlashReadPacketCommand)cmd;
                            int flashOffset = frpc.flashAddress - this.flashAddress;
                            foreach (var b in frpc.readedData)
                            {
                                readedData[flashOffset++] = b;
                            }

                        }

                        isSuccessful = true;
                        // TrySetResult keeps the first outcome, so a success cannot replace a
                        // failure that already completed the task.
                        CommandCompletedSource.TrySetResult(true);
                    }
                }
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        protected override void onFaildAnswer()
        {
            try
            {
                if (parent != null)
                {
                    // если это child, тогда вызовем onFaildAnswer для parent, чтобы остановить все child команды
                    parent.onFaildAnswer();
                }
                else
                {
                    // если это parent, тогда записываем результат и выставляем CommandCompletedSource в false
                    isSuccessful = false;
                    // The awaiter of the task returned by Enqueue sees false. ReadedData is filled
                    // only on success, so it stays as allocated.
                    CommandCompletedSource.TrySetResult(false);
                }
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

    }
}
