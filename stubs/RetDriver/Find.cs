// Stand-in for the RetDriver device driver library of the Retom test devices: the device search
// over SIMULATED devices (no hardware, no network traffic).
//
// Setting: the environment variable RETDRIVER_SIMULATED_DEVICES names the simulated devices of
// this machine, separated by ';', each as  Type:SerialNumber@IPAddress[/Firmware], e.g.
//   RETDRIVER_SIMULATED_DEVICES=Retom61:1234@127.0.0.1/2.1
// Type is a RetomTypeEnum name. Only loopback addresses (127.x.x.x) are taken; other entries are
// ignored. Without the variable the search finds nothing. The variable is read at each search,
// and a device keeps its state (address, association, connection) while its entry stays.
// The finder answers from that state: the client side of every device is this machine's
// loopback interface (127.0.0.1/255.0.0.0); the MAC addresses are made from the addresses
// (client 02:00:<client IP>, device 02:52:<device IP>); ARP answers for a device's address only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using RetDriver.Driver.Core;
using RetDriver.Info.Base;

namespace RetDriver.Info.Find
{
    public static class RetomFind
    {
        private const string SettingName = "RETDRIVER_SIMULATED_DEVICES";
        internal static readonly IPAddress ClientAddress = IPAddress.Loopback;
        internal static readonly IPAddress ClientMask = IPAddress.Parse("255.0.0.0");
        internal const string NoMac = "00:00:00:00:00:00";
        private static readonly object Lock = new object();
        private static readonly Dictionary<string, SimulatedDevice> Known = new Dictionary<string, SimulatedDevice>();

        public enum FindInterfacesEnum
        {
            USB,
            ETHERNET,
            USB_AND_ETHERNET,
        }

        public enum ARPStatusEnum
        {
            ERROR_SUCCESS = 0,
            ErrorTimeout = 1460,
        }

        /// <summary>Raised for each device found, on the searching thread.</summary>
        public static event EventHandler<RetomFindEventArg> RetomFindEvent;

        /// <summary>Raised when a search has ended.</summary>
        public static event EventHandler RetomFindCompliteEvent;

        internal static string ClientMac => Mac("02:00:", ClientAddress);

        /// <summary>
        /// Searches the given interfaces; returns when the search has ended. The simulated devices
        /// are Ethernet devices.
        /// </summary>
        public static void StartFind(FindInterfacesEnum interfaces)
        {
            if (interfaces != FindInterfacesEnum.USB)
                foreach (var device in Devices())
                    RetomFindEvent?.Invoke(null, device.ToFindEventArg());
            RetomFindCompliteEvent?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Binds the device to this machine.
        /// </summary>
        public static void SetAssocciation(Retom retom)
        {
            var device = Locate(retom);
            if (device != null)
                device.AssociatedMac = ClientMac;
        }

        /// <summary>
        /// Gives the device a new address; false when the device does not answer.
        /// </summary>
        public static bool SetIPAddress(Retom retom, IPAddress address, IPAddress mask, IPAddress gateway)
        {
            var device = Locate(retom);
            if (device == null || address == null)
                return false;
            lock (Lock)
            {
                device.Address = address;
                device.Mask = mask;
                device.Gateway = gateway;
            }
            return true;
        }

        /// <summary>
        /// Asks for the MAC address of destIp (addresses as BitConverter.ToInt32 of their bytes).
        /// Only a simulated device answers.
        /// </summary>
        public static ARPStatusEnum SendARP(int destIp, int srcIp, byte[] mac, ref uint macLen)
        {
            var device = Devices().FirstOrDefault(x => BitConverter.ToInt32(x.Address.GetAddressBytes(), 0) == destIp);
            if (device == null)
                return ARPStatusEnum.ErrorTimeout;
            var bytes = device.Mac.Split(':').Select(x => byte.Parse(x, NumberStyles.HexNumber)).ToArray();
            macLen = (uint)Math.Min(bytes.Length, Math.Min(mac.Length, (int)macLen));
            Array.Copy(bytes, mac, macLen);
            return ARPStatusEnum.ERROR_SUCCESS;
        }

        /// <summary>
        /// The simulated device a device object stands for: same type and serial number, or same
        /// type and address.
        /// </summary>
        internal static SimulatedDevice Locate(Retom retom)
        {
            var address = retom.Communication.NET_IPAddress;
            return Devices().FirstOrDefault(x => x.Type == retom.Type && (x.SN == retom.RetomSN || (address != null && address.Equals(x.Address))));
        }

        internal static string Mac(string prefix, IPAddress address) =>
            prefix + string.Join(":", address.GetAddressBytes().Select(x => x.ToString("X2")));

        /// <summary>
        /// The devices the setting names now, with the state kept from earlier searches.
        /// </summary>
        internal static List<SimulatedDevice> Devices()
        {
            var setting = Environment.GetEnvironmentVariable(SettingName) ?? "";
            lock (Lock)
            {
                var result = new List<SimulatedDevice>();
                foreach (var entry in setting.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()))
                {
                    if (!Known.TryGetValue(entry, out var device))
                    {
                        device = SimulatedDevice.Parse(entry);
                        if (device == null)
                            continue;
                        Known.Add(entry, device);
                    }
                    result.Add(device);
                }
                return result;
            }
        }
    }

