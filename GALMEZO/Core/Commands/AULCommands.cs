namespace GALMEZO.Core.Commands
{
    /// <summary>
    /// Opcodes of the game bases (AUL) on the LAN, sent with NetAdapter.sendCommandAsync(aul, opcode, data),
    /// and the codes inside their data
    /// </summary>
    public static class AULCommands
    {
        /// <summary>
        /// data = set blocks, each [code][values]; answer = [status]
        /// </summary>
        public const byte SET_STATE = 0x10;

        /// <summary>
        /// data = [last event id LE]; answer = [count][first event id LE], then per event [code][value][value]
        /// </summary>
        public const byte EVENTS = 0x11;

        /// <summary>
        /// Erases the sound flash; answer = [status], not 0 while the erasing goes on
        /// </summary>
        public const byte FLASH_ERASE = 0x12;

        /// <summary>
        /// data = [sector LE][256 bytes]; answer = [status]
        /// </summary>
        public const byte FLASH_WRITE = 0x13;

        /// <summary>
        /// Only the first byte of an answer is compared with this.
        /// </summary>
        public const byte STATUS_OK = 0x00;

        //set blocks
        public const byte BLOCK_RGB = 0x01;
        /// <summary>
        /// One value byte: the TeamColorFrequency.
        /// </summary>
        public const byte BLOCK_RGB_FREQUENCY = 0x02;
        /// <summary>
        /// Values are output, then state.
        /// </summary>
        public const byte BLOCK_OUTPUT_STATE = 0x03;
        /// <summary>
        /// Values are sound number, then volume position.
        /// </summary>
        public const byte BLOCK_PLAY_SOUND = 0x04;
        /// <summary>
        /// Values are IR transmitter, power position, then IR data.
        /// </summary>
        public const byte BLOCK_SEND_IR_DATA = 0x05;
        public const byte BLOCK_ENERGIZER_COUNT = 0x06;

        //events
        /// <summary>
        /// [code][IR receiver][IR data: team &lt;&lt; 6 | player id]
        /// </summary>
        public const byte EVENT_DAMAGED = 0x00;

        /// <summary>
        /// [code][input][state]
        /// </summary>
        public const byte EVENT_INPUT_STATE_CHANGED = 0x01;

        /// <summary>
        /// [code][0][0]
        /// </summary>
        public const byte EVENT_SENT_IR_DATA = 0x02;

        /// <summary>
        /// Events follow the 3-byte header of the answer, three bytes each.
        /// </summary>
        public const int EVENT_LENGTH = 3;
    }
}
