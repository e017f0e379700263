using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Threading;
using GALMEZO.Core.Devices;
using GALMEZO.Core.Sounds;
using Xunit;

namespace GALMEZO.Tests
{
    public class SoundTests : IDisposable
    {
        /// <summary>
        /// a Guid per instance, and xUnit makes an instance per test, so no two tests share a
        /// folder
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "GALMEZO.SoundTests." + Guid.NewGuid());

        public SoundTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        // a converted sound (14 kHz unsigned 8-bit) as SoundsPage.ConvertSound leaves it: a .tmp file
        private Sound sound(Sound.EventType type, int length, byte value)
        {
            var file = Path.Combine(folder, Guid.NewGuid() + ".tmp");
            File.WriteAllBytes(file, Enumerable.Repeat(value, length).ToArray());
            return new Sound { TypeOfEvent = type, Name = type.ToString(), UserFileName = type + ".wav", FileInfo = new FileInfo(file) };
        }

        private class Table : SoundList
        {
            /// <summary>
            /// prepareSoundTable is reached through a subclass, so the table can be checked without
            /// a device
            /// </summary>
            public byte[] Prepare() => prepareSoundTable(null);
        }

        [Fact]
        public void SoundTableForAList()
        {
            var list = new Table
            {
                sound(Sound.EventType.StartGame, 300, 0x81),
                sound(Sound.EventType.Shot, 256, 0x82),
                sound(Sound.EventType.Custom, 10, 0x83),
            };

            var table = list.Prepare();

            // 512-byte header, then each sound from a sector boundary: 2 + 1 + 1 sectors of 256 bytes
            Assert.Equal(512 + 4 * 256, table.Length);

            // sound N at 16 + 4N: first sector (from the start of the table) and sector count, little-endian
            Assert.Equal(new byte[] { 2, 0, 2, 0, 4, 0, 1, 0, 5, 0, 1, 0 }, table.Skip(16).Take(12).ToArray());
            // the rest of the first header sector stays zero
            Assert.All(table.Skip(28).Take(256 - 28), b => Assert.Equal(0, b));

            // format at 256, then sound N at 272 + 4N: first sector and event type
            Assert.Equal(new Guid("FAE5DF0D-8BEA-4DB0-B625-D14EB8A9C1B5").ToByteArray(), table.Skip(256).Take(16).ToArray());
            Assert.Equal(new byte[] { 2, 0, (byte)Sound.EventType.StartGame, 0, 4, 0, (byte)Sound.EventType.Shot, 0, 5, 0, (byte)Sound.EventType.Custom, 0 },
                table.Skip(272).Take(12).ToArray());

            // the sounds, each padded to its last sector
            Assert.All(table.Skip(512).Take(300), b => Assert.Equal(0x81, b));
            // 812 = 512 + 300; the 212 zero bytes fill the first sound's second sector up to 1024
            Assert.All(table.Skip(812).Take(212), b => Assert.Equal(0, b));
            Assert.All(table.Skip(1024).Take(256), b => Assert.Equal(0x82, b));
            Assert.All(table.Skip(1280).Take(10), b => Assert.Equal(0x83, b));

            // MD5 of everything after the checksum field, in its first 16 bytes
            using (var md5 = MD5.Create())
            {
                Assert.Equal(md5.ComputeHash(table, 16, table.Length - 16), table.Take(16).ToArray());
            }
        }

        private class Reports : IProgress<Tuple<double, string>>
        {
            public readonly List<string> Messages = new List<string>();

            public void Report(Tuple<double, string> value)
            {
                // Report may come from another thread, so the list is locked while it grows
                lock (Messages)
                {
                    Messages.Add(value.Item2);
                }
            }
        }

