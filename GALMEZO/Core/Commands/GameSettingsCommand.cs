/*
 * Packs a game set's settings into one 23-byte body sent with command code 20. Each color is
 * looked up by brightness and combined with its frequency in a 16-bit word. Timings and damages
 * are packed into bit fields, and the player number, the team number and the flags follow.
 * StopGameCommand also builds its color word through colorByBrightness.
 */
using GALMEZO.Core.Devices;
using System.Collections.Generic;
using BaseExtentionLibrary;
using BaseExtentionLibrary.Extentions;
using static GALMEZO.Core.Scripts.Team;
using GALMEZO.Core;
using GALMEZO.Core.Scripts;


namespace GALMEZO.Core.Commands
{
    public class GameSettingsCommand : Command
    {
        public GameSettingsCommand(GameSet device) : base(device)
        {
        }
        public GameSet gameSet => device as GameSet;
        protected override byte getCommand()
        {
            return 20;
        }

        public static ushort colorByBrightness(TeamColor color, byte brightness)
        {
            try
            {
                // Indexes the table by color and then by brightness. An unknown color or an
                // out-of-range index throws, and the error is logged against the type because a
                // static method has no instance.
                return Team.TeamColorBrightness[color][brightness];
            }
            catch
            {
                xLog.LogMethod(typeof(GameSettingsCommand));
                throw;
            }
        }
        protected override IEnumerable<byte> onPrepareBody(Base radioBase)
        {
            try
            {
                // The frequency is ORed in from bit 12 upward, and only the low two bytes of each
                // word are sent.
                byte[] color100 = BitConverterEx.GetBytesLittleEndian(colorByBrightness(gameSet.settings.color100, device.brightness) | ((byte)gameSet.settings.color100Frequency << 12));
                byte[] colorDeath = BitConverterEx.GetBytesLittleEndian(colorByBrightness(gameSet.settings.colorDeath, device.brightness) | ((byte)gameSet.settings.colorDeathFrequency << 12));
                byte[] colorDamaged = BitConverterEx.GetBytesLittleEndian(colorByBrightness(gameSet.settings.colorDamaged, device.brightness) | ((byte)gameSet.settings.colorDamagedFrequency << 12));
                // The unbreakable time fills the high nibble and the time between shots the low
                // nibble. In the next byte, health points start at bit 6 and the revival time
                // takes bits 0 to 5.
                byte unbreakableAndShotTimes = (byte)(((byte)gameSet.settings.timeUnbreakable << 4) | (byte)gameSet.settings.timeBetweenShots);
                byte healthAndRevival = (byte)(((byte)gameSet.settings.healthPoints << 6) | (byte)gameSet.settings.timeRevival);
                // Left, right, back and blaster damage fill the nibbles from high to low. For
                // example, 1, 2, 3 and 4 make 0x1234, which is sent as 34 12.
                byte[] damages = BitConverterEx.GetBytesLittleEndian(
                    (ushort)(((byte)gameSet.settings.damageFromEnemyLeft << 12) |
                    ((byte)gameSet.settings.damageFromEnemyRight << 8) |
                    ((byte)gameSet.settings.damageFromEnemyBack << 4) |
                    ((byte)gameSet.settings.damageFromEnemyBlaster)));
                // Bit 0 is set when zones are not used and bit 1 when the hand sensor is off, so 0
                // means both are on.
                byte flags = 0;
                if (!gameSet.settings.isZoneUsed) flags |= 0x01;
                if (!gameSet.isHandSensorEnabled) flags |= 0x02;

                // The color100 word is repeated five times before the death and damaged words. The
                // order and count of bytes here are the exact layout sent to the device.
                return new byte[] {
                color100[0], color100[1],
                color100[0], color100[1],
                color100[0], color100[1],
                color100[0], color100[1],
                color100[0], color100[1],
                colorDeath[0], colorDeath[1],
                colorDamaged[0], colorDamaged[1],
                unbreakableAndShotTimes,
                healthAndRevival,
                gameSet.currentPlayerId,
                gameSet.team.teamNumber,
                (byte)(gameSet.settings.isFriendlyFireEnabled ? 0x01 : 0x00),
                damages[0], damages[1],
                (byte)gameSet.settings.timeShock,
                flags
            };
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
