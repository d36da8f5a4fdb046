// Stand-in for the outside device-finder program RetFinderService.exe. The program loads it by
// MEF (CompositionHelper.GetExportedTypes(dir, "RetFinderService.exe"), contract
// IRetomFinderClient) and talks to the finder through the exported client. This client searches
// the simulated devices of RetDriver (RetomFind; the setting that names them is described in
// stubs/RetDriver/Find.cs) and answers from their state.
using System;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using RetDriver.Info;
using RetDriver.Info.Find;

namespace RetFinderService
{
    [Export(typeof(IRetomFinderClient))]
    public class RetomFinderClient : IRetomFinderClient
    {
        private volatile bool _stop;

        public event EventHandler<RetomSearchEventHandlerArg> OnRetomSearchMessageResive;
        public event EventHandler OnSearchComplite;

        public Action<Retom> OnCheckAccessRetomResultCommandResive { get; set; }

        /// <summary>The stand-in service is always running.</summary>
        public bool CheckService() => true;

        /// <summary>
        /// Runs one search round in the background: a message per device found, then
        /// OnSearchComplite.
        /// </summary>
        public void StartSearchRetoms()
        {
            _stop = false;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                foreach (var found in Find())
                {
                    if (_stop)
                        break;
                    OnRetomSearchMessageResive?.Invoke(this, ToMessage(found));
                }
                OnSearchComplite?.Invoke(this, EventArgs.Empty);
            });
        }

        public void StopSearchRetoms() => _stop = true;

        /// <summary>
        /// Looks for the device once and hands a copy of it (same GUID) with the found state to
        /// OnCheckAccessRetomResultCommandResive.
        /// </summary>
        public void StartCheckAccessRetom(Retom retom)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                var found = Find().FirstOrDefault(x => x.RetomType == retom.Type && x.RetomSN == retom.RetomSN);
                var result = new Retom(retom.Type, retom.GUID) { RetomSN = retom.RetomSN };
                var communication = result.Communication;
                communication.CopyFrom(retom.Communication);
                if (found == null)
                {
                    communication.NET_RetomFindStatus = RetomStatusEnum.NET_RETOMFIND_STATUS_RETOM_NOT_FOUND;
                    communication.NET_IPStatus = IPStatus.TimedOut;
                }
                else
                {
                    var message = ToMessage(found);
                    communication.NET_RetomFindStatus = message.PingReplay.RetomStatus;
                    communication.NET_IPStatus = IPStatus.Success;
                    communication.IsAssociated = message.IsAssociated;
                    communication.IsBusy = message.PingReplay.RetomStatus == RetomStatusEnum.Busy;
                    communication.NET_IPAddress = found.RetomIP;
                    communication.NET_Netmask = found.RetomNetMask;
                    communication.NET_IPGateway = found.RetomGateWay;
                    communication.NET_RETOM_MAC = found.RetomHW;
                    communication.NET_Associated_MAC = found.AssociatedHW;
                }
                OnCheckAccessRetomResultCommandResive?.Invoke(result);
            });
        }

        /// <summary>A check runs once, so there is nothing to stop.</summary>
        public void StopCheckAccessRetom(Retom retom) { }

        public void Dispose() => _stop = true;

        /// <summary>
        /// One search of the driver's finder, keeping only the answers to this thread's search.
        /// </summary>
        private static List<RetomFindEventArg> Find()
        {
            var result = new List<RetomFindEventArg>();
            var thread = Thread.CurrentThread;
            EventHandler<RetomFindEventArg> handler = (s, e) =>
            {
                if (Thread.CurrentThread == thread)
                    result.Add(e);
            };
            RetomFind.RetomFindEvent += handler;
            try
            {
                RetomFind.StartFind(RetomFind.FindInterfacesEnum.USB_AND_ETHERNET);
            }
            finally
            {
                RetomFind.RetomFindEvent -= handler;
            }
            return result;
        }

        private static RetomSearchEventHandlerArg ToMessage(RetomFindEventArg found)
        {
            bool? associated = found.AssociatedHW == found.ClientInterfaceHW ? true
                : found.AssociatedHW == "00:00:00:00:00:00" ? (bool?)null : false;
            bool busy = found.Status == "busy" && associated != true;
            return new RetomSearchEventHandlerArg
            {
                RetomType = found.RetomType,
                RetomSN = found.RetomSN,
                Connection = found.ConnectType,
                IsAssociated = associated,
                PingReplay = new PingReplay
                {
                    IsResponse = true,
                    RetomStatus = busy ? RetomStatusEnum.Busy : RetomStatusEnum.Finded,
                    RetomIPAddress = found.RetomIP,
                    RetomNetMask = found.RetomNetMask,
                    RetomtGatway = found.RetomGateWay,
                    RetomHW = found.RetomHW,
                    RetomFW = found.RetomFW,
                    AssocciateHW = found.AssociatedHW,
                    ClientIPAddress = found.ClientIP,
                    ClientNetMask = found.ClientNetMask,
                    ClientGatway = found.ClientGateWay,
                    ClientHW = found.ClientInterfaceHW,
                    State = found.Status,
                    BufferData = found.BufferData,
                },
            };
        }
    }
}
