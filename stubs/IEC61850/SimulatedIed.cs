// Stand-in: the simulated IED that the live IEC 61850/MMS stand-ins talk to in place of a device.
using System;
using System.IO;
using System.Linq;
using Dynamics.Frameworks.MMS;
using Dynamics.Frameworks.ModelExplorer;

namespace IEC61850
{
    /// <summary>
    /// A simulated IED answers only at the address that a setting of this machine names (the
    /// environment variable IEC61850_SIMULATED_IED, "host" or "host:port", port 102 by default).
    /// Its file store is the folder named by IEC61850_SIMULATED_IED_FOLDER, and the first SCL
    /// file in that folder is its model.
    /// </summary>
    internal class SimulatedIed
    {
        public const string AddressSetting = "IEC61850_SIMULATED_IED";
        public const string FolderSetting = "IEC61850_SIMULATED_IED_FOLDER";
        private static readonly string[] SclExtensions = { ".cid", ".iid", ".icd", ".scd", ".sed", ".ssd" };

        private readonly string _Host;
        private readonly string _Folder;

        private SimulatedIed(string host, string folder)
        {
            _Host = host;
            _Folder = folder;
        }

        /// <summary>
        /// The simulated IED at host:port, or null when no setting names that address.
        /// </summary>
        public static SimulatedIed Find(string host, int port)
        {
            var setting = Environment.GetEnvironmentVariable(AddressSetting);
            if (string.IsNullOrEmpty(setting) || string.IsNullOrEmpty(host))
                return null;
            var settingPort = 102;
            var settingHost = MmsHelper.ParseHostString(setting, ref settingPort);
            if (!string.Equals(settingHost, host, StringComparison.OrdinalIgnoreCase) || settingPort != port)
                return null;
            return new SimulatedIed(host, Environment.GetEnvironmentVariable(FolderSetting));
        }

        /// <summary>
        /// As Find, but no IED there fails like a connection that gets no answer.
        /// </summary>
        public static SimulatedIed Connect(string host, int port) =>
            Find(host, port) ?? throw new TimeoutException($"No IED answers at {host}:{port}");

        /// <summary>
        /// The files of the store, '/'-separated and relative to it.
        /// </summary>
        public string[] ReadPaths()
        {
            if (string.IsNullOrEmpty(_Folder) || !Directory.Exists(_Folder))
                return new string[0];
            var root = Path.GetFullPath(_Folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Directory.GetFiles(root, "*", SearchOption.AllDirectories)
                .Select(file => file.Substring(root.Length).Replace(Path.DirectorySeparatorChar, '/'))
                .OrderBy(file => file, StringComparer.Ordinal)
                .ToArray();
        }

        public void CopyFile(string path, string targetFolder)
        {
            var target = Path.Combine(targetFolder, path);
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(Path.Combine(_Folder, path), target, true);
        }

        /// <summary>
        /// The model from the store's SCL file, with the IED whose IP is the host active, else
        /// the first IED. Without an SCL file the model is empty.
        /// </summary>
        public SclModelExplorer LoadModel()
        {
            var model = new SclModelExplorer();
            var scl = ReadPaths().FirstOrDefault(file => SclExtensions.Contains(Path.GetExtension(file).ToLowerInvariant()));
            if (scl == null || !model.LoadFile(Path.Combine(_Folder, scl)))
                return model;
            var names = model.GedIedNames();
            var active = names.FirstOrDefault(name =>
            {
                model.SetActiveIed(name);
                return model.ActiveIedIP().ToString() == _Host;
            });
            model.SetActiveIed(active ?? names.FirstOrDefault());
            return model;
        }
    }
}
