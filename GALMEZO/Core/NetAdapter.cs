/*
 * Lets the program talk to radio bases over UDP broadcast on one local network card, and
 * optionally runs a DHCP server on that card. The constructor opens a non-blocking broadcast
 * socket, then starts a receiver loop and a ping loop that sends opcode 0x01 every ten seconds.
 * The receiver turns 0x81 ping answers into new bases through Core.Instance.addBase on the UI
 * thread. It passes every other answer to the sendCommandAsync call waiting on the same datagram
 * id in _map. The DHCP settings come from the database, or are created with the first free
 * 192.168.N.1 subnet, and are exposed as bindable properties that drive EnableDhcpServer and
 * DisableDhcpServer.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using BaseExtentionLibrary;
using BaseExtentionLibrary.Extentions;
using GALMEZO.Database;
using GALMEZO.Properties;
using GALMEZO.Views;

namespace GALMEZO.Core
{
    public class NetAdapter : INotifyPropertyChanged
    {
        public IPAddress LocalIP;
        public IPAddress BroadcastIP;
        public System.Net.NetworkInformation.NetworkInterface Adapter { get; private set; }

        public string Name;
        public string SettingID;

        public UdpClient client;
        /// <summary>
        /// Pending request/answer pairs keyed by datagram id; the targeted sendCommandAsync adds an
        /// entry and the receiver completes it when an answer with that id arrives.
        /// </summary>
        private ConcurrentDictionary<int, TaskCompletionSource<AnswerFromBase>> _map = new ConcurrentDictionary<int, TaskCompletionSource<AnswerFromBase>>();

        /// <summary>
        /// Next outgoing datagram id, shared by every send overload and read only under
        /// _dGramIdLocker; as a ushort it wraps from 65535 back to 0.
        /// </summary>
        private ushort dGramId = 0;
        private Object _dGramIdLocker = new Object();

        /// <summary>
        /// Parsed incoming datagram: 12 bytes of serial number, a little-endian ushort id at
        /// offsets 12–13, the opcode at 14 and the payload from 15 onward.
        /// </summary>
        public struct AnswerFromBase
        {
            public byte[] serialNumber;
            public ushort dGramId;
            public byte opcode;
            public Byte[] data;
            public IPAddress endPoint;

            public AnswerFromBase(byte[] answer, IPAddress ipAddr)
            {
                try
                {
                    serialNumber = answer.Take(12).ToArray();
                    dGramId = answer.ToUInt16LittleEndian(12);
                    opcode = answer[14];
                    // A 20-byte datagram leaves 5 payload bytes; one shorter than 15 bytes makes
                    // answer[14] throw, which is logged here and rethrown to the receiver loop.
                    data = answer.Skip(15).ToArray();
                    endPoint = ipAddr;
                }
                catch
                {
                    xLog.LogMethod(typeof(AnswerFromBase));
                    throw;
                }
            }
        }

        public NetAdapter(byte[] localIP, byte[] bcastIP, string name, string settingID, System.Net.NetworkInformation.NetworkInterface adapter)
        {
            try
            {

                LocalIP = new IPAddress(localIP);
                BroadcastIP = new IPAddress(bcastIP);
                Name = name;
                SettingID = settingID;
                Adapter = adapter;

                // The socket binds to any local address with port 0, so the system picks the port;
                // answers come back to that port, which is why the receiver reads from this same
                // client.
                client = new UdpClient(AddressFamily.InterNetwork);
                client.Client.Blocking = false;
                IPEndPoint endPoint = new IPEndPoint(IPAddress.Any, 0);
                client.Client.Bind(endPoint);
                client.EnableBroadcast = true;
                client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, true);

                // The receiver starts before the first ping goes out, so the 0x81 answers to the
                // ping have a reader.
                startReceiver();

                startScanBasesAsync();

                // Looks up the stored DHCP settings for this card by SettingID; the adapter only
                // creates a record when none exists.
                var dhcpSettings = DatabaseContext.BeginTransaction(db => db.DhcpSettings.FirstOrDefault(s => s.NetworkCardId.Equals(SettingID)));
                if (dhcpSettings == null)
                {
                    var newStaticIP = new IPAddress(new byte[] {192, 168, 1, 1});
                    var staticAsLong = newStaticIP.Address;
                    byte idx = 1;
                    while (DatabaseContext.BeginTransaction(db => db.DhcpSettings.Any(s => s.StaticIPLong == staticAsLong)))
                    {
                        newStaticIP = new IPAddress(new byte[] {192, 168, ++idx, 1});
                        staticAsLong = newStaticIP.Address;
                    }
                    dhcpSettings = new DhcpSetting
                    {
                        NetworkCardId = SettingID,
                        StaticIP = newStaticIP,
                        SubnetMask = new IPAddress(new byte[] { 255, 255, 255, 0 }),
                        StartAddress = new IPAddress(new byte[] { 192, 168, idx, 100 }),
                        EndAddress = new IPAddress(new byte[] { 192, 168, idx, 250 }),
                        IsEnabled = false
                    };
                    // Copied into a separate local so the lambda given to the asynchronous save
                    // captures this value rather than the dhcpSettings variable.
                    var dhcpSettingsLocal = dhcpSettings;
                    // The save is started but not awaited, so the constructor goes on while the
                    // record is written.
                    DatabaseContext.BeginTransactionAndSaveAsync(db => { db.DhcpSettings.Add(dhcpSettingsLocal); });
                }

                StaticIP = dhcpSettings.StaticIP;
                SubnetMask = dhcpSettings.SubnetMask;
                StartAddress = dhcpSettings.StartAddress;
                EndAddress = dhcpSettings.EndAddress;
                // Goes through the IsDhcpServerEnabled setter, so a stored value of true shows the
                // warning dialog and starts the server from within the constructor.
                IsDhcpServerEnabled = dhcpSettings.IsEnabled;
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        /// <summary>
        /// Broadcasts a command to every base with the broadcast serial and does not wait for an
        /// answer; the id it uses is not put in _map, so the receiver drops any reply to it.
        /// </summary>
        public Task sendCommandAsync(byte cmd, byte[] data)
        {
            try
            {
                ushort localId = 0;
                lock (_dGramIdLocker)
                {
                    localId = dGramId++;
                }

                // Outgoing layout matches AnswerFromBase: serial, little-endian id, command byte,
                // then payload.
                byte[] dgram = Base.SN_BROADCAST.Concat(localId.GetBytesLittleEndian()).Concat(new byte[] { cmd }).Concat(data).ToArray();

                var endPoint = new IPEndPoint(BroadcastIP, 8505);

                return client.SendAsync(dgram, dgram.Length, endPoint);
            }
            catch (Exception e)
            {
                xLog.LogMethod(this);
                xLog.LogException(e, string.Format(Resources.logNetAdapterErrorSendCommand, LocalIP, @"null", e.Message));
                throw;
            }
        }

        /// <summary>
        /// Sends a command to one base and returns its answer, or null if nothing with the same
        /// datagram id arrives within 80 ms.
        /// </summary>
        public async Task<AnswerFromBase?> sendCommandAsync(Base radioBase, byte cmd, byte[] data)
        {
            if (radioBase == null)
            {
                throw new ArgumentNullException(nameof(radioBase) + " is null");
            }
            try
            {
                ushort localId = 0;
                lock (_dGramIdLocker)
                {
                    localId = dGramId++;
                }
                var answerTask = new TaskCompletionSource<AnswerFromBase>();
                // Registered before sending so that a reply arriving quickly still finds its
                // TaskCompletionSource; a stale entry with the same id after wraparound is
                // replaced.
                _map.AddOrUpdate(localId, answerTask, (_1, _2) => answerTask);

                byte[] dgram = radioBase.serialNumber.Concat(localId.GetBytesLittleEndian()).Concat(new byte[] { cmd }).Concat(data).ToArray();
                // Uses the base's own address when it has one, otherwise broadcasts on this card.
                var endPoint = new IPEndPoint(radioBase?.address ?? BroadcastIP, 8505);

                await client.SendAsync(dgram, dgram.Length, endPoint).ConfigureAwait(false);

                // WhenAny returns whichever task finished first; only the answer task is a
                // Task<AnswerFromBase>, so when the 80 ms delay wins the cast gives null and the
                // method returns null.
                var at = await Task.WhenAny(answerTask.Task, Task.Delay(80)) as Task<AnswerFromBase>;

                if (at != null) return await at;

                return null;
            }
            catch (Exception e)
            {
                xLog.LogMethod(this);
                xLog.LogException(e, string.Format(Resources.logNetAdapterErrorSendCommand, LocalIP, radioBase.name, e.Message));
                throw;
            }
        }

        public Task<AnswerFromBase?> sendCommandAsync(Base radioBase, byte cmd)
        {
            try
            {
                return sendCommandAsync(radioBase, cmd, new byte[] { });
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        public Task sendCommandAsync(byte cmd)
        {
            try
            {
                return sendCommandAsync(cmd, new byte[] { });
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        /// <summary>
        /// Runs an endless receive loop on a background thread; every error within one datagram is
        /// logged and the loop goes on with the next one.
        /// </summary>
        public void startReceiver()
        {
            try
            {
                new Thread(async () =>
                {
                    while (true)
                    {
                        try
                        {
                            var recRes = await client.ReceiveAsync();

                            IPAddress reqAddr = recRes.RemoteEndPoint.Address;
                            // An address of Any is stored as null, so the base is created without
                            // a direct address and commands to it fall back to broadcast.
                            if (reqAddr.Equals(IPAddress.Any))
                            {
                                reqAddr = null;
                            }

                            AnswerFromBase ans = new AnswerFromBase(recRes.Buffer, reqAddr);

                            // Opcode 0x81 is the answer to the 0x01 ping: payload byte 0 is minor,
                            // byte 1 is major, and bytes 2–3 are a little-endian day count added
                            // to the year-2000 base date.
                            if (ans.opcode == 0x81)
                            {
                                // ping answer
                                var minor = ans.data[0];
                                var major = ans.data[1];
                                var mDate = new DateTime(2000, 1, 1).AddDays(ans.data.ToUInt16LittleEndian(2));

                                // Only bases whose serial number is not already in
                                // Core.Instance.bases are created, so repeated ping answers do not
                                // add duplicates.
                                if (!Core.Instance.bases.Any(b => b.serialNumber.SequenceEqual(ans.serialNumber)))
                                {
                                    Base newBase = null;
                                    // Major version selects the base class: 0x02 AUL, 0x03
                                    // AULSimple, 0x04 Energizer, anything else a plain Base.
                                    switch (major)
                                    {
                                        case 0x02:
                                            newBase = new AUL(ans.serialNumber, this, reqAddr);
                                            break;
                                        case 0x03:
                                            newBase = new AULSimple(ans.serialNumber, this, reqAddr);
                                            break;
                                        case 0x04:
                                            newBase = new Energizer(ans.serialNumber, this, reqAddr);
                                            break;
                                        default:
                                            newBase = new Base(ans.serialNumber, this, reqAddr);
                                            break;
                                    }
                                    newBase.major = major;
                                    newBase.minor = minor;
                                    newBase.manufactureDate = mDate;

                                    // The base list is changed on the UI thread, presumably
                                    // because views are bound to it.
                                    await ApplicationEx.InvokeOnUIThread(() => Core.Instance.addBase(newBase));
                                }
                            }
                            else
                            {
                                TaskCompletionSource<AnswerFromBase> tcs = null;
                                // Answers with no waiting request, for example ones that come
                                // after the 80 ms timeout, are dropped here.
                                if (_map.TryGetValue(ans.dGramId, out tcs))
                                {
                                    tcs.TrySetResult(ans);
                                }
                            }

                        }
                        catch (Exception e)
                        {
                            xLog.LogMethod(this);
                            xLog.LogException(e, string.Format(Resources.logNetAdapterErrorAnswerHandling, LocalIP, e.Message));
                        }
                    }
                }) { IsBackground = true, Priority = ThreadPriority.Highest }.Start();
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        /// <summary>
        /// Broadcasts the 0x01 ping every ten seconds for the life of the process; send failures
        /// are swallowed so a single bad send does not stop the scan.
        /// </summary>
        protected void startScanBasesAsync()
        {
            try
            {
                Task.Run(async () =>
                {
                    while (true)
                    {
                        try
                        {
                            await sendCommandAsync(0x01);
                        }
                        catch
                        {
                            // ignored
                        }
                        await Task.Delay(10000);
                    }
                });
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
        #region Dhcp Server
        /// <summary>
        /// Last value requested through IsDhcpServerEnabled; while an enable or disable is in
        /// progress the getter reports this value instead of the real state.
        /// </summary>
        private bool isDhcpServerEnabledNewValue;
        private bool isDhcpServerUpdatingStatus;
        private DhcpServer.DhcpService DhcpServer { get; set; }
        public bool IsDhcpServerEnabled
        {
            get
            {
                // True when a server object exists, or while switching if the requested value is
                // true, so the bound control shows the requested state during the ten-second
                // enable wait.
                return DhcpServer != null || (IsDhcpServerUpdatingStatus && isDhcpServerEnabledNewValue);
            }
            set
            {
                isDhcpServerEnabledNewValue = value;
                // проверяем, что в данный момент не происходит обновления
                if (IsDhcpServerUpdatingStatus)
                {
                    // Requests made while switching are only stored in isDhcpServerEnabledNewValue
                    // and are not acted on.
                    return;
                }
                if (value)
                {
                    if (!IsDhcpServerEnabled)
                    {
                        var warningWindow = new WarningWindow();
                        // ShowDialog returns bool?; both true and null count as confirmation, and
                        // only an explicit false cancels.
                        if (warningWindow.ShowDialog() != false)
                        {
                            // Not awaited; EnableDhcpServer sets IsDhcpServerUpdatingStatus before
                            // its first await, so the getter already reports the pending value
                            // when the notification below is raised.
                            EnableDhcpServer();
                        }
                    }
                }
                else
                {
                    if (IsDhcpServerEnabled)
                    {
                        DisableDhcpServer();
                    }
                }
                this.NotifyPropertyChanged(PropertyChanged, nameof(IsDhcpServerEnabled));
            }
        }

        public bool IsDhcpServerUpdatingStatus
        {
            get
            {
                return isDhcpServerUpdatingStatus;
            }
            set
            {
                isDhcpServerUpdatingStatus = value;
                // Also raises IsDhcpServerEnabled because its getter depends on this flag.
                this.NotifyPropertyChanged(PropertyChanged, nameof(IsDhcpServerUpdatingStatus), nameof(IsDhcpServerEnabled));
            }
        }

        #region Binding props

        /// <summary>
        /// Defaults used until the constructor copies the stored or newly created DHCP settings
        /// into these properties.
        /// </summary>
        private IPAddress staticIP = new IPAddress(new byte[] { 192, 168, 1, 1 });
        public IPAddress StaticIP
        {
            get
            {
                return staticIP;
            }
            set
            {
                staticIP = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(StaticIP));
            }
        }

        private IPAddress subnetMask = new IPAddress(new byte[] { 255, 255, 255, 0 });
        public IPAddress SubnetMask
        {
            get
            {
                return subnetMask;
            }
            set
            {
                subnetMask = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(SubnetMask));
            }
        }

        private IPAddress startAddress = new IPAddress(new byte[] { 192, 168, 1, 100 });
        public IPAddress StartAddress
        {
            get
            {
                return startAddress;
            }
            set
            {
                startAddress = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(StartAddress));
            }
        }

        private IPAddress endAddress = new IPAddress(new byte[] { 192, 168, 1, 250 });
        public IPAddress EndAddress
        {
            get
            {
                return endAddress;
            }
            set
            {
                endAddress = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(EndAddress));
            }
        }

        #endregion

        /// <summary>
        /// Sets up file logging for the DHCP server library once per process, in a DHCP subfolder
        /// of the logs folder with a random GUID file name; InvalidOperationException is ignored.
        /// </summary>
        static NetAdapter()
        {
            try
            {
                if (!global::DhcpServer.Core.Logging.Logger.IsInitialized)
                {
                    DhcpServer.Core.Logging.FileLogger fileLogger = new DhcpServer.Core.Logging.FileLogger();

                    DhcpServer.Core.Logging.LoggerLevel loggerLevel = global::DhcpServer.Core.Logging.LoggerLevel.Info;

                    var dhcpLogPath = System.IO.Path.Combine(ConfigurationSettings.LogsFolder, "DHCP");
                    if (!System.IO.Directory.Exists(dhcpLogPath))
                    {
                        System.IO.Directory.CreateDirectory(dhcpLogPath);
                    }

                    fileLogger.Open(dhcpLogPath, Guid.NewGuid().ToString(), "log");

                    global::DhcpServer.Core.Logging.Logger.Initialize(fileLogger, loggerLevel);
                }
            }
            catch (InvalidOperationException)
            {
            }
            catch
            {
                xLog.LogMethod(typeof(NetAdapter));
                throw;
            }
        }

        /// <summary>
        /// Sets the card's static address and starts the DHCP server, making at most six attempts;
        /// the result is whether a server is running afterwards.
        /// </summary>
        private async Task<bool> EnableDhcpServer()
        {
            IsDhcpServerUpdatingStatus = true;
            try
            {
                int idx = 5;
                // idx runs 5, 4, 3, 2, 1, 0 before the test fails, giving six tries; a failed
                // SetIP retries at once with no delay.
                while (idx-- >= 0)
                {
                    if (SetIP(SettingID, StaticIP.ToString(), SubnetMask.ToString()))
                    {
                        // Waits ten seconds after the address change before starting the server on
                        // that address.
                        await Task.Delay(10 * 1000);

                        DhcpServer = new DhcpServer.DhcpService();
                        DhcpServer.ServerName = @"galmezo";
                        DhcpServer.DnsSuffix = @"galmezo.local";
                        DhcpServer.PoolRange(StartAddress.ToString(), EndAddress.ToString());
                        DhcpServer.GatewayAddress = StaticIP.ToString();
                        DhcpServer.SubnetMask = SubnetMask.ToString();
                        // The server listens on the static address just given to the card and
                        // hands out that address as the gateway.
                        DhcpServer.InterfaceAddress = StaticIP;

                        var dhcpSts = DhcpServer.Start();
                        if (!dhcpSts)
                        {
                            // A server that fails to start is disposed and cleared so the next
                            // attempt and the IsDhcpServerEnabled getter see no server.
                            GlobalSettings.Instance.DhcpOn = false;
                            DhcpServer.Dispose();
                            DhcpServer = null;
                        }
                        else
                        {
                            GlobalSettings.Instance.DhcpOn = true;
                            break;
                        }
                    }
                }
                return DhcpServer != null;
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
            finally
            {
                // Cleared in finally so that a failed or thrown attempt still lets new requests
                // through the setter.
                IsDhcpServerUpdatingStatus = false;
            }
        }

        /// <summary>
        /// Stops and disposes the server and returns the result of Stop, or true when no server was
        /// running; any exception is logged and gives false.
        /// </summary>
        private bool DisableDhcpServer()
        {
            IsDhcpServerUpdatingStatus = true;
            try
            {

                GlobalSettings.Instance.DhcpOn = false;
                var stsTask = DhcpServer?.Stop();
                DhcpServer?.Dispose();
                DhcpServer = null;
                return stsTask ?? true;
            }
            catch (Exception x)
            {
                xLog.LogException(x);
                return false;
            }
            finally
            {
                IsDhcpServerUpdatingStatus = false;
            }
        }

        /// <summary>
        /// Uses WMI Win32_NetworkAdapterConfiguration to give the IP-enabled adapter with the
        /// matching SettingID a static address through EnableStatic.
        /// </summary>
        public static bool SetIP(string SettingID, string IpAddresses, string SubnetMask)
        {
            try
            {
                var managementClass = new System.Management.ManagementClass("Win32_NetworkAdapterConfiguration");

                var nwInfo = managementClass.GetInstances();

                foreach (System.Management.ManagementObject managementObj in nwInfo)
                {
                    if ((bool)managementObj["IPEnabled"])
                    {
                        if (!managementObj["SettingID"].Equals(SettingID))
                            continue;

                        System.Management.ManagementBaseObject setIP;

                        System.Management.ManagementBaseObject newIP =
                            managementObj.GetMethodParameters(@"EnableStatic");

                        // IpAddresses may hold several comma-separated addresses, which become the
                        // address array passed to EnableStatic.
                        newIP[@"IPAddress"] = IpAddresses.Split(new char[] { ',' });
                        newIP[@"SubnetMask"] = new string[] { SubnetMask };
                        setIP = managementObj.InvokeMethod(@"EnableStatic", newIP, null);
                        // Only a ReturnValue of 0 counts as success, and the method returns after
                        // the first matching adapter.
                        return setIP[@"ReturnValue"].ToString().Equals("0");

                    }
                }
            }
            catch
            {
                xLog.LogMethod(typeof(NetAdapter));
                throw;
            }
            // Reached when no IP-enabled adapter has the given SettingID.
            return false;
        }

        #endregion
        #region методы NotifyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
