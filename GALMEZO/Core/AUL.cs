using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using BaseExtentionLibrary;
using BaseExtentionLibrary.Extentions;
using GALMEZO.Core.Scripts;
using static GALMEZO.Core.Commands.AULCommands;

namespace GALMEZO.Core
{
    /// <summary>
    /// Game base: a device on the LAN with IR receivers and an IR transmitter, an RGB light, four outputs,
    /// two inputs and sounds. It reports what happens to it when asked for its events.
    /// </summary>
    public class AUL : Base
    {
        /// <summary>
        /// This is the number of sends made until the game base answers at all. FlashEraseAsync
        /// sends only once, because its caller asks again.
        /// </summary>
        protected const int RETRY_COUNT = 20;
        /// <summary>
        /// This is the pause after each poll for events, whether it succeeded or failed, before the
        /// next one is sent.
        /// </summary>
        protected const int EVENTS_PERIOD_MS = 100;

        /// <summary>
        /// teamId and playerId are the upper two and the lower six bits of the IR data byte.
        /// </summary>
        public delegate void AulDamagedEventHandler(AUL sender, int chanelId, int teamId, int playerId);
        public delegate void AulInputChanelStateChangedEventHandler(AUL sender, InputState state, Inputs chanel);
        public delegate void AulSentIrDataEventHandler(AUL sender);

        /// <summary>
        /// An IR receiver of the base got a shot
        /// </summary>
        public event AulDamagedEventHandler AulDamagedEvent;
        public event AulInputChanelStateChangedEventHandler AulInputChanelStateChangedEvent;
        public event AulSentIrDataEventHandler AulSentIrDataEvent;

        public enum Inputs : byte
        {
            First,
            Second
        }

        public enum InputState : byte
        {
            Low,
            High
        }

        /// <summary>
        /// The byte sent is the position (0 to 7), not the percent.
        /// </summary>
        public enum IrPower : byte
        {
            power5,
            power10,
            power15,
            power25,
            power35,
            power50,
            power70,
            power100
        }

        /// <summary>
        /// Percent, a key of Team.TeamColorBrightness
        /// </summary>
        public enum Brightness : byte
        {
            brightnessOff = 0,
            brightness25 = 25,
            brightness50 = 50,
            brightness75 = 75,
            brightness100 = 100
        }

        public enum OutputStates : byte
        {
            Low,
            High
        }

        public enum Outputs : byte
        {
            First,
            Second,
            Third,
            Fourth
        }

        /// <summary>
        /// The byte sent is the position (0 to 10), not the percent.
        /// </summary>
        public enum SoundVolume : byte
        {
            soundVolumeOff,
            soundVolume10,
            soundVolume20,
            soundVolume30,
            soundVolume40,
            soundVolume50,
            soundVolume60,
            soundVolume70,
            soundVolume80,
            soundVolume90,
            soundVolume100
        }

        /// <summary>
        /// A part of the state of a game base, sent with SetState: [code][values]
        /// </summary>
        public abstract class SetBlock
        {
            protected AUL aul;

            protected SetBlock(AUL aul)
            {
                this.aul = aul;
            }

            protected abstract byte code { get; }
            protected abstract byte[] values { get; }

            /// <summary>
            /// Blocks are joined by SetState with no length or separator between them.
            /// </summary>
            public IEnumerable<byte> getBytes()
            {
                return new[] { code }.Concat(values);
            }
        }

        public class RGBSetBlock : SetBlock
        {
            private readonly ushort color;

            public RGBSetBlock(Team.TeamColor color, Brightness brightness, AUL aul) : base(aul)
            {
                // The percent itself (0, 25 ... 100) is the second key, not the position in the
                // enum.
                this.color = Team.TeamColorBrightness[color][(byte)brightness];
            }

            protected override byte code => BLOCK_RGB;
            /// <summary>
            /// Two bytes, low byte first.
            /// </summary>
            protected override byte[] values => color.GetBytesLittleEndian();
        }

        public class RGBFrequencySetBlock : SetBlock
        {
            private readonly Team.TeamColorFrequency frequency;

            public RGBFrequencySetBlock(Team.TeamColorFrequency frequency, AUL aul) : base(aul)
            {
                this.frequency = frequency;
            }

            protected override byte code => BLOCK_RGB_FREQUENCY;
            protected override byte[] values => new[] { (byte)frequency };
        }

        public class ChangeOutputStateSetBlock : SetBlock
        {
            private readonly OutputStates state;
            private readonly Outputs output;

            public ChangeOutputStateSetBlock(OutputStates state, Outputs output, AUL aul) : base(aul)
            {
                this.state = state;
                this.output = output;
            }

            protected override byte code => BLOCK_OUTPUT_STATE;
            /// <summary>
            /// Output goes before state, which is the reverse of the constructor's order.
            /// </summary>
            protected override byte[] values => new[] { (byte)output, (byte)state };
        }

        public class PlayeSoundSetBlock : SetBlock
        {
            private readonly byte sound;
            private readonly SoundVolume volume;

            public PlayeSoundSetBlock(byte sound, SoundVolume volume, AUL aul) : base(aul)
            {
                this.sound = sound;
                this.volume = volume;
            }

