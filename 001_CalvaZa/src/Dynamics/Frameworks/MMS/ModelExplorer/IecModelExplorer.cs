namespace Dynamics.Frameworks.MMS.ModelExplorer
{
    /// <summary>
    /// Browses an IEC 61850 model. References have the form "LD/LN.DO.DA[FC]", where LD is the
    /// IED name followed by the LD instance. Lists are null when the given element is unknown.
    /// </summary>
    public abstract class IecModelExplorer
    {
        /// <summary>Logical device names of the active IED.</summary>
        public abstract string[] GetLogicalDevices();
        /// <summary>Logical node references "LD/LN" of a logical device.</summary>
        public abstract string[] GetDataObjects(string logicalDevice);
        /// <summary>Names of the children of a reference, only those holding attributes of the
        /// reference's FC when it has one; empty for a leaf.</summary>
        public abstract string[] GetVariableSpecification(string reference);
        /// <summary>Data set references "LD/LN.name" of a logical device.</summary>
        public abstract string[] GetDataSets(string logicalDevice);
        /// <summary>Member references "LD/LN.DO[.DA][FC]" of a data set.</summary>
        public abstract string[] GetDataSetVariables(string dataSet);
        public abstract string GetRcbDataSet(string controlBlock);
        public abstract string GetGooseDataSet(string controlBlock);
        public abstract string GetSvDataSet(string controlBlock);
        /// <summary>Report control block references "LD/LN.name" of a logical device.</summary>
        public abstract string[] GetReportControlBlocks(string logicalDevice);
        public abstract string[] GetGooseControlBlocks(string logicalDevice);
        public abstract string[] GetSvControlBlocks(string logicalDevice, bool isMulticast);
        /// <summary>The value of a leaf attribute, null for any other reference.</summary>
        public abstract object GetDataAttributeValue(string reference);
    }
}
