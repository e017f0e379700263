/*
 * Sends command code 15 to a game set with a one-byte body that holds NewNumber, the value given
 * at construction; neither answer hook does anything.
 */
using System.Collections.Generic;
using GALMEZO.Core;
using GALMEZO.Core.Devices;
using static GALMEZO.Core.Scripts.Team;
using GALMEZO.Core.Scripts;
using GALMEZO.Core.Commands;
using BaseExtentionLibrary;

namespace GALMEZO.Core.Commands
{
    public class ChangeNumberCommand : Command
    {
        public ChangeNumberCommand(GameSet device, byte newNumber):base(device)
        {
            NewNumber = newNumber;
        }

        /// <summary>
        /// The constructor takes a GameSet, so this cast returns that same object.
        /// </summary>
        public GameSet gameSet => device as GameSet;
        /// <summary>
        /// Номер игрока
        /// </summary>
        public byte NewNumber { get; }


        protected override byte getCommand()
        {
            return 15;
        }

        protected override IEnumerable<byte> onPrepareBody(Base radioBase)
        {
            try
            {
                // A single byte, so the value sent is NewNumber exactly, from 0 to 255.
                return new byte[] { NewNumber };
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
