/*
 * Finds devices on a background thread and keeps DeviceList, the collection the page binds to, in
 * step with what the search reports. StartDeviceFind and StopDeviceFind drive that thread through
 * a manual-reset stop event. When finder plugins are loaded the thread uses all of them; otherwise
 * it repeats the RetomFind scan over USB and Ethernet. Both paths feed per-device events into
 * handlers that run under one lock: they add a device the first time it answers and update it
 * later, and on the plugin path they remove it once it stops answering. For Ethernet devices, the
 * client interface settings seen with the device are kept in a dictionary keyed by device GUID.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CalvaZa.Log;
using RetCommon;
using RetDriver.Info;
using RetDriver.Info.Find;
using System.Threading;
using DranoVan.RetomConfig.Resources;
using CalvaZa.Tools.Linq;
using System.Net.NetworkInformation;
using RetDriver.Info.ViewModel;
using DranoVan.RetomConfig.View.RetomListDialogs.Pages;
using DranoVan.RetomConfig.ViewModel;
using RetDriver.Info.Base;

namespace DranoVan.RetomConfig.View.RetomListDialogs.Pages
    {
    public class RetomSearchWizardPageVM:Windows.Base.ViewModelBase
        {
        readonly ObservableCollection<Retom> _device_list = new ObservableCollection<Retom>();
        public ObservableCollection<Retom> DeviceList { get { return _device_list; } }


        /// <summary>
        /// Holds at most one finder thread; StartDeviceFind replaces it only after it has ended.
        /// </summary>
        Thread _find_thread = null;
        /// <summary>
        /// Manual-reset, so once StopDeviceFind sets it the signal stays on until StartDeviceFind
        /// resets it; the thread polls it with a one-second timeout.
        /// </summary>
        readonly ManualResetEvent _stop_find_event = new ManualResetEvent(false);
        bool _IsFinderRunning = false;

        public bool IsRetomFindRunning {
            get { return _IsFinderRunning; }
            private set {
                if (_IsFinderRunning != value) {
                    _IsFinderRunning = value;
                    RaisePropertyChanged("IsRetomFindRunning");
                    }
                }
            }


        /// <summary>
        /// True when the plugin list is null or empty. The thread reads it again at every check to
        /// choose between the plugin path and the RetomFind fallback.
        /// </summary>
        public bool IsFinderPluginMissing {
            get {
                return Base.FinderPlugin.Instance.FinderPlugins == null ||
                    !Base.FinderPlugin.Instance.FinderPlugins.Any();
                }
            }


        /// <summary>
        /// Records the client interface address, mask, gateway and hardware address seen when an
        /// Ethernet device is first added. This class adds and reads entries but never removes
        /// them.
        /// </summary>
        readonly Dictionary<Guid, ViewModel.RetomNetStatus> _retom_net_status_dictionary = new Dictionary<Guid, ViewModel.RetomNetStatus>();

        private Dictionary<Guid, ViewModel.RetomNetStatus> RetomNetStatusDictionary {
            get { return _retom_net_status_dictionary; }
            }
        /// <summary>
        /// Serializes the search event handlers so that two events for the same device cannot both
        /// find it missing and add it twice.
        /// </summary>
        readonly object _lockObject = new object();

        /// <summary>
        /// Creates and starts the finder thread unless one still runs. Otherwise it only clears
        /// the stop signal and raises the running flag.
        /// </summary>
        internal void StartDeviceFind()
            {
            IsRetomFindRunning = true;
            _stop_find_event.Reset();
            // If Stop and Start both come within the thread's one-second wait, Reset clears the
            // signal before the thread sees it, so the old thread keeps running and no second
            // thread is created.
            if (_find_thread == null || !_find_thread.IsAlive) {
                _find_thread = new Thread(RetomFinderThread);
                _find_thread.Start();
                }
            }

        internal void StopDeviceFind()
            {
            IsRetomFindRunning = false;
            // This only signals the thread, so it can still add devices until it leaves its
            // current wait or, on the fallback path, finishes its current scan.
            _stop_find_event.Set();
            }




        /// <summary>
        /// Thread body: picks a search path, subscribes its handlers, loops until the stop event is
        /// set, then removes the handlers it added.
        /// </summary>
        private void RetomFinderThread()
            {
            // Missing plugins are logged as critical but do not end the thread; it falls back to
            // RetomFind.
            if (IsFinderPluginMissing) Logging.LogWriteLine<BaseWizard>(RetomConfigLocalization.RetomSearchWizardPageVM.ModulesNotFound.GetValue(), Logging.LogLevelEnum.Critical);

            // Plugin message handler. It matches a device by serial number, type and connection
            // type, so the same unit seen over USB and over Ethernet gives two entries.
            EventHandler<RetomSearchEventHandlerArg> RetomFindEvent = (s2, e2) => {
                lock (_lockObject) {
                    {
                        ViewModel.RetomNetStatus retom_net_status = null;
                        // Lazy query that runs again each time devices is enumerated below.
                        IEnumerable<Retom> devices = DeviceList.Where(p => p.RetomSN == e2.RetomSN &&
                                                                           p.Type == e2.RetomType && p.Communication.ConnectionType == e2.Connection);
                        // A device that answered and is not listed yet is built with Guid.Empty
                        // and filled from the ping reply.
                        if (!devices.Any() && e2.PingReplay.IsResponse) {
                            Retom retom = new Retom(e2.RetomType, Guid.Empty) {
                                RetomSN = e2.RetomSN
                                };
                            retom.Communication.BufferData = e2.PingReplay.BufferData;
                            retom.Communication.IsAssociated = e2.IsAssociated;
                            retom.Communication.ConnectionType = e2.Connection;
                            retom.Communication.NET_IPAddress = e2.PingReplay.RetomIPAddress;
                            {
                                if (!string.IsNullOrEmpty(e2.PingReplay.RetomFW)) {
                                    System.Version tmpVersion = null;
                                    var tmpVersionString = e2.PingReplay.RetomFW;
                                    // Firmware text is cut at the first hyphen before parsing, so
                                    // "2.1.5-rc" becomes "2.1.5" and parses. A hyphen at position
                                    // 0 is kept, parsing then fails and FWVersion becomes null.
                                    int pos = tmpVersionString.IndexOf('-');
                                    if (pos > 0) tmpVersionString = tmpVersionString.Substring(0, pos);
                                    if (System.Version.TryParse(tmpVersionString, out tmpVersion)) retom.Communication.FWVersion = tmpVersion;
                                    else retom.Communication.FWVersion = null;
                                    }
                                }


                            // Only Ethernet devices get network settings and a status record that
                            // holds the client interface data from the same reply.
                            if (e2.Connection == ConnectTypeEnum.ETHERNET) {
                                retom.Communication.NET_IPAddress = e2.PingReplay.RetomIPAddress;
                                retom.Communication.NET_Netmask = e2.PingReplay.RetomNetMask;
                                retom.Communication.NET_IPGateway = e2.PingReplay.RetomtGatway;
                                retom.Communication.NET_RETOM_MAC = e2.PingReplay.RetomHW;

                                retom_net_status = new ViewModel.RetomNetStatus {
                                    Retom = retom
                                    };
                                // Dictionary.Add throws if a record with this GUID already exists.
                                RetomNetStatusDictionary.Add(retom.GUID, retom_net_status);
                                retom_net_status.NET_IPAddress = e2.PingReplay.ClientIPAddress;
                                retom_net_status.NET_Netmask = e2.PingReplay.ClientNetMask;
                                retom_net_status.NET_IPGateway = e2.PingReplay.ClientGatway;
                                retom_net_status.NET_HWAddress = e2.PingReplay.ClientHW;
                                retom.Communication.NET_Associated_MAC = e2.PingReplay.AssocciateHW;
                                // Busy only when the state reads "busy" in any case and the
                                // associated hardware address differs from this client's, so a
                                // busy device associated with this client counts as free.
                                if (e2.PingReplay.State != null && e2.PingReplay.State.ToLower().Equals("busy") && e2.PingReplay.ClientHW != e2.PingReplay.AssocciateHW) {
                                    retom.Communication.IsBusy = true;
                                    }
                                else {
                                    retom.Communication.IsBusy = false;
                                    }
                                }



                            // DeviceList is bound to the UI, so it is changed on the dispatcher
                            // thread. Invoke blocks this handler, which still holds the lock,
                            // until the add completes.
                            this.Dispatcher.Invoke(() => {
                                DeviceList.Add(retom);
                                });
                            }

                        else if (e2.PingReplay.IsResponse) {
                            // When any match's association flag differs from the event, the first
                            // match's flag is set to the event's value.
                            foreach (var device in devices) {
                                if (device.Communication.IsAssociated != e2.IsAssociated) {
                                    devices.FirstOrDefault().Communication.IsAssociated = e2.IsAssociated;
                                    }
                                }
                            }
                        else {
                            // Without an answer every matching device is removed; ToArray takes a
                            // snapshot so the collection is not enumerated while it changes.
                            Retom[] old_devices = DeviceList.Where(p => p.RetomSN == e2.RetomSN &&
                                                                     p.Type == e2.RetomType && p.Communication.ConnectionType == e2.Connection).ToArray();
                            Invoke(new Action(() => old_devices.ForEach(d => DeviceList.Remove(d))));
                            }
                        }
                    }
                };

            // These handlers are created only on the fallback path and stay null otherwise, which
            // the cleanup after the loop checks.
            EventHandler<RetomFindEventArg> retom_find_event = null;
            EventHandler compliteEvent = null;
            // Set when a RetomFind scan completes. It is auto-reset, so each wait uses up one
            // completion.
            AutoResetEvent compliteEvent_resetEvent = new AutoResetEvent(false);
            if (IsFinderPluginMissing) {
                retom_find_event = (s2, e2) => {
                    ViewModel.RetomNetStatus retom_net_status = null;
                    lock (_lockObject) {
                        {
                            IEnumerable<Retom> devices = DeviceList.Where(p => p.RetomSN == e2.RetomSN && p.Type == e2.RetomType && p.Communication.ConnectionType == e2.ConnectType);
                            if (devices.Count() == 0) {
                                Retom retom = new Retom(e2.RetomType, Guid.Empty) {
                                    RetomSN = e2.RetomSN
                                    };
                                retom.Communication.BufferData = e2.BufferData;

                                // Association starts false. An Ethernet device becomes true when
                                // its associated MAC matches this client's interface MAC ignoring
                                // case, and null when the associated MAC is the literal
                                // 00:00:00:00:00:00; any other connection counts as associated.
                                bool? IsAssociated = false;
                                if (e2.ConnectType == ConnectTypeEnum.ETHERNET) {
                                    retom.Communication.NET_IPAddress = e2.RetomIP;
                                    retom.Communication.NET_Netmask = e2.RetomNetMask;
                                    retom.Communication.NET_IPGateway = e2.RetomGateWay;
                                    retom.Communication.NET_RETOM_MAC = e2.RetomHW;
                                    retom.Communication.NET_Associated_MAC = e2.AssociatedHW;

                                    retom_net_status = new ViewModel.RetomNetStatus {
                                        Retom = retom
                                        };
                                    RetomNetStatusDictionary.Add(retom.GUID, retom_net_status);
                                    retom_net_status.NET_IPAddress = e2.ClientIP;
                                    retom_net_status.NET_Netmask = e2.ClientNetMask;
                                    retom_net_status.NET_IPGateway = e2.ClientGateWay;
                                    retom_net_status.NET_HWAddress = e2.ClientInterfaceHW;
                                    if (e2.AssociatedHW.ToLower().Equals(e2.ClientInterfaceHW.ToLower()))
                                        IsAssociated = true;
                                    else if (e2.AssociatedHW.Equals("00:00:00:00:00:00"))
                                        IsAssociated = null;
                                    }
                                else {
                                    IsAssociated = true;
                                    }
                                // These fields are set for every connection type, not just
                                // Ethernet.
                                retom.Communication.NET_IPAddress = e2.RetomIP;
                                retom.Communication.NET_Netmask = e2.RetomNetMask;
                                retom.Communication.NET_IPGateway = e2.RetomGateWay;
                                retom.Communication.NET_RETOM_MAC = e2.RetomHW;
                                retom.Communication.NET_Associated_MAC = e2.AssociatedHW;
                                retom.Communication.ConnectionType = e2.ConnectType;
                                retom.Communication.NET_Associated_MAC = e2.AssociatedHW;
                                retom.Communication.NET_RETOM_MAC = e2.RetomHW;
                                retom.Communication.IsAssociated = IsAssociated;
                                retom.Communication.USB_Identify = e2.Retom_USB_Identity;
                                // Any status other than "free", in any case, marks the device
                                // busy.
                                retom.Communication.IsBusy = !e2.Status.ToLower().Equals("free");
                                this.Dispatcher.Invoke(() => {
                                    DeviceList.Add(retom);
                                    });
                                }
                            else {
                                // A device already listed has its buffer data replaced only by a
                                // non-empty value.
                                Retom retom = devices.First();
                                if (!string.IsNullOrEmpty( e2.BufferData)) {
                                    retom.Communication.BufferData = e2.BufferData;
                                    }
                                if (e2.ConnectType == ConnectTypeEnum.ETHERNET) {
                                    // Stored client settings are overwritten only when the device
                                    // is not associated, the two addresses fail the mutual subnet
                                    // check and no gateway was recorded. Each early return keeps
                                    // the settings from the first sighting.
                                    RetomNetStatusDictionary.TryGetValue(retom.GUID, out retom_net_status);
                                    if (retom_net_status != null) {
                                        if (retom.IsAssociated) {
                                            return;
                                            }
                                        else {
                                            if (retom.Communication.NET_IPAddress.IsInSameSubnet(retom_net_status.NET_IPAddress, retom_net_status.NET_Netmask) &&
                                                 retom_net_status.NET_IPAddress.IsInSameSubnet(retom.Communication.NET_IPAddress, retom.Communication.NET_Netmask))
                                                return;
                                            else if (retom_net_status.NET_IPGateway != null) {
                                                return;
                                                }
                                            else {
                                                retom_net_status.NET_IPAddress = e2.ClientIP;
                                                retom_net_status.NET_Netmask = e2.ClientNetMask;
                                                retom_net_status.NET_IPGateway = e2.ClientGateWay;
                                                retom_net_status.NET_HWAddress = e2.ClientInterfaceHW;
                                                }
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    };
                // The completion handler only releases the loop's wait for the current scan.
                compliteEvent = (s2, e2) => compliteEvent_resetEvent.Set();

                // Subscribed before the first StartFind so that results from the first scan reach
                // the handler.
                RetomFind.RetomFindCompliteEvent += compliteEvent;
                RetomFind.RetomFindEvent += retom_find_event;
                }

            if (!IsFinderPluginMissing) {
                // Each plugin gets the same handler and starts its own search; results then arrive
                // through the handler while the loop below only waits for stop.
                Base.FinderPlugin.Instance.FinderPlugins.ForEach(plugin => {
                    plugin.OnRetomSearchMessageResive += RetomFindEvent;
                    plugin.StartSearchRetoms();
                    });
                }

            // Fallback path: run one full scan, wait for its completion with no timeout, then wait
            // up to one second for stop, so stop is noticed only after a scan completes. Plugin
            // path: poll the stop event every second.
            while (true) {
                if (IsFinderPluginMissing) {

                    RetomFind.StartFind(RetomFind.FindInterfacesEnum.USB_AND_ETHERNET);
                    compliteEvent_resetEvent.WaitOne();
                    if (_stop_find_event.WaitOne(1000)) {
                        break;
                        }
                    }
                else {
                    if (_stop_find_event.WaitOne(1000)) {
                        break;
                        }
                    }
                };

            // Each plugin stops its search and the handler is detached, so a later finder thread
            // that subscribes again does not get each message twice.
            if (!IsFinderPluginMissing) {
                Base.FinderPlugin.Instance.FinderPlugins.ForEach(plugin => {
                    plugin.StopSearchRetoms();
                    plugin.OnRetomSearchMessageResive -= RetomFindEvent;
                    });
                }
            if (compliteEvent != null) RetomFind.RetomFindCompliteEvent -= compliteEvent;
            if (retom_find_event != null) RetomFind.RetomFindEvent -= retom_find_event;
            }

        }
    }
