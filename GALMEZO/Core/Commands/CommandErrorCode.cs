namespace GALMEZO.Core.Commands
{
    /// <summary>
    /// Status byte of a device's answer relayed by a radio base: [length][status][data]
    /// </summary>
    public enum CommandErrorCode : byte
    {
        /// <summary>
        /// The device took the command and the base stopped waiting for it: the answer data follow
        /// (the same 0x00 that PacketCommand checks for every command of a packet)
        /// </summary>
        CANCELLED = 0x00,

        /// <summary>
        /// The device was busy: the command is to be sent again
        /// </summary>
        RETRY = 0x01
    }
}
