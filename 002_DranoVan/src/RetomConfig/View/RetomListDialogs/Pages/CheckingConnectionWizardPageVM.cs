/*
 * Backs a wizard page that checks whether a Retom set up for Ethernet answers from this PC, and
 * explains why when it does not. Entering the page starts a background thread that runs
 * DoDeviceTestConnection. Leaving the page signals a shared stop event, then joins or aborts that
 * thread. The thread first lets each finder plugin search and records, under _locker, the client
 * addresses reported for the selected Device. It then picks a local IPv4 adapter address from
 * those reports, pings the device's configured address a fixed number of times, and condenses the
 * replies into PingStatus, round-trip figures and CastomNetStatus. Results reach bindings through
 * change-notifying properties and, at the end, through the parent page's Dispatcher.
 */
namespace DranoVan.RetomConfig.View.RetomListDialogs.Pages
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using DranoVan.Windows.Base;
    using RetDriver.Info;
    using RetDriver.Info.Base;
    using RetDriver.Info.Find;
    using DranoVan.RetomConfig.Base;
    using CalvaZa.Tools.Linq;

    /// <summary>
    /// The VM of wizard page of Retom testing connection
    /// </summary>
    public class CheckingConnectionWizardPageVM : ViewModelBase
    {
        #region Private fields

        private RelayCommand _setipaddress_command = null;
        private RetDriver.Info.Retom _device = null;
        private bool _running = false;
        private System.Net.IPAddress _InterfaceIPAddress = null;
        private System.Net.IPAddress _InterfaceNetmask = null;
        private System.Net.IPAddress _InterfaceIPGateway = null;
        private RetDriver.Info.Find.RetomStatusEnum _device_find_status;
        // Ping output members
        private int _packets_to_send = 0;
        private int _packets_count = 0;
        private int _packets_success_count = 0;
        private long _RoundtripTimeAvrg = 0;
        private long _RoundtripTimeMax = 0;
        private IPStatus _PingStatus;

        /// <summary>
        /// Manual-reset event: WizzardPage_Leave sets it and WizzardPage_Enter resets it. Both wait
        /// points in DoDeviceTestConnection end the run when it is signalled, so once set it stays
        /// set until the next Enter.
        /// </summary>
        private readonly System.Threading.ManualResetEvent _stop_test_event = new ManualResetEvent(false);
        private Thread _test_thread = null;
        
        /// <summary>
        /// Maps each client IPv4 address reported for the current Device, packed into an int with
        /// BitConverter, to how many more times it was reported after the first (0 on first
        /// sighting). Only a change of Device clears it, so entries stay from one run to the next
        /// for the same device.
        /// </summary>
        private readonly Dictionary<int, int> _ipaddress_dictionary = new Dictionary<int, int>();

        /// <summary>
        /// Guards _ipaddress_dictionary and the search status written beside it, which the plugin
        /// callback updates while the test thread reads them. It also guards the _test_thread
        /// handover in WizzardPage_Leave.
        /// </summary>
        private readonly object _locker = new object();

        #endregion

        #region Public propirties

        /// <summary>
        /// Getting and setting device for testing
        /// </summary>
        public RetDriver.Info.Retom Device
        {
            get
            {
                return _device;
            }

            set
            {
                if (_device != value)
                {
                    _device = value;

                    lock (_locker)
                    {
                        // Addresses found for the previous device would otherwise end the next
                        // search wait at once and be matched against the wrong device's subnet.
                        _ipaddress_dictionary.Clear();
                    }

                    this.RaisePropertyChanged("Device");
                }
            }
        }

        /// <summary>
        /// Getting and setting set ip address command
        /// </summary>
        public RelayCommand CompleteTestCommand
        {
            get
            {
                return this._setipaddress_command;
            }

            set
            {
                if (_setipaddress_command != value)
                {
                    _setipaddress_command = value;
                    this.RaisePropertyChanged("CompleteTestCommand");
                }
            }
        }

        /// <summary>
        /// Getting running status
        /// </summary>
        public bool IsRetomCheckConnectionRunning
        {
            get
            {
                return this._running;
            }

            // Set from the test thread, so PropertyChanged for this and the other result
            // properties below is raised on that thread rather than on the UI thread.
            private set
            {
                if (_running != value)
                {
                    _running = value;
                    this.RaisePropertyChanged("IsRetomCheckConnectionRunning");
                }
            }
        }

        /// <summary>
        ///  PC interface IP address Getting and setting
        /// </summary>
        public System.Net.IPAddress InterfaceIPAddress
        {
            get
            {
                return this._InterfaceIPAddress;
            }

            private set
            {
                if (_InterfaceIPAddress != value)
                {
                    _InterfaceIPAddress = value;
                    this.RaisePropertyChanged("InterfaceIPAddress");
                }
            }
        }

        /// <summary>
        /// PC interface netmask
        /// </summary>
        public System.Net.IPAddress InterfaceNetmask
        {
            get
            {
                return this._InterfaceNetmask;
            }

            private set
            {
                if (_InterfaceNetmask != value)
                {
                    _InterfaceNetmask = value;
                    this.RaisePropertyChanged("InterfaceNetmask");
                }
            }
        }

        /// <summary>
        /// PC interface getaway ip address
        /// </summary>
        public System.Net.IPAddress InterfaceIPGateway
        {
            get
            {
                return this._InterfaceIPGateway;
            }

            private set
            {
                if (_InterfaceIPGateway != value)
                {
                    _InterfaceIPGateway = value;
                    this.RaisePropertyChanged("InterfaceIPGateway");
                }
            }
        }

        /// <summary>
        /// Getting and setting find retom status
        /// </summary>
        public RetomStatusEnum CastomNetStatus
        {
            get
            {
                // Each Ethernet run starts this as NetWaiting. It keeps that value unless
                // successful pings meet a Busy or DueToBlockedPorts search report, or failed pings
                // lead to a subnet diagnosis or NetNotParametr.
                return this._device_find_status;
            }

            private set
            {
                if (_device_find_status != value)
                {
                    _device_find_status = value;
                    this.RaisePropertyChanged("CastomNetStatus");
                }
            }
        }

        /// <summary>
        /// Getting and setting devices count of sending ping messages.
        /// </summary>
        public int Packets
        {
            get
            {
                // Counts pings sent so far in the current run; it is reset to 0 at the start and
                // incremented before each send.
                return this._packets_to_send;
            }

            private set
            {
                if (_packets_to_send != value)
                {
                    _packets_to_send = value;
                    this.RaisePropertyChanged("Packets");
                }
            }
        }

        /// <summary>
        /// Getting and setting devices count of sending ping messages.
        /// </summary>
        public int PacketsCount
        {
            get
            {
                // Holds how many pings the run will send, set to 2 or 10 when the run starts.
                return this._packets_count;
            }

            private set
            {
                if (_packets_count != value)
                {
                    _packets_count = value;
                    this.RaisePropertyChanged("PacketsCount");
                }
            }
        }

        /// <summary>
        /// Getting and setting devices count of success sending ping messages.
        /// </summary>
        public int SuccessPackets
        {
            get
            {
                return this._packets_success_count;
            }

            private set
            {
                if (_packets_success_count != value)
                {
                    _packets_success_count = value;
                    this.RaisePropertyChanged("SuccessPackets");
                }
            }
        }

        /// <summary>
        /// Roundtrip time in milliseconds to reach the target.
        /// </summary>
        public long RoundtripTimeAvrg
        {
            get
            {
                // While the run is summarized, this first holds the sum of all successful
                // round-trip times and only then the quotient, so bindings briefly see the sum.
                return this._RoundtripTimeAvrg;
            }

            private set
            {
                if (_RoundtripTimeAvrg != value)
                {
                    _RoundtripTimeAvrg = value;
                    this.RaisePropertyChanged("RoundtripTimeAvrg");
                }
            }
        }

        /// <summary>
        /// Roundtrip time in milliseconds to reach the target.
        /// </summary>
        public long RoundtripTimeMax
        {
            get
            {
                // Starts each run at 0 and only grows, as each successful reply with a longer
                // round trip arrives.
                return this._RoundtripTimeMax;
            }

            private set
            {
                if (_RoundtripTimeMax != value)
                {
                    _RoundtripTimeMax = value;
                    this.RaisePropertyChanged("RoundtripTimeMax");
                }
            }
        }

        /// <summary>
        /// Gets the status of sending an Internet Control Message Protocol (ICMP) echo message and the corresponding reply.
        /// </summary>
        public IPStatus PingStatus
        {
            get
            {
                // Set once per completed run to the reply status seen most often.
                return this._PingStatus;
            }

            private set
            {
                if (_PingStatus != value)
                {
                    _PingStatus = value;
                    this.RaisePropertyChanged("PingStatus");
                }
            }
        }

        #endregion

        #region ctor

        /// <summary>
        /// Default ctor.
        /// </summary>
        public CheckingConnectionWizardPageVM()
        {
            
        }

        #endregion

        #region Methods

        /// <summary>
        /// Does on enter key event "Retom test checking conneciton" page
        /// Start testing connection with retom, in new thread
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event argument</param>
        public void WizzardPage_Enter(object sender, RoutedEventArgs e)
        {
            // Without the reset, a stop signalled by the previous Leave would end the new run at
            // its first wait.
            _stop_test_event.Reset();
            // A new test thread is created only when none is current; WizzardPage_Leave sets
            // _test_thread back to null.
            if (_test_thread == null)
            {
                // Blocking pings and the one-second search polling run here instead of on the UI
                // thread. IsBackground keeps this thread from holding the process open.
                _test_thread = new Thread(DoDeviceTestConnection);
                _test_thread.IsBackground = true;
                _test_thread.Start();
            }
        }

        /// <summary>
        /// Does on leave key event "Retom test checkingconneciton" page
        /// Stop testing connection with retom
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event argument</param>
        public void WizzardPage_Leave(object sender, RoutedEventArgs e)
        {
            // Signalled first so the thread sees it at its next wait and returns through its
            // finally block.
            _stop_test_event.Set();

            Thread thread;
            lock (_locker)
            {
                thread = _test_thread;
            }
            
            if (thread != null)
            {
                // Allow one second for a clean exit; both the search wait loop and the ping loop
                // watch the stop event.
                if (!thread.Join(1000))
                {
                    thread.Abort();
                }

                lock (_locker)
                {
                    // Cleared so that the next WizzardPage_Enter starts a fresh thread.
                    _test_thread = null;
                }
            }
        }
        
        /// <summary>
        /// Checking connection with retom
        /// </summary>
        private void DoDeviceTestConnection()
        {
            // A value outside the cases handled below stands for "no matching search report", so a
            // successful ping alone leaves CastomNetStatus unchanged.
            RetDriver.Info.Find.RetomStatusEnum device_find_status = (RetDriver.Info.Find.RetomStatusEnum)(-1);
            
            var searchevent = new EventHandler<RetomSearchEventHandlerArg>((s, e) =>
            {
                // Only reports with the same serial number and type as Device, arriving over
                // Ethernet, count; every other search message is ignored.
                if (Device != null && e != null &&
                    e.RetomSN.Equals(Device.RetomSN) &&
                    e.RetomType.Equals(Device.Type) &&
                    e.Connection == ConnectTypeEnum.ETHERNET)
                {
                    if (e.PingReplay != null && e.PingReplay.ClientIPAddress != null)
                    {
                        // Packs the four address bytes into an int in machine byte order. Later
                        // AND and equality tests work byte by byte, so that order does not change
                        // their outcome.
                        int Address = BitConverter.ToInt32(e.PingReplay.ClientIPAddress.GetAddressBytes(), 0);

                        lock (_locker)
                        {
                            // The first report of an address stores 0 and each repeat adds 1, so
                            // the value is the number of repeats.
                            if (_ipaddress_dictionary.Keys.Contains(Address))
                                _ipaddress_dictionary[Address] = _ipaddress_dictionary[Address] + 1;
                            else _ipaddress_dictionary.Add(Address, 0);

                            // The latest matching report wins; it is read after the pings to
                            // refine a successful result.
                            device_find_status = e.PingReplay.RetomStatus;
                        }
                    }
                }
            });

            try
            {
                IsRetomCheckConnectionRunning = true;

                RoundtripTimeAvrg = 0;
                RoundtripTimeMax = 0;
                SuccessPackets = 0;

                // Sends 2 pings when the device type's numeric value is 61850 and 10 for any other
                // type.
                PacketsCount = (int)Device.Type == 61850 ? 2 : 10;
                Packets = 0;
                    
                CastomNetStatus = RetomStatusEnum.NetWaiting;

                // Non-Ethernet devices return here. The finally block still runs, no ping is sent
                // and the parent page is not notified.
                if (Device.Communication.ConnectionType != ConnectTypeEnum.ETHERNET)
                    return;

                AddressStruct targetaddress = new AddressStruct();
                bool searchsucess = false;

                // With no plugins the search is skipped and targetaddress stays at its default, so
                // the pings still run with null interface properties.
                if (FinderPlugin.Instance != null && FinderPlugin.Instance.FinderPlugins.Any())
                {
                    FinderPlugin.Instance.FinderPlugins.ForEach((plugin) =>
                    {
                        plugin.OnRetomSearchMessageResive += searchevent;
                        plugin.StartSearchRetoms();
                    });

                    // Polls once a second until some plugin reports the device or the stop event
                    // is set.
                    for (; ; )
                    {
                        // WaitOne returns true only when the stop event is set. Otherwise the loop
                        // checks, once a second, whether the callback has recorded an address.
                        if (_stop_test_event.WaitOne(1000))
                            return;
                        lock (_locker)
                        {
                            if (_ipaddress_dictionary.Any())
                            {
                                break;
                            }
                        }
                    }

                    int[] found_addresses;
                    lock (_locker)
                    {
                        // Copied under the lock because the callback can keep adding entries while
                        // adapters are scanned.
                        found_addresses = _ipaddress_dictionary.Keys.ToArray();
                    }

                    if (found_addresses.Any())
                    {
                        // Both values come from the device's configured settings; the second holds
                        // its netmask bytes.
                        int device_addr = BitConverter.ToInt32(Device.Communication.NET_IPAddress.GetAddressBytes(), 0);
                        int device_mac = BitConverter.ToInt32(Device.Communication.NET_Netmask.GetAddressBytes(), 0);

                        var interfaces = NetworkInterface.GetAllNetworkInterfaces();
                        // Select the adapters that are up
                        foreach (var adapter in interfaces.Where(x => x.OperationalStatus == OperationalStatus.Up))
                        {
                            var properties = adapter.GetIPProperties();
                            if (!properties.UnicastAddresses.Any())
                            {
                                continue;
                            }
                            // Only IPv4 addresses are supported
                            var addreses = properties.UnicastAddresses.Where(x => x.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork).Select(x =>
                            {
                                // Address and Mask fall back to -1 when missing. Every address on
                                // an adapter shares that adapter's first gateway, or 0 when it has
                                // none.
                                return new AddressStruct()
                                {
                                    Address = x.Address != null ? BitConverter.ToInt32(x.Address.GetAddressBytes(), 0) : -1,
                                    Mask = x.IPv4Mask != null ? BitConverter.ToInt32(x.IPv4Mask.GetAddressBytes(), 0) : -1,
                                    Gateway = properties.GatewayAddresses.Any() ? BitConverter.ToInt32(properties.GatewayAddresses.First().Address.GetAddressBytes(), 0) : 0,
                                    MAC = adapter.GetPhysicalAddress()
                                };
                            });

                            // Get intersection device addresses with local interfaces
                            foreach (var item in found_addresses.Where(x => addreses.Any(y => y.Address == x)))
                            {
                                var addreses_filtered = addreses.Where(x => IsInRange(x.Address, x.Mask, device_addr, device_mac));
                                if (addreses_filtered.Any())
                                {
                                    // The first address in the device's subnet is chosen and both
                                    // loops end.
                                    targetaddress = addreses_filtered.First();
                                    searchsucess = true;
                                    break;
                                }
                                else
                                {
                                    // Otherwise the adapter's first IPv4 address is kept as a
                                    // fallback, and a later adapter can still replace it.
                                    targetaddress = addreses.First();
                                }
                            }
                            if (searchsucess)
                            {
                                break;
                            }
                        }
                    }
                }

                // If targetaddress is still the default (Address 0, Gateway 0), as after no
                // plugins or no reported address matching an up adapter, the interface properties
                // below become null.
                using (var pingSender = new Ping())
                {
                    // Set of ip address
                    InterfaceIPAddress = targetaddress.Address != 0 ? new IPAddress(BitConverter.GetBytes(targetaddress.Address)) : null;
                    InterfaceNetmask = targetaddress.Address != 0 ? new IPAddress(BitConverter.GetBytes(targetaddress.Mask)) : null;
                    InterfaceIPGateway = targetaddress.Gateway != 0 ? new IPAddress(BitConverter.GetBytes(targetaddress.Gateway)) : null;
                    
                    // Send packets for checking connection with retom
                    PingOptions options = new PingOptions();

                    // Use the default Ttl value which is 128,
                    // but change the fragmentation behavior.
                    options.DontFragment = true;

                    // Create a buffer of 32 bytes of data to be transmitted.
                    string data = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
                    // ASCII gives one byte per character, so the buffer length equals the string
                    // length.
                    byte[] buffer = Encoding.ASCII.GetBytes(data);

                    // Wait seconds for a reply.
                    int timeout = 1000;
                    
                    List<long> _RoundtripTimeList = new List<long>(); 
                    Dictionary<IPStatus, int> StatusList = new Dictionary<IPStatus, int>();

                    // A stop during the loop returns before the summary, so the run then sets
                    // neither PingStatus nor the parent page status.
                    for (int i = 0; i < PacketsCount; i++)
                    {
                        // Times only the send, so the pause below can be shortened after a fast
                        // reply.
                        Stopwatch SearchTimer = new Stopwatch();
                        SearchTimer.Start();

                        Packets++;
                        PingReply reply = null;

                        try
                        {
                            // Pings the address configured on the device, not the address the
                            // search reported. Send blocks for up to the timeout.
                            reply = pingSender.Send(Device.Communication.NET_IPAddress, timeout, buffer, options);

                            // Same counting rule as the address map: the first occurrence stores 0
                            // and each repeat adds 1.
                            if (StatusList.Keys.Contains(reply.Status)) StatusList[reply.Status]++;
                            else StatusList.Add(reply.Status, 0);

                            if (reply.Status == IPStatus.Success)
                            {
                                SuccessPackets++;
                                _RoundtripTimeList.Add(reply.RoundtripTime);
                                if (reply.RoundtripTime > RoundtripTimeMax)
                                    RoundtripTimeMax = reply.RoundtripTime;
                            }

                        }
                        catch
                        {
                            // A failed Send is tallied as Unknown and never counts as a success.
                            if (StatusList.Keys.Contains(IPStatus.Unknown)) StatusList[IPStatus.Unknown]++;
                            else StatusList.Add(IPStatus.Unknown, 0);
                        }

                        SearchTimer.Stop();

                        // Pauses 200 minus the elapsed time when the send took under 100 ms, and
                        // 200 otherwise. For example, a 30 ms reply waits 170 ms and a 150 ms
                        // reply waits 200 ms.
                        if (_stop_test_event.WaitOne(SearchTimer.ElapsedMilliseconds < 100 ? 200 - (int)SearchTimer.ElapsedMilliseconds : 200))
                            return;
                    }

                    if (StatusList.Count > 0)
                    {
                        // Picks the most frequent status; the strict comparison keeps the status
                        // met first on ties. For example, 6 successes and 4 timeouts are stored as
                        // 5 and 3, so Success wins.
                        KeyValuePair<IPStatus, int> ActStatus = StatusList.First();
                        foreach (KeyValuePair<IPStatus, int> s in StatusList)
                        {
                            if (ActStatus.Value < s.Value)
                                ActStatus = s;
                        }

                        if (_RoundtripTimeList.Count > 0)
                        {
                            foreach (var _RoundtripTime in _RoundtripTimeList)
                            {
                                // Accumulated directly into the property, which was reset to 0 at
                                // the start of the run.
                                RoundtripTimeAvrg += _RoundtripTime;
                            }
                            // Integer division truncates; for example, round trips of 3, 4 and 6
                            // ms sum to 13, giving 4.
                            RoundtripTimeAvrg = RoundtripTimeAvrg / _RoundtripTimeList.Count;
                        }

                        PingStatus = ActStatus.Key;

                        if (PingStatus == IPStatus.Success)
                        {
                            // Only Busy and DueToBlockedPorts from the search override the result;
                            // any other value leaves NetWaiting in place.
                            switch (device_find_status)
                            {
                                case RetomStatusEnum.Busy:              CastomNetStatus = device_find_status; break;
                                case RetomStatusEnum.DueToBlockedPorts: CastomNetStatus = device_find_status; break;
                                default:                                break;
                            }
                        }
                        else
                        {
                            // All four values are needed to compare subnets; when any is missing,
                            // the status becomes NetNotParametr.
                            if (InterfaceIPAddress != null && InterfaceNetmask != null && Device.Communication.NET_IPAddress != null && Device.Communication.NET_Netmask != null)
                            {
                                int laptop_addr = BitConverter.ToInt32(InterfaceIPAddress.GetAddressBytes(), 0);
                                int laptop_mask = BitConverter.ToInt32(InterfaceNetmask.GetAddressBytes(), 0);

                                int device_addr = BitConverter.ToInt32(Device.Communication.NET_IPAddress.GetAddressBytes(), 0);
                                int device_mask = BitConverter.ToInt32(Device.Communication.NET_Netmask.GetAddressBytes(), 0);

                                if ((laptop_addr & laptop_mask) != (device_addr & device_mask))
                                {
                                    CastomNetStatus = RetomStatusEnum.NetAddressAnotherSubnet;

                                    if ((laptop_addr & laptop_mask) == (device_addr & laptop_mask))
                                        CastomNetStatus = RetomStatusEnum.NetMaskCompare;
                                    else if ((laptop_addr & device_mask) == (device_addr & device_mask))
                                        CastomNetStatus = RetomStatusEnum.NetAddressCompare;
                                }
                            }
                            else
                            {
                                CastomNetStatus = RetomStatusEnum.NetNotParametr;
                            }
                        }
                    }


                    // Invoke runs the block synchronously on the page's UI thread, which copies
                    // the final status to the page and executes the command with the page as its
                    // parameter.
                    if (Parent is CheckingConnectionWizardPage)
                    {
                        (Parent as CheckingConnectionWizardPage).Dispatcher.Invoke(new Action(() =>
                        {
                            (Parent as CheckingConnectionWizardPage).Status = CastomNetStatus;

                            if (CompleteTestCommand != null)
                                CompleteTestCommand.Execute(Parent);
                        }));
                    }
                }
            }
            finally
            {
                // Also runs after the early returns, so the running flag is cleared and the
                // plugins are released on every exit path.
                IsRetomCheckConnectionRunning = false;

                if (FinderPlugin.Instance != null && FinderPlugin.Instance.FinderPlugins.Any())
                {
                    FinderPlugin.Instance.FinderPlugins.ForEach((plugin) =>
                    {
                        // The handler is removed before each search is stopped, so late reports
                        // from that plugin no longer reach the map.
                        plugin.OnRetomSearchMessageResive -= searchevent;
                        plugin.StopSearchRetoms();
                    });
                }
            }
        }

        /// <summary>
        /// Does check ip address for  in search range
        /// </summary>
        /// <param name="firstIpAddress">First ip address</param>
        /// <param name="firstIpMask">First ip mask</param>
        /// <param name="secondIpAddress">Second ip address</param>
        /// <param name="secondIpMask">Second ip mask</param>
        /// <returns>True is ip address in search range</returns>
        public static bool IsInRange(int firstIpAddress, int firstIpMask, int secondIpAddress, int secondIpMask)
        {
            return ((firstIpAddress & secondIpMask) == (secondIpAddress & secondIpMask));
        }

        #endregion

        /// <summary>
        /// Holds adapter values as BitConverter-packed ints; BitConverter.GetBytes on the same
        /// machine restores the original byte order. A default instance has Address, Mask and
        /// Gateway at 0.
        /// </summary>
        private struct AddressStruct
        {
            public int Address;
            public int Mask;
            public int Gateway;
            public PhysicalAddress MAC;
        }
    }
}
