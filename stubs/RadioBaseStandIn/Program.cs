// Stand-in for the GALMEZO radio base, a device on the LAN that is not rebuilt here (own code, not the device's firmware).
// It listens on UDP 8505 of the address it is given, answers the scan of NetAdapter (opcode 0x01, answer 0x81) with its
// serial number and version, takes its channel and power (0x03) and passes the command frames of Command.prepareBody
// (0x02) to a few emulated game sets, which answer the way the program reads them (Command.onAnswerReceived,
// PacketCommand, InfoCommand, RamReadCommand, FlashReadPacketCommand, EventsCommand). With --gamebase it is also a game
// base at the same address (AUL, version major 2), which answers the opcodes of AULCommands the way AUL reads them.
//
// Usage: RadioBaseStandIn.exe [address] [--gamesets 1,2,3] [--event N:B[,B...]]... [--gamebase]
//   address     where to listen (default 127.0.0.1)
//   --gamesets  numbers of the game sets that answer, as the program shows them (1..64, default 1,2,3)
//   --event     events that game set N reports to the events poll, each a byte: player id | code << 6
//               (its own player id: code 0 died, 1 revival, 2 shot; another player's id: hit by that player,
//               code = zone 0 left, 1 right, 2 back, 3 blaster). Player ids are given at the game start, from 0.
//               N = 0: events of the game base, three bytes each, [code][value][value] (AULCommands: 0 hit on IR
//               receiver value by team << 6 | player id, 1 input value in state value, 2 IR data sent)
//   --gamebase  also a game base, serial number STANDIN00002: set state, events, flash erase (3 s, "busy" meanwhile)
//               and flash write; it keeps and prints what is written
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace RadioBaseStandIn
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var address = IPAddress.Loopback;
            var gameSets = new List<int> { 1, 2, 3 };
            var events = new Dictionary<int, List<byte>>();
            var isGameBase = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--gamesets")
                {
                    gameSets = args[++i].Split(',').Select(int.Parse).ToList();
                }
                else if (args[i] == "--event")
                {
                    var parts = args[++i].Split(':');
                    var number = int.Parse(parts[0]);
                    if (!events.ContainsKey(number))
                    {
                        events[number] = new List<byte>();
                    }
                    events[number].AddRange(parts[1].Split(',').Select(parseByte));
                }
                else if (args[i] == "--gamebase")
                {
                    isGameBase = true;
                }
                else
                {
                    address = IPAddress.Parse(args[i]);
                }
            }

            var radioBase = new RadioBase(address, gameSets, events, isGameBase);
            Console.WriteLine($"Radio base stand-in {Encoding.ASCII.GetString(radioBase.SerialNumber)} on {address}:{RadioBase.PORT}, game sets {string.Join(",", gameSets)}"
                + (isGameBase ? $", game base {Encoding.ASCII.GetString(GameBase.SerialNumber)}" : ""));
            radioBase.Run();
        }

        static byte parseByte(string s)
        {
            return s.StartsWith("0x") ? byte.Parse(s.Substring(2), NumberStyles.HexNumber) : byte.Parse(s);
        }
    }

    /// <summary>
    /// Datagram: [serial number 12][datagram id LE][opcode][data]; the answer has the base's serial number,
    /// the same id and opcode | 0x80
    /// </summary>
    public class RadioBase : IDisposable
    {
        public const int PORT = 8505;
        const byte SCAN = 0x01;
        const byte RADIO_TRANSFER = 0x02;
        const byte RADIO_SETTINGS = 0x03;
        const byte VERSION_MINOR = 0;
        const byte VERSION_MAJOR = 1; // a radio base (2, 3, 4 are game bases)
        static readonly DateTime MANUFACTURED = new DateTime(2020, 1, 1);
        static readonly byte[] SN_BROADCAST = Enumerable.Repeat((byte)0xFF, 12).ToArray();

        // radio addresses of the game sets by number - 1 (Device.DEVICE_ADDRESSES)
        static readonly byte[] DEVICE_ADDRESSES = {
            0x0D, 0x13, 0x15, 0x16, 0x19, 0x1A, 0x1B, 0x23, 0x25, 0x26, 0x29, 0x2A, 0x2B, 0x2C, 0x2D, 0x31,
            0x32, 0x33, 0x34, 0x35, 0x36, 0x45, 0x46, 0x49, 0x4A, 0x4B, 0x4C, 0x4D, 0x51, 0x52, 0x53, 0x54,
            0x56, 0x58, 0x59, 0x5A, 0x62, 0x63, 0x64, 0x65, 0x66, 0x68, 0x69, 0x6A, 0x6C, 0x89, 0x8A, 0x8B,
            0x8C, 0x8D, 0x91, 0x92, 0x93, 0x94, 0x95, 0x96, 0x98, 0x99, 0x9A, 0xA2, 0xA3, 0xA4, 0xA5, 0xA6
        };

        public byte[] SerialNumber { get; } = Encoding.ASCII.GetBytes("STANDIN00001");
        readonly UdpClient udp;
        readonly List<GameSet> gameSets;
        readonly GameBase gameBase;
        bool closed;

        public RadioBase(IPAddress address, IEnumerable<int> gameSetNumbers, Dictionary<int, List<byte>> events, bool isGameBase)
        {
            gameSets = gameSetNumbers.Select(n => new GameSet(n, DEVICE_ADDRESSES[n - 1], events.ContainsKey(n) ? events[n] : new List<byte>())).ToList();
            gameBase = isGameBase ? new GameBase(events.ContainsKey(0) ? events[0] : new List<byte>()) : null;
            udp = new UdpClient(new IPEndPoint(address, PORT));
        }

        public void Run()
        {
            try
            {
                while (true)
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    var dgram = udp.Receive(ref from);
                    foreach (var answer in new[] { handle(dgram, SerialNumber, execute), gameBase == null ? null : handle(dgram, GameBase.SerialNumber, gameBase.Execute) })
                    {
                        if (answer != null)
                        {
                            udp.Send(answer, answer.Length, from);
                        }
                    }
                }
            }
            catch (Exception) when (closed)
            {
            }
        }

        public void Dispose()
        {
            closed = true;
            udp.Close();
        }

        /// <summary>
        /// The answer of the device with this serial number (execute: opcode, data), or null when it does not answer
        /// </summary>
        static byte[] handle(byte[] dgram, byte[] serialNumber, Func<byte, byte[], byte[]> execute)
        {
            if (dgram.Length < 15)
            {
                return null;
            }
            var serial = dgram.Take(12).ToArray();
            if (!serial.SequenceEqual(serialNumber) && !serial.SequenceEqual(SN_BROADCAST))
            {
                return null;
            }
            var answer = execute(dgram[14], dgram.Skip(15).ToArray());
            return answer == null ? null : serialNumber.Concat(new[] { dgram[12], dgram[13], (byte)(dgram[14] | 0x80) }).Concat(answer).ToArray();
        }

        byte[] execute(byte opcode, byte[] data)
        {
            switch (opcode)
            {
                case SCAN:
                    return ScanAnswer(VERSION_MAJOR);
                case RADIO_SETTINGS:
                    Console.WriteLine($"Chanel {data[0]}, power {data[1]}");
                    return new byte[0];
                case RADIO_TRANSFER:
                    return transfer(data);
                default:
                    return null;
            }
        }

        /// <summary>
        /// [version minor][version major][manufacture date, days from 2000-01-01 LE]
        /// </summary>
        public static byte[] ScanAnswer(byte major)
        {
            var days = (ushort)(MANUFACTURED - new DateTime(2000, 1, 1)).Days;
            return new byte[] { VERSION_MINOR, major, (byte)days, (byte)(days >> 8) };
        }

        /// <summary>
        /// Frames [address][length][command | 0x80 to answer | power << 5][body]; one answer frame for each:
        /// [length][status 0x00][data], or [0x00] when no game set answers
        /// </summary>
        byte[] transfer(byte[] data)
        {
            var answer = new List<byte>();
            int i = 0;
            while (i + 3 <= data.Length)
            {
                byte address = data[i];
                byte length = data[i + 1];
                byte command = data[i + 2];
                var body = data.Skip(i + 3).Take(length - 1).ToArray();
                i += 2 + length;

                var gameSet = gameSets.FirstOrDefault(g => g.Address == address);
                var result = gameSet?.Execute((byte)(command & 0x1F), body);
                if (result == null || (command & 0x80) == 0)
                {
                    answer.Add(0x00);
                }
                else
                {
                    answer.Add((byte)(result.Length + 1));
                    answer.Add(0x00);
                    answer.AddRange(result);
                }
            }
            return answer.ToArray();
        }
    }

    /// <summary>
    /// A game base (AUL) as the program sees it on the LAN (AUL, AULCommands): its state, events and sound flash
    /// </summary>
    public class GameBase
    {
        const byte VERSION_MAJOR = 2;
        const byte STATUS_OK = 0x00;
        const byte STATUS_BUSY = 0x01;
        const int EVENT_LENGTH = 3;
        const int EVENTS_IN_ANSWER = 16;
        const int SECTOR_LENGTH = 256;
        static readonly TimeSpan ERASE_TIME = TimeSpan.FromSeconds(3);

        public static readonly byte[] SerialNumber = Encoding.ASCII.GetBytes("STANDIN00002");
        readonly byte[] flash = new byte[0x10000 * SECTOR_LENGTH];
        readonly List<byte> events;
        DateTime? erasingUntil;

        public GameBase(List<byte> events)
        {
            this.events = events;
        }

        /// <summary>
        /// The data of the answer, or null when the game base does not answer
        /// </summary>
        public byte[] Execute(byte opcode, byte[] data)
        {
            switch (opcode)
            {
                case 0x01: // scan
                    return RadioBase.ScanAnswer(VERSION_MAJOR);
                case 0x03: // radio settings (Base.connect)
                    return new byte[0];
                case 0x10: // set state: set blocks [code][values]...
                    Console.WriteLine($"Game base: state {BitConverter.ToString(data)}");
                    return new[] { STATUS_OK };
                case 0x11: // events [last event id LE]: [count][first id LE][events]
                    var first = data[0] | data[1] << 8;
                    var count = Math.Max(0, Math.Min(EVENTS_IN_ANSWER, events.Count / EVENT_LENGTH - first));
                    return new[] { (byte)count, data[0], data[1] }.Concat(events.Skip(first * EVENT_LENGTH).Take(count * EVENT_LENGTH)).ToArray();
                case 0x12: // flash erase: the first request begins it, busy until it has taken its time
                    if (erasingUntil == null)
                    {
                        erasingUntil = DateTime.Now + ERASE_TIME;
                        Array.Clear(flash, 0, flash.Length);
                    }
                    if (DateTime.Now < erasingUntil)
                    {
                        return new[] { STATUS_BUSY };
                    }
                    erasingUntil = null;
                    Console.WriteLine("Game base: flash erased");
                    return new[] { STATUS_OK };
                case 0x13: // flash write [sector LE][256 bytes]
                    var sector = data[0] | data[1] << 8;
                    Array.Copy(data, 2, flash, sector * SECTOR_LENGTH, data.Length - 2);
                    Console.WriteLine($"Game base: flash sector {sector} {BitConverter.ToString(flash, sector * SECTOR_LENGTH, data.Length - 2)}");
                    return new[] { STATUS_OK };
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// A game set (tagger) as the program sees it over the radio: its loader, RAM, sound flash and events
    /// </summary>
    public class GameSet
    {
        const byte LOADER_FIRMWARE = 0x00;
        const byte GAME_FIRMWARE = 0x21;
        const byte LOADER_VERSION = 0x01;
        const byte VOLTAGE = 80;
        const ushort MANUFACTURED_DATE = 0x1C10;
        const int EVENTS_IN_ANSWER = 16;

        public int Number { get; }
        public byte Address { get; private set; }
        byte firmwareId = LOADER_FIRMWARE;
        readonly byte[] ram = new byte[0x10000];
        readonly byte[] flash = new byte[0x400000];
        readonly List<byte> events;

        public GameSet(int number, byte address, List<byte> events)
        {
            Number = number;
            Address = address;
            this.events = events;
        }

        /// <summary>
        /// The data of the answer, or null when the game set does not answer
        /// </summary>
        public byte[] Execute(byte command, byte[] body)
        {
            switch (command)
            {
                case 0x02: // reload: to the loader
                    firmwareId = LOADER_FIRMWARE;
                    return new byte[0];
                case 0x03: // info
                    return new byte[] { firmwareId, MANUFACTURED_DATE & 0xFF, MANUFACTURED_DATE >> 8, LOADER_VERSION, VOLTAGE };
                case 0x05: // jump: runs the program in RAM
                    firmwareId = GAME_FIRMWARE;
                    return new byte[0];
                case 0x08: // RAM read [address LE][length]
                    return ram.Skip(body[0] | body[1] << 8).Take(body[2]).ToArray();
                case 0x09: // RAM write [address LE][length][data]
                    Array.Copy(body, 3, ram, body[0] | body[1] << 8, body[2]);
                    return new byte[0];
                case 0x0A: // flash clear
                    Array.Clear(flash, 0, flash.Length);
                    return new byte[0];
                case 0x0B: // flash read [address 3 bytes LE][length]: [length][data]
                    return new[] { body[3] }.Concat(flash.Skip(body[0] | body[1] << 8 | body[2] << 16).Take(body[3])).ToArray();
                case 0x0C: // flash write [address 3 bytes LE][length][data]
                    Array.Copy(body, 4, flash, body[0] | body[1] << 8 | body[2] << 16, body[3]);
                    return new byte[0];
                case 0x0F: // change number: the new radio address
                    Address = body[0];
                    return new byte[0];
                case 0x15: // events poll [last event id LE]: [count][first id LE][events]
                    var first = body[0] | body[1] << 8;
                    var count = Math.Max(0, Math.Min(EVENTS_IN_ANSWER, events.Count - first));
                    return new[] { (byte)count, body[0], body[1] }.Concat(events.Skip(first).Take(count)).ToArray();
                case 0x10: // hardware settings
                case 0x11: // play sound
                case 0x12: // start game
                case 0x13: // stop game
                case 0x14: // game settings
                case 0x16: // round new
                case 0x17: // round stop
                    Console.WriteLine($"Game set {Number}: command 0x{command:X2} {BitConverter.ToString(body)}");
                    return new byte[0];
                default:
                    return new byte[0];
            }
        }
    }
}
