/*
 * Keeps an ordered list of sounds and refuses to add one whose non-Custom event type is already in
 * use, publishing the types still free as AvailableEventTypes. The update methods pack all sound
 * files into one image: a 512-byte header, then each file padded to 256-byte sectors. The header
 * holds an MD5 checksum, per-sound address, length and type entries, and a format GUID. That image
 * is erased and rewritten on every given device or game base, last sector first. Progress is
 * reported as increments adding up to 1, and failures come back as a message string.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using BaseExtentionLibrary;
using BaseExtentionLibrary.Extentions;
using GALMEZO.Core.Commands;
using GALMEZO.Core.Devices;
using GALMEZO.Properties;


namespace GALMEZO.Core.Sounds
{
    public class SoundList : ObservableCollection<Sound>
    {
        #region Defaults

        /// <summary>
        /// Flash sector size in bytes. Sound addresses and lengths in the header are counted in
        /// these sectors.
        /// </summary>
        private const ushort SectorLength = 256;
        /// <summary>
        /// The header has room for exactly 60 entries. Address entries fill 16 + 60 × 4 = 256
        /// bytes, reaching the format GUID, and type entries fill 272 + 60 × 4 = 512, reaching the
        /// header end.
        /// </summary>
        private const Byte MAX_Count = 60;

        /// <summary>
        /// Byte offsets inside the 512-byte header: address and length entries after the 16-byte
        /// checksum, the 16-byte format GUID, then address and type entries.
        /// </summary>
        private const int SoundAddressShift = 16;
        private const int FormatSoundTableShift = 256;
        private const int SoundTypeShift = 272;

        /// <summary>
        /// Its 16 bytes from Guid.ToByteArray are written at FormatSoundTableShift to mark the
        /// header layout.
        /// </summary>
        private Guid formatVersion1 = new Guid("FAE5DF0D-8BEA-4DB0-B625-D14EB8A9C1B5");

        /// <summary>
        /// Every event type, Custom included; the starting value of AvailableEventTypes.
        /// </summary>
        private static ImmutableSortedSet<Sound.EventType> AllEventTypes = Enum.GetValues(typeof(Sound.EventType)).Cast<Sound.EventType>().ToImmutableSortedSet();

        #endregion Defaults

        #region Properties

        /// <summary>
        /// Event types not yet held by a non-Custom sound in the list. Custom never leaves it,
        /// because every update path skips or excludes Custom.
        /// </summary>
        public ImmutableSortedSet<Sound.EventType> AvailableEventTypes
        {
            get => availableEventTypes;
            protected set
            {
                availableEventTypes = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AvailableEventTypes)));
            }
        }

        private ImmutableSortedSet<Sound.EventType> availableEventTypes = AllEventTypes;

        #endregion Properties

        #region ObservableCollection<Sound>

        protected override void ClearItems()
        {
            try
            {
                // Handlers are detached before the base clear because afterwards Items is empty
                // and the sounds can no longer be reached.
                foreach (var item in Items)
                {
                    item.PropertyChanged -= Item_PropertyChanged;
                }

                base.ClearItems();

                AvailableEventTypes = AllEventTypes;
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }// void ClearItems

        protected override void InsertItem(int index, Sound item)
        {
            try
            {
                // Adding a sound whose type is taken throws before the base insert, so the list
                // stays unchanged.
                if (!AvailableEventTypes.Contains(item.TypeOfEvent))
                {
                    throw new InvalidOperationException();
                }

                base.InsertItem(index, item);

                if (item.TypeOfEvent != Sound.EventType.Custom)
                {
                    AvailableEventTypes = AvailableEventTypes.Remove(item.TypeOfEvent);
                }

                item.PropertyChanged += Item_PropertyChanged;
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }// void InsertItem

        protected override void RemoveItem(int index)
        {
            try
            {
                // The item is read before the base removal, while the index still refers to it.
                var itemToRemove = this[index];
                itemToRemove.PropertyChanged -= Item_PropertyChanged;

                base.RemoveItem(index);

                if (itemToRemove.TypeOfEvent != Sound.EventType.Custom)
                {
                    // Freeing the removed sound's type makes it selectable again. Custom was never
                    // taken out, so it needs no return.
                    AvailableEventTypes = AvailableEventTypes.Add(itemToRemove.TypeOfEvent);
                }
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }// void RemoveItem

        protected override void SetItem(int index, Sound item)
        {
            try
            {
                var oldItem = this[index];

                // A replacement of the same type needs no free slot because the old sound's type
                // passes to it. A different type must still be available.
                if (oldItem.TypeOfEvent != item.TypeOfEvent && !AvailableEventTypes.Contains(item.TypeOfEvent))
                {
                    throw new InvalidOperationException();
                }

                base.SetItem(index, item);
                oldItem.PropertyChanged -= Item_PropertyChanged;
                item.PropertyChanged += Item_PropertyChanged;

                // The old type is returned before the new one is taken. Replacing a Shot sound
                // with a Countdown sound leaves Shot free and Countdown used.
                if (oldItem.TypeOfEvent != item.TypeOfEvent)
                {
                    if (oldItem.TypeOfEvent != Sound.EventType.Custom)
                    {
                        AvailableEventTypes = AvailableEventTypes.Add(oldItem.TypeOfEvent);
                    }

                    if (item.TypeOfEvent != Sound.EventType.Custom)
                    {
                        AvailableEventTypes = AvailableEventTypes.Remove(item.TypeOfEvent);
                    }
                }
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }// void SetItem

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == nameof(Sound.TypeOfEvent))
                {
                    // The sound's previous type is not known here, so the set is rebuilt: all
                    // types minus those held by non-Custom sounds now in the list.
                    AvailableEventTypes = (AllEventTypes).Except(this.Where(s => s.TypeOfEvent != Sound.EventType.Custom).Select(s => s.TypeOfEvent));
                }
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }// void Item_PropertyChanged

        #endregion ObservableCollection<Sound>

        #region Updating

        /// <summary>
        /// Returns null on success or a message on failure. A TimeoutException's own message is
        /// returned without logging; any other exception, cancellation included, is logged and
        /// wrapped in logSoundListUpdateError. The image is built once and written from address 0
        /// on each game set in turn, and a failure ends the loop before later sets.
        /// </summary>
        public async Task<string> updateSoundsInDevicesAsync(GameSet[] gameSets, IProgress<Tuple<double, string>> progress, CancellationToken cancellationToken)
        {
            try
            {
                // Shares of the overall progress: 5% for building the image, and 95% divided
                // equally among the game sets.
                double[] progressGlobalSteps = { 0.05, 0.95 };
                
                // Checks
                if (Count > MAX_Count)
                {
                    // Thrown inside the try, so a list longer than the header holds comes back as
                    // an error message rather than an exception.
                    throw new ArgumentException();
                } // if

                if (gameSets == null || gameSets.Length == 0)
                {
                    throw new ArgumentException();
                } // if

                // Preparing sound table
                progress?.Report(new Tuple<double, string>(0.0, Resources.soundListUpdate_Prepare));
                cancellationToken.ThrowIfCancellationRequested();

                // Progress<T> posts callbacks to the synchronization context present at
                // construction, so it is built on the UI thread to have callbacks delivered there.
                var preparedSoundTable = prepareSoundTable(ApplicationEx.InvokeOnUIThread(() => new Progress<double>(inStep =>
                {
                    progress?.Report(new Tuple<double, string>(progressGlobalSteps[0] * inStep, null));
                })));
                cancellationToken.ThrowIfCancellationRequested();
                
                // Updating device
                var progressTagsStep = progressGlobalSteps[1] / gameSets.Count();
                // Each set's share is split into 5% reload, 5% erase and 90% write. With two sets,
                // 0.95 / 2 = 0.475 gives 0.02375, 0.02375 and 0.4275.
                var progressSubStepsByTager = new[] { 0.05 * progressTagsStep, 0.05 * progressTagsStep, 0.9 * progressTagsStep };

                foreach (var device in gameSets)
                {
                    try
                    {
                        // Autorun is turned back on in the finally block, also when this set fails
                        // or is cancelled.
                        device.DisableAutorun();

                        cancellationToken.ThrowIfCancellationRequested();
                        progress?.Report(new Tuple<double, string>(0d, string.Format(Resources.soundListUpdate_Reload, device.userFriendlyID)));
                        await device.reloadAsync(cancellationToken).ConfigureAwait(false);

                        progress?.Report(new Tuple<double, string>(progressSubStepsByTager[0], string.Format(Resources.soundListUpdate_Erase, device.userFriendlyID)));

                        cancellationToken.ThrowIfCancellationRequested();
                        var timesDone = 0;
                        // Erase is retried until one command succeeds. The 100th failure throws a
                        // TimeoutException, whose message becomes the return value.
                        while (true)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            Command eraseCommand = new FlashClearCommand(device);
                            await eraseCommand.Enqueue().ConfigureAwait(false);

                            if (eraseCommand.isSuccessful)
                            {
                                break;
                            }

                            if (++timesDone >= 100)
                            {
                                throw new TimeoutException(string.Format(Resources.soundListUpdate_ErrorOnClear, device.userFriendlyID));
                            } // if
                        } // while (true)

                        cancellationToken.ThrowIfCancellationRequested();
                        progress?.Report(new Tuple<double, string>(progressSubStepsByTager[1], string.Format(Resources.soundListUpdate_Update, device.userFriendlyID)));
                        await writeDataAsync(device, 0, preparedSoundTable, ApplicationEx.InvokeOnUIThread(() => new Progress<double>(inStep =>
                        {
                            progress?.Report(new Tuple<double, string>(progressSubStepsByTager[2] * inStep, null));
                        })), cancellationToken).ConfigureAwait(false);

                        cancellationToken.ThrowIfCancellationRequested();
                        await device.loadSoundInfoAsync(cancellationToken);
                    }
                    finally
                    {
                        device.EnableAutorun();
                    }
                } // foreach

                return null;
            }
            catch (TimeoutException e)
            {
                return e.Message;
            }
            catch (Exception e)
            {
                xLog.LogMethod(this);
                xLog.LogException(e, string.Format(Resources.logSoundListUpdateError, e.Message));
                return string.Format(Resources.logSoundListUpdateError, e.Message);
            }
        }// Task<string> updateSoundsInDevicesAsync

        /// <summary>
        /// Sound data starts at sector 2, right after the header, and files follow in list order
        /// padded with zero bytes. Progress reports 0.9 spread evenly over the files, then a final
        /// 0.1. Errors from reading a file propagate after logging.
        /// </summary>
        protected byte[] prepareSoundTable(IProgress<double> progress)
        {
            try
            {
                var soundNumber = 0;

                var soundTable = new Byte[512]; // checksum field is filled in later

                var addressWord = (UInt16)(512 / SectorLength); // word address
                var soundInfosRaw = new Byte[0];

                var stepByFile = 0.9 / Count;

                foreach (var sound in this)
                {
                    // Sound info
                    var soundBytes = File.ReadAllBytes(sound.FileInfo.FullName);
                    // Zero bytes needed to reach the next sector boundary; the outer % 256 makes
                    // it 0 for exact multiples. A 600-byte file gives (256 - 88) % 256 = 168, so
                    // 768 bytes are appended in all.
                    var applicableLength = (SectorLength - soundBytes.Length % SectorLength) % SectorLength;

                    soundInfosRaw = soundInfosRaw.Concat(soundBytes).Concat(new Byte[applicableLength]).ToArray();

                    // Info Address
                    var bytesAddress = BitConverterEx.GetBytesLittleEndian(addressWord);
                    // Length in whole sectors, counting a partial last sector: 600 bytes gives 600
                    // / 256 = 2, plus 1, which is 3.
                    var bytesLength = BitConverterEx.GetBytesLittleEndian((UInt16)(soundBytes.Length / SectorLength + (applicableLength == 0 ? 0 : 1)));
                    // The type code goes into the table at SoundTypeShift beside a second copy of
                    // the start address, at the same index as the address entry.
                    var bytesType = BitConverterEx.GetBytesLittleEndian((UInt16)sound.TypeOfEvent);

                    // Write address of sound
                    soundTable[SoundAddressShift + soundNumber * 4] = bytesAddress[0];
                    soundTable[SoundAddressShift + soundNumber * 4 + 1] = bytesAddress[1];
                    soundTable[SoundAddressShift + soundNumber * 4 + 2] = bytesLength[0];
                    soundTable[SoundAddressShift + soundNumber * 4 + 3] = bytesLength[1];

                    // Write type of sound
                    soundTable[SoundTypeShift + soundNumber * 4] = bytesAddress[0];
                    soundTable[SoundTypeShift + soundNumber * 4 + 1] = bytesAddress[1];
                    soundTable[SoundTypeShift + soundNumber * 4 + 2] = bytesType[0];
                    soundTable[SoundTypeShift + soundNumber * 4 + 3] = bytesType[1];

                    // Update next indexes
                    soundNumber++;
                    // The next sound starts right after this one's padded sectors. The 600-byte
                    // example at sector 2 puts the following sound at sector 5.
                    addressWord += (UInt16)(soundBytes.Length / SectorLength + (applicableLength == 0 ? 0 : 1));

                    // Update progress
                    progress?.Report(stepByFile);
                } // foreach

                // Table version
                for (var i = 0; i < 16; i++)
                {
                    // The GUID fills bytes 256 to 271, between the two entry tables.
                    soundTable[FormatSoundTableShift + i] = formatVersion1.ToByteArray()[i];
                }

                // Ready array
                var result = soundTable.Concat(soundInfosRaw).ToArray();

                // Update table checksum
                using (var md5 = MD5.Create())
                {
                    // The hash covers everything after the first 16 bytes and is stored in those
                    // 16 bytes, so any change to the table or the sound data must come before this
                    // step.
                    var checksum = md5.ComputeHash(result, 16, result.Length - 16);
                    for (var i = 0; i < 16; i++)
                    {
                        result[i] = checksum[i];
                    }
                }

                progress?.Report(0.1);
                return result;
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        } // byte[] prepareSoundTable

        /// <summary>
        /// Pads data with 0xFF to whole sectors and writes it at startAddress, from the last sector
        /// down to sector 0, so an image's header sector lands last. Each sector splits into
        /// 27-byte chunks, and 256 = 9 × 27 + 13 gives ten writes. The first nine go in one
        /// PacketCommand and the last goes alone afterwards, each step retried up to 100 times
        /// before a TimeoutException.
        /// </summary>
        protected async Task writeDataAsync(Device device, UInt32 startAddress, Byte[] data, IProgress<double> progress, CancellationToken cancellationToken)
        {
            try
            {
                // Extend data to full sectorLength
                var tail = data.Length % SectorLength;
                if (tail > 0)
                {
                    // Images from prepareSoundTable are already whole sectors, so for them this
                    // padding adds nothing.
                    data = data.Concat(Enumerable.Repeat<Byte>(0xFF, SectorLength - tail)).ToArray();
                }

                // Two reports per sector: a 10-sector image reports 0.05 twenty times, 1.0 in
                // total.
                var progressStepByAddress = 1.0 / ((data.Length / SectorLength) * 2);

                // Create commands
                var commands = new List<FlashWriteCommand>();

                // Write from last sector to first
                for (var currentSector = data.Length / SectorLength - 1; currentSector >= 0; currentSector--)
                {
                    var sectorSource = data.Skip(currentSector * SectorLength).Take(SectorLength);
                    commands.Clear();

                    // Create split commands (4 bytes as address and 27 as data)
                    for (var i = 0; i < SectorLength;)
                    {
                        var datas = sectorSource.Skip(i).Take(27).ToArray();
                        // Chunk addresses are absolute flash addresses: startAddress plus the byte
                        // offset within data.
                        commands.Add(new FlashWriteCommand(device, startAddress + (UInt32)(currentSector * SectorLength + i), datas));

                        i += datas.Length;
                    }

                    // The last chunk is held back from the packet and is sent only after the
                    // packet has succeeded.
                    var lastCommand = commands.Last();
                    commands.Remove(lastCommand);


                    var timesDone = 0;
                    while (true)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        var command = new PacketCommand(device, commands.ToArray());

                        await command.Enqueue();
                        if (command.isSuccessful)
                        {
                            break;
                        }

                        if (++timesDone >= 100)
                        {
                            throw new TimeoutException(string.Format(Resources.soundListUpdate_ErrorOnWrite, device.userFriendlyID));
                        }
                    } // while (true)

                    progress?.Report(progressStepByAddress);

                    timesDone = 0;
                    while (true)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        var command = new FlashWriteCommand(device, lastCommand.FlashAddress, lastCommand.FlashData);

                        await command.Enqueue();
                        if (command.isSuccessful)
                        {
                            break;
                        }
                        
                        if (++timesDone >= 100)
                        {
                            throw new TimeoutException(string.Format(Resources.soundListUpdate_ErrorOnWrite, device.userFriendlyID));
                        }
                    } // while (true)

                    progress?.Report(progressStepByAddress);
                } // for currentSector
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }// Task writeDataAsync

        #endregion Updating

        #region AUL

        /// <summary>
        /// Same result and error handling as updateSoundsInDevicesAsync, but for AUL game bases.
        /// Each base is erased with up to 100 attempts 100 ms apart. It is then written one
        /// 256-byte sector at a time, addressed by sector index.
        /// </summary>
        public async Task<string> updateSoundsInGameBasesAsync(AUL[] gameBases, IProgress<Tuple<double, string>> progress, CancellationToken cancellationToken)
        {
            try
            {
                double[] progressGlobalSteps = { 0.05, 0.95 };
                
                // Checks
                if (Count > MAX_Count)
                {
                    throw new ArgumentException();
                } // if

                if (gameBases == null || gameBases.Length == 0)
                {
                    throw new ArgumentException();
                } // if

                // Preparing sound table
                progress?.Report(new Tuple<double, string>(0.0, Resources.soundListUpdate_Prepare));
                cancellationToken.ThrowIfCancellationRequested();

                var preparedSoundTable = prepareSoundTable(ApplicationEx.InvokeOnUIThread(() => new Progress<double>(inStep =>
                {
                    progress?.Report(new Tuple<double, string>(progressGlobalSteps[0] * inStep, null));
                })));
                cancellationToken.ThrowIfCancellationRequested();

                // Updating eachGameBase
                var progressGameBasesStep = progressGlobalSteps[1] / gameBases.Count();
                // Each base's share splits 5% for erase and 95% for writing.
                var progressSubStepsByGameBase = new[] { 0.05 * progressGameBasesStep, 0.95 * progressGameBasesStep };
                // The fraction of the image that one sector represents, summing to 1 over all
                // sectors; a 2560-byte image gives 0.1 per sector.
                var timeForSectorWriting = (Double)SectorLength / preparedSoundTable.Length;

                foreach (var gameBase in gameBases)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    progress?.Report(new Tuple<double, string>(0d, string.Format(Resources.soundListUpdate_Erase, gameBase.name)));

                    var timesDone = 0;
                    // A false result counts as a failed attempt, and the 100th failure throws a
                    // TimeoutException.
                    while (!await gameBase.FlashEraseAsync())
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        if (++timesDone >= 100)
                        {
                            throw new TimeoutException(string.Format(Resources.soundListUpdate_ErrorOnClear, gameBase.name));
                        } // if
                        await Task.Delay(100, cancellationToken); // the game base answers "busy" while it erases
                    } // while

                    // Updating eachGameBase sector
                    cancellationToken.ThrowIfCancellationRequested();
                    progress?.Report(new Tuple<double, string>(progressSubStepsByGameBase[0], string.Format(Resources.soundListUpdate_Update, gameBase.name)));
                    // Sectors go from last to first, as in writeDataAsync, so header sector 0 is
                    // written last.
                    for (var sIdx = preparedSoundTable.Length / SectorLength - 1; sIdx >= 0; sIdx--)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        await gameBase.FlashWriteAsync((UInt16)sIdx, preparedSoundTable.Skip(sIdx * SectorLength).Take(SectorLength).ToArray());
                        progress?.Report(new Tuple<double, string>(progressSubStepsByGameBase[1] * timeForSectorWriting, null));
                    } // for
                }

                return null;
            }
            catch (TimeoutException e)
            {
                return e.Message;
            }
            catch (Exception e)
            {
                xLog.LogMethod(this);
                xLog.LogException(e, string.Format(Resources.logSoundListUpdateError, e.Message));
                return string.Format(Resources.logSoundListUpdateError, e.Message);
            }
        }// Task<string> updateSoundsInGameBasesAsync()

        #endregion AUL
    }
}
