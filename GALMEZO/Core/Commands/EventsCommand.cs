/*
 * Polls a game set for the events it recorded since the last poll and turns each one into a call
 * on that GameSet. The request body is the stored lastEventId. The answer carries a count, the id
 * of its first event and one byte per event. onOkAnswer moves lastEventId past the received batch,
 * so the next request continues from there.
 */
using System.Collections.Generic;
using GALMEZO.Core;
using GALMEZO.Core.Devices;
using static GALMEZO.Core.Scripts.Team;
using GALMEZO.Core.Scripts;
using GALMEZO.Core.Commands;
using BaseExtentionLibrary;
using BaseExtentionLibrary.Extentions;

namespace GALMEZO.Core.Commands
{
    public class EventsCommand : Command
    {

        public EventsCommand(GameSet device) : base(device)
        {

        }

        public GameSet gameSet => device as GameSet;



        /// <summary>
        /// The values match the two-bit zone field decoded in onOkAnswer, so each of the four codes
        /// has a member.
        /// </summary>
        public enum Zone
        {
            Left = 0,
            Right = 1,
            Back = 2,
            Blaster = 3
        }

        protected override byte getCommand()
        {
            return 21;
        }

        protected override IEnumerable<byte> onPrepareBody(Base radioBase)
        {
            try
            {
                // The whole body is the stored lastEventId in little-endian order.
                return BitConverterEx.GetBytesLittleEndian((this.device as GameSet).lastEventId);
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
                byte count = data[0];
                // Bytes 1 and 2 hold the first event id. lastEventId becomes that id plus count:
                // for example, 10 and 3 give 13, and the ushort cast wraps a sum above 65535. An
                // answer shorter than three bytes throws here, and the exception is logged and
                // rethrown.
                ushort firstEvent = BitConverterEx.ToUInt16LittleEndian(data, 1);

                (this.device as GameSet).lastEventId = (ushort)(firstEvent + count);

                // Event bytes start at index 3, and every remaining byte is read as an event;
                // count does not bound this loop.
                for (int i = 3; i < data.Length; i++)
                {
                    byte incomingPlayer = data[i];
                    // The low six bits give the player number, 0 to 63, and the top two bits give
                    // the zone, 0 to 3. For example, 0x85 is player 5, zone 2.
                    byte shootingPlayer = (byte)(incomingPlayer & 0x3F);
                    int incomingZone = (incomingPlayer & 0xC0) >> 6;

                    // When the byte names the current player, the zone code picks a state call: 0
                    // died, 1 revival, 2 shot made, and 3 is ignored. Any other player number goes
                    // to onPlayerGetDemage together with the decoded zone.
                    if (gameSet.currentPlayerId == shootingPlayer)
                    {
                        switch (incomingZone)
                        {
                            case 0:
                                gameSet.onPlayerDied();
                                break;
                            case 1:
                                gameSet.onPlayerRevival();
                                break;
                            case 2:
                                gameSet.onPlayerMakeShoot();
                                break;
                            case 3:
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        gameSet.onPlayerGetDemage((Zone)incomingZone, shootingPlayer);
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
        }
    }
}
