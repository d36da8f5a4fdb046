// Stand-in for the IEC 61850 client library's connection: it talks to the simulated IED.
using System;
using System.Collections.Generic;
using System.Linq;

namespace IEC61850.Client
{
    public class IedConnection : IDisposable
    {
        private SimulatedIed _Device;

        /// <summary>
        /// Milliseconds; the simulated IED answers at once.
        /// </summary>
        public int ConnectTimeout { get; set; } = 10000;

        public void Connect(string hostname, int tcpPort) => _Device = SimulatedIed.Connect(hostname, tcpPort);

        /// <summary>
        /// The logical device names, or with fileDirectory set the names of the files.
        /// </summary>
        public List<string> GetServerDirectory(bool fileDirectory)
        {
            if (_Device == null)
                throw new InvalidOperationException("Not connected");
            return (fileDirectory ? _Device.ReadPaths() : _Device.LoadModel().GetLogicalDevices()).ToList();
        }

        public void Release() => _Device = null;

        public void Dispose() => _Device = null;
    }
}