            protected override byte code => BLOCK_PLAY_SOUND;
            protected override byte[] values => new[] { sound, (byte)volume };
        }

        public class SendIrDataSetBlock : SetBlock
        {
            private readonly int chanel;
            private readonly IrPower power;
            private readonly byte data;

            /// <param name="chanel">IR transmitter</param>
            /// <param name="data">team &lt;&lt; 6 | id, as the game sets shoot</param>
            public SendIrDataSetBlock(int chanel, IrPower power, byte data, AUL aul) : base(aul)
            {
                this.chanel = chanel;
                this.power = power;
                this.data = data;
            }

            protected override byte code => BLOCK_SEND_IR_DATA;
            /// <summary>
            /// The values are transmitter, power position, then IR data.
            /// </summary>
            protected override byte[] values => new[] { (byte)chanel, (byte)power, data };
        }

        /// <summary>
        /// Command broadcasts skip bases that return false here, so game bases never carry radio
        /// commands.
        /// </summary>
        public override bool isRadio => false;

        /// <summary>
        /// This is the id to ask for next. It starts at 0 and wraps at 65535.
        /// </summary>
        private ushort lastEventId;

        public AUL(byte[] serialNumber, NetAdapter adapter, IPAddress address) : base(serialNumber, adapter, address)
        {
        }

        /// <summary>
        /// Besides the settings, starts asking the game base for its events
        /// </summary>
        public override void connect()
        {
            try
            {
                base.connect();
                // Polling starts only if sending the settings did not throw.
                beginEventsRequaring();
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        public Task<bool> SetState(params SetBlock[] blocks)
        {
            try
            {
                // All blocks go in one datagram, in the order given.
                return sendAsync(SET_STATE, blocks.SelectMany(b => b.getBytes()).ToArray(), RETRY_COUNT);
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        /// <summary>
        /// false while the game base has not erased its sounds yet (the caller asks again)
        /// </summary>
        public Task<bool> FlashEraseAsync()
        {
            try
            {
                // There is one try only, so no answer gives false, the same as "still erasing".
                return sendAsync(FLASH_ERASE, new byte[0], 1);
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        public Task<bool> FlashWriteAsync(ushort sector, byte[] data)
        {
            try
            {
                // The sector number goes low byte first, ahead of the data.
                return sendAsync(FLASH_WRITE, sector.GetBytesLittleEndian().Concat(data).ToArray(), RETRY_COUNT);
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        /// <summary>
        /// Sends until the game base answers (at most retryCount times); true when it answers STATUS_OK
        /// </summary>
        protected async Task<bool> sendAsync(byte opcode, byte[] data, int retryCount)
        {
            try
            {
                for (int i = 0; i < retryCount; i++)
                {
                    var answer = await adapter.sendCommandAsync(this, opcode, data).ConfigureAwait(false);
                    // A null result means no answer in time. Any answer ends the loop, even one
                    // with a failing status, so only silence is retried.
                    if (answer != null)
                    {
                        return answer.Value.data[0] == STATUS_OK;
                    }
                }
                return false;
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        protected void beginEventsRequaring()
        {
            try
            {
                // The loop has no exit. An error is logged, and polling goes on after the pause.
                Task.Run(async () =>
                {
                    while (true)
                    {
                        try
                        {
                            var answer = await adapter.sendCommandAsync(this, EVENTS, lastEventId.GetBytesLittleEndian()).ConfigureAwait(false);
                            if (answer != null)
                            {
                                onEventsAnswer(answer.Value.data);
                            }
                        }
                        catch (Exception e)
                        {
                            xLog.LogException(e);
                        }
                        await Task.Delay(EVENTS_PERIOD_MS).ConfigureAwait(false);
                    }
                });
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        /// <summary>
        /// [count][first event id LE], then the events
        /// </summary>
        protected void onEventsAnswer(byte[] data)
        {
            try
            {
                byte count = data[0];
                ushort firstEvent = data.ToUInt16LittleEndian(1);

                // The next request starts past the events just received. First id 10 and count 3
                // give 13; the sum wraps at 65536.
                lastEventId = (ushort)(firstEvent + count);

                // Events start after the 3-byte header. The loop goes by the data length, not by
                // count, and a partial event at the end is ignored.
                for (int i = 3; i + EVENT_LENGTH <= data.Length; i += EVENT_LENGTH)
                {
                    // Unknown event codes are skipped.
                    switch (data[i])
                    {
                        case EVENT_DAMAGED:
                            // IR data 0x85 gives team 2, player 5.
                            AulDamagedEvent?.Invoke(this, data[i + 1], data[i + 2] >> 6, data[i + 2] & 0x3F);
                            break;
                        case EVENT_INPUT_STATE_CHANGED:
                            // The bytes come as input then state, but the handler takes state
                            // first.
                            AulInputChanelStateChangedEvent?.Invoke(this, (InputState)data[i + 2], (Inputs)data[i + 1]);
                            break;
                        case EVENT_SENT_IR_DATA:
                            AulSentIrDataEvent?.Invoke(this);
                            break;
                    }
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
