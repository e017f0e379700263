using System;
using System.Linq;
using System.Net;
using GALMEZO.Core;
using GALMEZO.Core.Commands;
using GALMEZO.Core.Devices;
using GALMEZO.Core.Scripts;
using Xunit;
using static GALMEZO.Core.Scripts.Team;

namespace GALMEZO.Tests
{
    /// <summary>
    /// The frames the game flow sends to a game set and the events it reads back. A game set needs the program's
    /// database and scenarios, as its first start leaves them in its data folder: under Mono the database model
    /// does not load (shared/NOTES.md), so there these tests are skipped.
    /// </summary>
    public class RadioTests
    {
        public sealed class ProgramDataFactAttribute : FactAttribute
        {
            public ProgramDataFactAttribute()
            {
                if (Type.GetType("Mono.Runtime") != null)
                {
                    Skip = "needs the program's database, which does not load under Mono";
                }
            }
        }

        // no adapter: only its power is read (bits 5-6 of the command byte)
        private static readonly Base radioBase = new Base(new byte[12], null, IPAddress.Loopback) { power = Base.Power.power_18dBm };

        // a scenario without rules, its game sets prepared as at the start of a game
        private class Scenario : Script
        {
            public GameSet Join(byte id)
            {
                core.selectedScript = this;
                var gameSet = core.gameSets.First(g => g.ID == id);
                moveDevice(gameSet, null, teams[0]);
                prepareGameSets();
                return gameSet;
            }
        }

        private static GameSet gameSetInGame(byte id)
        {
            typeof(Core.Core).Assembly.GetType("GALMEZO.Database.DatabaseContext").GetMethod("Initialize").Invoke(null, new object[] { null });
            var gameSet = new Scenario().Join(id);
            gameSet.settings = new DeviceSettings
            {
                color100 = TeamColor.red,
                color100Frequency = TeamColorFrequency.tcfOff,
                colorDeath = TeamColor.red,
                colorDeathFrequency = TeamColorFrequency.tcf1_0s,
                colorDamaged = TeamColor.red,
                colorDamagedFrequency = TeamColorFrequency.tcf0_2s,
                timeUnbreakable = TimeUnbreakable.tu0_7s,
                timeBetweenShots = TimeBetweenShots.tbs0_50s,
                healthPoints = HealthPoints.hp10,
                timeRevival = TimeRevival.tr5,
                timeShock = TimeShock.ts0_75s,
                damageFromEnemyLeft = Damage.d1,
                damageFromEnemyRight = Damage.d1,
                damageFromEnemyBack = Damage.d2,
                damageFromEnemyBlaster = Damage.d3,
                isZoneUsed = true,
                isFriendlyFireEnabled = false
            };
            gameSet.brightness = 100;
            gameSet.isHandSensorEnabled = true;
            return gameSet;
        }

        [ProgramDataFact]
        public void GameFlowFramesForAGameSet()
        {
            // game set 1 (radio address 0x0D), player 0 of team 0; frame [address][length][command | 0x80 (answer) | power << 5][body]
            var gameSet = gameSetInGame(0);

            // red 100 % = 0x002A, frequency in the high nibble; unbreakable << 4 | between shots; HP << 6 | revival;
            // player id; team; friendly fire; damage left/right/back/blaster nibbles; shock; flags
            Assert.Equal(new byte[] { 0x0D, 0x18, 0xF4,
                0x2A, 0x00, 0x2A, 0x00, 0x2A, 0x00, 0x2A, 0x00, 0x2A, 0x00, 0x2A, 0x50, 0x2A, 0x10,
                0x71, 0x85, 0x00, 0x00, 0x00, 0x23, 0x11, 0x03, 0x00 },
                new GameSettingsCommand(gameSet).prepareBody(radioBase));
            Assert.Equal(new byte[] { 0x0D, 0x01, 0xF2 }, new StartGameCommand(gameSet).prepareBody(radioBase));
            Assert.Equal(new byte[] { 0x0D, 0x03, 0xF5, 0x00, 0x00 }, new EventsCommand(gameSet).prepareBody(radioBase));
            Assert.Equal(new byte[] { 0x0D, 0x02, 0xF7, 0x81 }, new RoundStopCommand(gameSet, 1).prepareBody(radioBase));
            Assert.Equal(new byte[] { 0x0D, 0x02, 0xF6, 0x81 }, new RoundNewCommand(gameSet, 1).prepareBody(radioBase));
            Assert.Equal(new byte[] { 0x0D, 0x04, 0xF3, 0x2A, 0x50, 0x0A },
                new StopGameCommand(gameSet, TeamColor.red, TeamColorFrequency.tcf1_0s, 10).prepareBody(radioBase));
        }

        [ProgramDataFact]
        public void EventsAnswerBecomesPlayerEvents()
        {
            // game set 2 (radio address 0x13) plays as player 0; an event is player id | code << 6
            var gameSet = gameSetInGame(1);

            // [length][status][count][first event id LE]: revival (own id, 1), hit in the back by player 5 (zone 2), shot (own id, 2)
            new EventsCommand(gameSet).onAnswerReceived(radioBase, new byte[] { 7, (byte)CommandErrorCode.CANCELLED, 3, 0, 0, 0x40, 0x85, 0x80 });
            Assert.Equal(10 - 2, gameSet.healthPoints);
            Assert.Equal(1, gameSet.shoots);
            Assert.Equal(GameSet.PlayerState.Normal, gameSet.playerState);
            Assert.Same(radioBase, gameSet.radioBase);

            // died (own id, 0)
            new EventsCommand(gameSet).onAnswerReceived(radioBase, new byte[] { 5, (byte)CommandErrorCode.CANCELLED, 1, 3, 0, 0x00 });
            Assert.Equal(1, gameSet.deathsCount);
            Assert.Equal(0, gameSet.healthPoints);
            Assert.Equal(GameSet.PlayerState.Death, gameSet.playerState);

            // the next poll asks from event 4 on
            Assert.Equal(new byte[] { 0x13, 0x03, 0xF5, 0x04, 0x00 }, new EventsCommand(gameSet).prepareBody(radioBase));

            // no answer: the game set's base is forgotten and the command goes to every radio base
            new EventsCommand(gameSet).onAnswerReceived(radioBase, new byte[] { 0x00 });
            Assert.Null(gameSet.radioBase);
        }
    }
}
