// Stand-in for the live model explorer: it browses the model of the simulated IED.
using System;
using Dynamics.Frameworks.ModelExplorer;
using IEC61850;

namespace Dynamics.Frameworks.MMS.ModelExplorer
{
    public class IedModelExplorer : IecModelExplorer, IDisposable
    {
        private SclModelExplorer _Model;

        /// <summary>
        /// "host" or "host:port" (port 102 by default); false when no IED answers there.
        /// </summary>
        public bool Connect(string ipAddress, uint timeout)
        {
            var port = 102;
            var host = MmsHelper.ParseHostString(ipAddress, ref port);
            _Model = SimulatedIed.Find(host, port)?.LoadModel();
            return _Model != null;
        }

        public void Dispose() => _Model = null;

        public override string[] GetLogicalDevices() => _Model?.GetLogicalDevices();
        public override string[] GetDataObjects(string logicalDevice) => _Model?.GetDataObjects(logicalDevice);
        public override string[] GetVariableSpecification(string reference) => _Model?.GetVariableSpecification(reference);
        public override string[] GetDataSets(string logicalDevice) => _Model?.GetDataSets(logicalDevice);
        public override string[] GetDataSetVariables(string dataSet) => _Model?.GetDataSetVariables(dataSet);
        public override string GetRcbDataSet(string controlBlock) => _Model?.GetRcbDataSet(controlBlock);
        public override string GetGooseDataSet(string controlBlock) => _Model?.GetGooseDataSet(controlBlock);
        public override string GetSvDataSet(string controlBlock) => _Model?.GetSvDataSet(controlBlock);
        public override string[] GetReportControlBlocks(string logicalDevice) => _Model?.GetReportControlBlocks(logicalDevice);
        public override string[] GetGooseControlBlocks(string logicalDevice) => _Model?.GetGooseControlBlocks(logicalDevice);
        public override string[] GetSvControlBlocks(string logicalDevice, bool isMulticast) => _Model?.GetSvControlBlocks(logicalDevice, isMulticast);
        public override object GetDataAttributeValue(string reference) => _Model?.GetDataAttributeValue(reference);
    }
}