    /// <summary>
    /// State of one simulated device.
    /// </summary>
    internal class SimulatedDevice
    {
        public RetomTypeEnum Type;
        public int SN;
        public IPAddress Address;
        public IPAddress Mask;
        public IPAddress Gateway;
        public string AssociatedMac = RetomFind.NoMac;
        public Version Firmware;
        /// <summary>The driver connected to the device; the device is busy while one is.</summary>
        public RetomDriver Driver;

        public string Mac => RetomFind.Mac("02:52:", Address);

        public static SimulatedDevice Parse(string entry)
        {
            var at = entry.Split('@');
            var id = at[0].Split(':');
            var address = at.Length == 2 ? at[1].Split('/') : new string[0];
            if (id.Length != 2 || address.Length == 0
                || !Enum.TryParse(id[0], out RetomTypeEnum type) || !int.TryParse(id[1], out int sn)
                || !IPAddress.TryParse(address[0], out var ip) || !IPAddress.IsLoopback(ip))
                return null;
            Version firmware = null;
            if (address.Length > 1)
                Version.TryParse(address[1], out firmware);
            return new SimulatedDevice { Type = type, SN = sn, Address = ip, Mask = RetomFind.ClientMask, Firmware = firmware ?? new Version(1, 0) };
        }

        public RetomFindEventArg ToFindEventArg() => new RetomFindEventArg
        {
            ConnectType = ConnectTypeEnum.ETHERNET,
            RetomType = Type,
            RetomSN = SN,
            RetomIP = Address,
            RetomNetMask = Mask,
            RetomGateWay = Gateway,
            RetomHW = Mac,
            AssociatedHW = AssociatedMac,
            ClientIP = RetomFind.ClientAddress,
            ClientNetMask = RetomFind.ClientMask,
            ClientInterfaceHW = RetomFind.ClientMac,
            Status = Driver == null ? "free" : "busy",
            RetomFW = Firmware.ToString(),
        };
    }

    public class RetomFindEventArg : EventArgs
    {
        public ConnectTypeEnum ConnectType { get; set; }
        public RetomTypeEnum RetomType { get; set; }
        public int RetomSN { get; set; }
        public IPAddress RetomIP { get; set; }
        public IPAddress RetomNetMask { get; set; }
        public IPAddress RetomGateWay { get; set; }
        public string RetomHW { get; set; }
        public string RetomFW { get; set; }
        public string AssociatedHW { get; set; }
        public IPAddress ClientIP { get; set; }
        public IPAddress ClientNetMask { get; set; }
        public IPAddress ClientGateWay { get; set; }
        public string ClientInterfaceHW { get; set; }
        /// <summary>"free", or "busy" while a driver is connected.</summary>
        public string Status { get; set; }
        public string BufferData { get; set; }
        public string Retom_USB_Identity { get; set; }
    }

    /// <summary>
    /// The device's answer to the finder's ping.
    /// </summary>
    public class PingReplay
    {
        public bool IsResponse { get; set; }
        public RetomStatusEnum RetomStatus { get; set; }
        public IPAddress RetomIPAddress { get; set; }
        public IPAddress RetomNetMask { get; set; }
        public IPAddress RetomtGatway { get; set; }
        public string RetomHW { get; set; }
        public string RetomFW { get; set; }
        public string AssocciateHW { get; set; }
        public IPAddress ClientIPAddress { get; set; }
        public IPAddress ClientNetMask { get; set; }
        public IPAddress ClientGatway { get; set; }
        public string ClientHW { get; set; }
        public string State { get; set; }
        public string BufferData { get; set; }
    }

    /// <summary>
    /// A message of the finder service about one device.
    /// </summary>
    public class RetomSearchEventHandlerArg : EventArgs
    {
        public RetomTypeEnum RetomType { get; set; }
        public int RetomSN { get; set; }
        public ConnectTypeEnum Connection { get; set; }
        /// <summary>True when bound to this machine, null when bound to none, else false.</summary>
        public bool? IsAssociated { get; set; }
        public PingReplay PingReplay { get; set; } = new PingReplay();
    }

    /// <summary>
    /// Client of the device-finder service (the RetFinderService program exports one).
    /// </summary>
    public interface IRetomFinderClient : IDisposable
    {
        event EventHandler<RetomSearchEventHandlerArg> OnRetomSearchMessageResive;
        event EventHandler OnSearchComplite;

        /// <summary>Receives a copy of a checked device (same GUID) with its found state.</summary>
        Action<Retom> OnCheckAccessRetomResultCommandResive { get; set; }

        bool CheckService();
        void StartSearchRetoms();
        void StopSearchRetoms();
        void StartCheckAccessRetom(Retom retom);
        void StopCheckAccessRetom(Retom retom);
    }
}

namespace RetCommon
{
    public static class IPAddressExtensions
    {
        /// <summary>
        /// True when address lies in the subnet of other with the given mask.
        /// </summary>
        public static bool IsInSameSubnet(this IPAddress address, IPAddress other, IPAddress mask)
        {
            if (address == null || other == null || mask == null)
                return false;
            var a = address.GetAddressBytes();
            var b = other.GetAddressBytes();
            var m = mask.GetAddressBytes();
            return a.Length == b.Length && a.Length == m.Length && a.Select((x, i) => (x & m[i]) == (b[i] & m[i])).All(x => x);
        }
    }
}