        [Fact]
        public void ListRefusesASecondSoundForAnEventAndTheDevicesMoreThanSixtySounds()
        {
            var list = new SoundList { sound(Sound.EventType.DeathPlayer, 14, 0x80) };
            // a second sound for an event that is not Custom is refused, and the list keeps just
            // the one
            Assert.Throws<InvalidOperationException>(() => list.Add(sound(Sound.EventType.DeathPlayer, 14, 0x80)));
            Assert.Single(list);

            // the event is free again once its sound is removed
            list.RemoveAt(0);
            list.Add(sound(Sound.EventType.DeathPlayer, 14, 0x80));

            // a sound cannot take the place of another with a taken event; the sound left in place frees its event when it changes
            list.Add(sound(Sound.EventType.Shot, 14, 0x80));
            Assert.Throws<InvalidOperationException>(() => list[0] = sound(Sound.EventType.Shot, 14, 0x80));
            // giving the first sound another event frees DeathPlayer for the next Add
            list[0].TypeOfEvent = Sound.EventType.Custom;
            list.Add(sound(Sound.EventType.DeathPlayer, 14, 0x80));

            // a sound put in its place takes the event it is given
            list[0] = sound(Sound.EventType.Custom, 14, 0x80);
            list[0].TypeOfEvent = Sound.EventType.RoundStart;
            Assert.Throws<InvalidOperationException>(() => list.Add(sound(Sound.EventType.RoundStart, 14, 0x80)));

            // Custom sounds may repeat, so the list can grow past the 60 the devices take
            while (list.Count < 61)
            {
                list.Add(sound(Sound.EventType.Custom, 14, 0x80));
            }

            // 61 sounds: refused before the sound table is made, no game set is asked
            var reports = new Reports();
            // a result still comes back, with no progress reported
            Assert.NotNull(list.updateSoundsInDevicesAsync(new GameSet[1], reports, CancellationToken.None).Result);
            Assert.Empty(reports.Messages);

            // 60 sounds: the table is made (the empty place in the list of game sets then fails)
            list.RemoveAt(60);
            Assert.NotNull(list.updateSoundsInDevicesAsync(new GameSet[1], reports, CancellationToken.None).Result);
            // the first message shows the table was being prepared
            Assert.Equal(Properties.Resources.soundListUpdate_Prepare, reports.Messages.First());
        }

        [Fact]
        public void ListSavedAndLoadedIsTheSameList()
        {
            // the list is kept as the game bases' list (not Core's game-set list). Core's constructor reads the scenarios
            // and the game sets from the database, which does not load under Mono (shared/NOTES.md): while there is no
            // Core, an empty one stands in its place
            var instance = typeof(Core.Core).GetField("_instatnce", BindingFlags.NonPublic | BindingFlags.Static);
            var core = instance.GetValue(null);
            var soundsFolder = ConfigurationSettings.SoundsFolder;
            var soundsFile = ConfigurationSettings.SoundsForGameBaseFile;
            try
            {
                if (core == null)
                {
                    // GetUninitializedObject skips the constructor, and with it the database
                    instance.SetValue(null, FormatterServices.GetUninitializedObject(typeof(Core.Core)));
                }
                ConfigurationSettings.SoundsFolder = folder;
                ConfigurationSettings.SoundsForGameBaseFile = Path.Combine(folder, "GameBase.sounds");

                var list = new SoundList
                {
                    sound(Sound.EventType.Countdown, 700, 0x90),
                    sound(Sound.EventType.Custom, 28, 0x91),
                    sound(Sound.EventType.Custom, 14, 0x92),
                };
                list[1].Number = 2;
                list[2].Number = 3;
                // the contents are read before saving, to be compared with the files the load
                // points to
                var data = list.Select(s => File.ReadAllBytes(s.FileInfo.FullName)).ToArray();
                ConfigurationSettings.Save(list);

                var loaded = new SoundList();
                Assert.True(ConfigurationSettings.Load(loaded));

                Assert.Equal(list.Count, loaded.Count);
                for (var i = 0; i < list.Count; i++)
                {
                    Assert.Equal(list[i].TypeOfEvent, loaded[i].TypeOfEvent);
                    Assert.Equal(list[i].Number, loaded[i].Number);
                    Assert.Equal(list[i].Name, loaded[i].Name);
                    Assert.Equal(list[i].UserFileName, loaded[i].UserFileName);
                    Assert.Equal(list[i].Duration, loaded[i].Duration);
                    Assert.Equal(Path.Combine(folder, loaded[i].FileInfo.Name), loaded[i].FileInfo.FullName);
                    Assert.Equal(".sound", loaded[i].FileInfo.Extension);
                    Assert.Equal(data[i], File.ReadAllBytes(loaded[i].FileInfo.FullName));
                }

                // a sound whose file was missing when the list was loaded is saved and loaded again without a file
                loaded[1].FileInfo = null;
                ConfigurationSettings.Save(loaded);
                var again = new SoundList();
                Assert.True(ConfigurationSettings.Load(again));
                Assert.Equal(loaded.Select(s => s.Name), again.Select(s => s.Name));
                Assert.Null(again[1].FileInfo);
            }
            finally
            {
                // put back in finally, so a failed assertion still leaves Core and the settings as
                // other tests expect them
                instance.SetValue(null, core);
                ConfigurationSettings.SoundsFolder = soundsFolder;
                ConfigurationSettings.SoundsForGameBaseFile = soundsFile;
            }
        }
    }
}
