// Stand-in for the MMS file services of a live device: it reads the simulated IED's file store.
using IEC61850;

namespace Dynamics.Frameworks.MMS
{
    public class MmsStorageManager
    {
        private readonly string _Address;
        private readonly int _Port;

        public MmsStorageManager(string address, int port)
        {
            _Address = address;
            _Port = port;
        }

        /// <summary>
        /// The device's files, '/'-separated.
        /// </summary>
        public string[] ReadPaths() => SimulatedIed.Connect(_Address, _Port).ReadPaths();

        /// <summary>
        /// Copies the device's files into the folder, keeping their subfolders.
        /// </summary>
        public void LoadFiles(string[] paths, string targetFolder)
        {
            var device = SimulatedIed.Connect(_Address, _Port);
            foreach (var path in paths)
                device.CopyFile(path, targetFolder);
        }
    }
}
