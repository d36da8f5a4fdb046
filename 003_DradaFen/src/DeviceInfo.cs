/*
 * Plain holder of a device's connection data, either a serial port and baud rate or an IP and
 * port, together with its identifying details.
 */
using System;

namespace DradaFen
{
    public class DeviceInfo
    {
        public string ComPort;
        public uint BaudRate;
        public ushort Address = 0;
        public bool Ethernet;
        public string IP;
        public int Port;
        public double CreationDateTime = 0.0;
        public string DeviceType = "";
        public ushort Number = 0;
        public ushort Series = 0;
        public uint ID = 0;
        public string Version = "";
        public string ProtectionType = "";
    }
}
