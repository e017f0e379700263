using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using BaseExtentionLibrary;
using BaseExtentionLibrary.Extentions;
using GALMEZO.Core.Commands;

namespace GALMEZO.Core
{
    /// <summary>
    /// Radio base: a device on the LAN (UDP 8505, datagrams built by NetAdapter:
    /// [serial number 12][datagram id LE][opcode][data], answered with opcode | 0x80)
    /// that passes the commands of the game sets over the radio and returns their answers.
    /// </summary>
    public class Base : INotifyPropertyChanged
    {
        /// <summary>
        /// Serial number every base answers to (the scan of NetAdapter)
        /// </summary>
        public static byte[] SN_BROADCAST = { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };

        /// <summary>
        /// Radio transfer: data = command frames [address][length][command][body]... (Command.prepareBody);
        /// answer = one frame per command, [length][status][data], or [0x00] when the device did not answer
        /// </summary>
        protected const byte RADIO_TRANSFER = 0x02;

        /// <summary>
        /// Settings of the radio base: data = [chanel][power]
        /// </summary>
        protected const byte RADIO_SETTINGS = 0x03;

        /// <summary>
        /// Sends are repeated until the base answers at all. What the answer holds is not checked.
        /// </summary>
        protected const int SETTINGS_RETRY_COUNT = 20;

        /// <summary>
        /// What a command gets when the base did not answer in time
        /// </summary>
        protected static readonly byte[] NO_ANSWER = { 0x00 };

        /// <summary>
        /// Output power of the radio, two bits of the command byte (Command.prepareBody)
        /// </summary>
        public enum Power : byte
        {
            /// <summary>
            /// The value is shifted into bits 5 and 6 of the command byte. 3 gives 0x60; bit 7 is
            /// the answer flag.
            /// </summary>
            power_0dBm = 0,
            power_6dBm = 1,
            power_12dBm = 2,
            power_18dBm = 3
        }

        /// <summary>
        /// Radio channel of the base; the game sets are told the channels in use by their numbers
        /// (AvailableChanelsCommand, 31 channels when no base is known)
        /// </summary>
        public enum Chanel : byte
        {
            /// <summary>
            /// chanel_01 is 0, so the byte sent is one less than the number in the name.
            /// </summary>
            chanel_01, chanel_02, chanel_03, chanel_04, chanel_05, chanel_06, chanel_07, chanel_08,
            chanel_09, chanel_10, chanel_11, chanel_12, chanel_13, chanel_14, chanel_15, chanel_16,
            chanel_17, chanel_18, chanel_19, chanel_20, chanel_21, chanel_22, chanel_23, chanel_24,
            chanel_25, chanel_26, chanel_27, chanel_28, chanel_29, chanel_30, chanel_31
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(params string[] propertyNames) => INotifyPropertyChangedEx.NotifyPropertyChanged(this, PropertyChanged, propertyNames);

        public byte[] serialNumber { get; }
        public NetAdapter adapter { get; }
        public IPAddress address { get; }

        public byte major { get; set; }
        public byte minor { get; set; }
        public DateTime manufactureDate { get; set; }

        /// <summary>
        /// Passes commands to the game sets (game bases do not)
        /// </summary>
        public virtual bool isRadio => true;

        private string _name;
        public string name
        {
            get => _name;
            set
            {
                _name = value;
                NotifyPropertyChanged(nameof(name));
            }
        }

        private bool _isEnabled;
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                NotifyPropertyChanged(nameof(IsEnabled));
            }
        }

        private Power _power;
        public Power power
        {
            get => _power;
            set
            {
                _power = value;
                NotifyPropertyChanged(nameof(power));
                // Before connect only the fields change, and connect then sends both. The send is
                // not awaited, and its errors are logged inside it.
                if (isConnected)
                {
                    sendSettingsAsync();
                }
            }
        }

        private Chanel _chanel;
        public Chanel chanel
        {
            get => _chanel;
            set
            {
                _chanel = value;
                NotifyPropertyChanged(nameof(chanel));
                if (isConnected)
                {
                    sendSettingsAsync();
                }
            }
        }

        /// <summary>
        /// Set by connect. From then on, every change of channel or power is sent.
        /// </summary>
        private bool isConnected;
        private readonly ConcurrentQueue<Command> commands = new ConcurrentQueue<Command>();
        /// <summary>
        /// This counts the queued commands, so the sender loop sleeps while the queue is empty.
        /// </summary>
        private readonly SemaphoreSlim commandsCount = new SemaphoreSlim(0);

        public Base(byte[] serialNumber, NetAdapter adapter, IPAddress address)
        {
            try
            {
                this.serialNumber = serialNumber;
                this.adapter = adapter;
                this.address = address;

                // The sender loop starts with the instance and has no exit. Commands queued before
                // connect are sent too.
                Task.Run(sendCommandsAsync);
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        /// <summary>
        /// Sends the base its channel and power (Core.addBase, once the settings are read from the database)
        /// </summary>
        public virtual void connect()
        {
            try
            {
                isConnected = true;
                sendSettingsAsync();
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        private async Task sendSettingsAsync()
        {
            try
            {
                // Channel and power are read once, when this send starts. A later change starts
                // its own send.
                var data = new byte[] { (byte)chanel, (byte)power };
                for (int i = 0; i < SETTINGS_RETRY_COUNT; i++)
                {
                    if (await adapter.sendCommandAsync(this, RADIO_SETTINGS, data).ConfigureAwait(false) != null)
                    {
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                xLog.LogException(e);
            }
        }

        /// <summary>
        /// Puts the command in the queue of the base; the answer (or NO_ANSWER) goes to Command.onAnswerReceived
        /// </summary>
        public void enqueueCommand(Command command)
        {
            try
            {
                commands.Enqueue(command);
                // The enqueue comes first and the release second, so a woken sender finds the
                // item.
                commandsCount.Release();
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        /// <summary>
        /// The base carries one radio transfer at a time: the commands go out in turn
        /// </summary>
        private async Task sendCommandsAsync()
        {
            while (true)
            {
                await commandsCount.WaitAsync().ConfigureAwait(false);
                if (!commands.TryDequeue(out Command command))
                {
                    continue;
                }

                // A timeout or exception reaches the command as [0x00], the same as a device that
                // did not answer.
                byte[] answer = NO_ANSWER;
                try
                {
                    // This base is passed in so that its own radio power goes into the command
                    // byte.
                    var result = await adapter.sendCommandAsync(this, RADIO_TRANSFER, command.prepareBody(this).ToArray()).ConfigureAwait(false);
                    if (result != null)
                    {
                        answer = result.Value.data;
                    }
                }
                catch (Exception e)
                {
                    xLog.LogException(e);
                }

                // the command may enqueue itself again or finish a game event: not on the queue of the base
                Task.Run(() => command.onAnswerReceived(this, answer));
            }
        }
    }
}
