/*
 * Sends command code 10 with an empty body to one device, never as a broadcast. Retries are turned
 * on and the default retry count is set to 1000; neither answer hook does anything.
 */
using GALMEZO.Core.Devices;
using BaseExtentionLibrary;
using System.Collections.Generic;
using GALMEZO.Core.Scripts;
using GALMEZO.Core;


namespace GALMEZO.Core.Commands
{
    public class FlashClearCommand : Command
    {
        public FlashClearCommand(Device device) : base(device)
        {
            this.useRetry = true;
            this.isBroadcastEnabled = false;
            this.retry_count_default = 1000;
        }
        protected override byte getCommand()
        {
            return 10;
        }

        protected override IEnumerable<byte> onPrepareBody(Base radioBase)
        {
            // The body is empty, so the command code alone carries the request.
            return new byte[0];
        }

        protected override void onOkAnswer(byte[] data)
        {
        }

        protected override void onFaildAnswer()
        {
        }

    }
}
