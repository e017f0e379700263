/*
 * Sends command code 18 with an empty body and keeps the base command's retry and broadcast
 * settings; both answer hooks are empty.
 */
using GALMEZO.Core.Devices;
using System.Collections.Generic;
using GALMEZO.Core.Scripts;
using GALMEZO.Core;


namespace GALMEZO.Core.Commands
{
    public class StartGameCommand : Command
    {
        public StartGameCommand(Device device) : base(device)
        {
        }
        protected override byte getCommand()
        {
            return 18;
        }

        protected override IEnumerable<byte> onPrepareBody(Base radioBase)
        {
            // There are no parameters, so the command code is the whole request.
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
