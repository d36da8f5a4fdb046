using System.Collections.Generic;
using System.Linq;

namespace Dynamics.Frameworks.MMS.ModelExplorer
{
    /// <summary>
    /// Descriptions of IEC 61850 logical node classes and data object and attribute names, from
    /// a short table of the common ones. The explorer's logical devices and logical node
    /// references are cached; set the caches to null to read them again.
    /// </summary>
    public static class IedModelExplorerHelper
    {
        public static string[] LogicalDeviceNames { get; set; }
        public static string[] DataObjectReferences { get; set; }

        /// <summary>
        /// "LD/LN" of a node of the explorer gives the description of its class.
        /// </summary>
        public static string GetLogicalNodeDescription(IecModelExplorer explorer, string reference)
        {
            if (!IsLogicalNode(explorer, reference))
                return null;
            var name = reference.Substring(reference.IndexOf('/') + 1);
            var lnClass = name == "LLN0" ? name : name.TrimEnd("0123456789".ToCharArray());
            if (lnClass.Length > 4)
                lnClass = lnClass.Substring(lnClass.Length - 4);
            return LogicalNodeClasses.TryGetValue(lnClass, out string description) ? description : null;
        }

        /// <summary>
        /// "LD/LN.DO" of a node of the explorer gives the description of the data object name.
        /// </summary>
        public static string GetDataObjectDescription(IecModelExplorer explorer, string reference)
        {
            var dot = reference.IndexOf('.', reference.IndexOf('/') + 1);
            if (dot < 0 || !IsLogicalNode(explorer, reference.Substring(0, dot)))
                return null;
            return GetUniversalDescription(explorer, reference);
        }

        /// <summary>
        /// The description of the last name of a reference, without its FC and number.
        /// </summary>
        public static string GetUniversalDescription(IecModelExplorer explorer, string reference)
        {
            var name = MmsFCHelper.GetName(reference);
            name = name.Substring(name.LastIndexOf('.') + 1).TrimEnd("0123456789".ToCharArray());
            return Names.TryGetValue(name, out string description) ? description : null;
        }

        private static bool IsLogicalNode(IecModelExplorer explorer, string reference)
        {
            if (LogicalDeviceNames == null)
                LogicalDeviceNames = explorer.GetLogicalDevices() ?? new string[0];
            if (DataObjectReferences == null)
                DataObjectReferences = LogicalDeviceNames.SelectMany(ld => explorer.GetDataObjects(ld) ?? new string[0]).ToArray();
            return DataObjectReferences.Contains(reference);
        }

        private static readonly Dictionary<string, string> LogicalNodeClasses = new Dictionary<string, string>
        {
            { "LLN0", "Logical node zero" }, { "LPHD", "Physical device information" },
            { "GGIO", "Generic process I/O" }, { "CSWI", "Switch controller" },
            { "XCBR", "Circuit breaker" }, { "XSWI", "Circuit switch" },
            { "MMXU", "Measurement" }, { "MSQI", "Sequence and imbalance" },
            { "PTOC", "Time overcurrent" }, { "PIOC", "Instantaneous overcurrent" },
            { "PDIS", "Distance" }, { "PDIF", "Differential" }, { "PTRC", "Protection trip conditioning" },
            { "PTOV", "Overvoltage" }, { "PTUV", "Undervoltage" }, { "RREC", "Autoreclosing" },
            { "RBRF", "Breaker failure" }, { "TCTR", "Current transformer" }, { "TVTR", "Voltage transformer" },
        };

        private static readonly Dictionary<string, string> Names = new Dictionary<string, string>
        {
            { "Mod", "Mode" }, { "Beh", "Behaviour" }, { "Health", "Health" }, { "NamPlt", "Name plate" },
            { "Loc", "Local control" }, { "Pos", "Switch position" }, { "Ind", "General indication" },
            { "Op", "Operate" }, { "Str", "Start" }, { "Tr", "Trip" }, { "A", "Phase currents" },
            { "PhV", "Phase to ground voltages" }, { "PPV", "Phase to phase voltages" }, { "Hz", "Frequency" },
            { "TotW", "Total active power" }, { "TotVAr", "Total reactive power" },
            { "stVal", "Status value" }, { "q", "Quality" }, { "t", "Time stamp" }, { "mag", "Magnitude" },
            { "ang", "Angle" }, { "cVal", "Complex value" }, { "instMag", "Instantaneous magnitude" },
            { "general", "General" }, { "dirGeneral", "General direction" }, { "ctlModel", "Control model" },
            { "ctlVal", "Control value" }, { "Oper", "Operate" }, { "SBO", "Select before operate" },
            { "Cancel", "Cancel" }, { "d", "Description" }, { "vendor", "Vendor" }, { "swRev", "Software revision" },
            { "phsA", "Phase A" }, { "phsB", "Phase B" }, { "phsC", "Phase C" }, { "neut", "Neutral" },
        };
    }
}
