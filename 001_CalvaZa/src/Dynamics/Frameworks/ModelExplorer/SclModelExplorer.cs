/*
 * Answers browsing queries against the model of one IED in an SCL document. It resolves references
 * of the form "LD/LN.A.B", with an optional functional constraint, by walking from the IED's
 * LDevice elements through the data type templates. LoadFile resets the active IED, so
 * SetActiveIed must be called after it; SetActiveIed builds the name and inst indexes that every
 * lookup relies on. Find is the shared resolver: it locates the LN by prefix, class and inst, then
 * descends through Children, which follows lnType, type and bType into the templates. Data sets
 * and control blocks are read from the LN elements, and FCDA entries are turned back into
 * references through the inst index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Dynamics.Frameworks.MMS;
using Dynamics.Frameworks.MMS.ModelExplorer;
using Dynamics.Frameworks.SCL;

namespace Dynamics.Frameworks.ModelExplorer
{
    /// <summary>
    /// Browses the model of one IED of an SCL file, the active one. Logical devices are named
    /// by the IED name and the LD instance (or by ldName where the file gives one).
    /// </summary>
    public class SclModelExplorer : IecModelExplorer
    {
        /// <summary>
        /// Holds the parsed document and its template index; every lookup goes through it, and
        /// LoadFile replaces its contents in place.
        /// </summary>
        private readonly SclFile _File = new SclFile();
        private string _IedName;
        private XElement _Ied;
        /// <summary>
        /// Logical device names in document order; the array stays empty until an IED with LDevices
        /// is active.
        /// </summary>
        private string[] _LogicalDeviceNames = new string[0];
        private readonly Dictionary<string, XElement> _LogicalDevices = new Dictionary<string, XElement>();
        /// <summary>
        /// Maps an LDevice inst, using the empty string for a missing one, to its logical device
        /// name, so that FCDA ldInst values map back to the names the other methods accept.
        /// </summary>
        private readonly Dictionary<string, string> _LogicalDeviceByInst = new Dictionary<string, string>();

        public bool LoadFile(string fileName)
        {
            // Resets the active IED before the document is replaced, so callers have to call
            // SetActiveIed again after loading.
            SetActiveIed(null);
            return _File.LoadFile(fileName);
        }

        public string[] GedIedNames() => _File.GedIedNames().ToArray();

        public void SetActiveIed(string iedName)
        {
            _IedName = iedName;
            // GetIed gives null for an unknown name or when no document is loaded; the indexes
            // then stay empty and every lookup returns null.
            _Ied = _File.GetIed(iedName);
            _LogicalDevices.Clear();
            _LogicalDeviceByInst.Clear();
            var names = new List<string>();
            if (_Ied != null)
                foreach (var ld in _Ied.Descendants(N("LDevice")))
                {
                    var inst = (string)ld.Attribute("inst");
                    // Default naming example: IED "P1" with inst "LD0" gives "P1LD0"; with no inst
                    // attribute, the null concatenates as empty and the name is just the IED name.
                    var name = (string)ld.Attribute("ldName") ?? iedName + inst;
                    // A repeated name keeps the first LDevice; the later one is neither listed nor
                    // indexed by inst.
                    if (_LogicalDevices.ContainsKey(name))
                        continue;
                    _LogicalDevices.Add(name, ld);
                    // Indexer assignment, so when two LDevices share an inst but have different
                    // names, the last one wins here.
                    _LogicalDeviceByInst[inst ?? string.Empty] = name;
                    names.Add(name);
                }
            _LogicalDeviceNames = names.ToArray();
        }

        /// <summary>
        /// The IP address of the active IED, "" when the file gives none.
        /// </summary>
        public object ActiveIedIP() => (_Ied == null ? null : _File.GetIedIP(_IedName)) ?? string.Empty;

        public override string[] GetLogicalDevices() => _LogicalDeviceNames;

        public override string[] GetDataObjects(string logicalDevice)
        {
            var ld = GetLogicalDevice(logicalDevice);
            // Each LN0 and LN child becomes "LD/" plus its node name, e.g. "P1LD0/LLN0"; an
            // unknown LD gives null, and an LD with no nodes gives an empty array.
            return ld == null ? null : LogicalNodes(ld).Select(ln => logicalDevice + "/" + LogicalNodeName(ln)).ToArray();
        }

        public override string[] GetVariableSpecification(string reference)
        {
            var node = Find(reference, out XElement ln, out string[] names, out string fc);
            if (node == null)
                return null;
            // Without an FC every child is listed; with one, e.g. "ST", a DO is kept only when
            // some DA below it has fc "ST", which HasFC checks recursively. The result holds bare
            // names, not full references.
            return Children(node).Where(child => fc.Length == 0 || HasFC(child, fc)).Select(NameOf).ToArray();
        }

        public override object GetDataAttributeValue(string reference)
        {
            var node = Find(reference, out XElement ln, out string[] names, out string fc);
            // Only leaf attributes have values; an LN, a DO, or a DA with BDAs gives null.
            if (node == null || !IsAttribute(node) || Children(node).Any())
                return null;
            // The instance value (DOI/SDI/DAI) comes first, then the value of the type template.
            XElement instance = ln;
            // Walks the instance tree (DOI/SDI/DAI) from the LN alongside the template path; for
            // "LD/XCBR1.Pos.stVal" it looks for a DOI named "Pos", then a DAI named "stVal". A
            // missing level leaves instance null.
            foreach (var name in names)
                instance = instance?.Elements().FirstOrDefault(e => NameOf(e) == name && IsInstance(e));
            // A DAI without Val falls back to the template's Val; if neither has one, the result
            // is null.
            var value = instance?.Element(N("Val")) ?? node.Element(N("Val"));
            return value?.Value;
        }

        /// <summary>
        /// The filter accepts every DataSet; GetControls turns an empty result into null.
        /// </summary>
        public override string[] GetDataSets(string logicalDevice) => GetControls(logicalDevice, "DataSet", e => true);

        public override string[] GetDataSetVariables(string dataSet)
        {
            // The data set reference must be "LD/LN.name", with exactly one name after the LN.
            var set = FindControl(dataSet, "DataSet");
            if (set == null)
                return null;
            return set.Elements(N("FCDA")).Select(fcda =>
            {
                var inst = (string)fcda.Attribute("ldInst") ?? string.Empty;
                // An ldInst not indexed for the active IED falls back to the default naming, IED
                // name plus inst.
                if (!_LogicalDeviceByInst.TryGetValue(inst, out string ld))
                    ld = _IedName + inst;
                // A missing prefix, lnClass or lnInst adds nothing, because a null string
                // concatenates as empty.
                var reference = ld + "/" + (string)fcda.Attribute("prefix") + (string)fcda.Attribute("lnClass") + (string)fcda.Attribute("lnInst");
                // For example, doName "Pos" with daName "stVal" gives "LD/XCBR1.Pos.stVal"; a
                // missing daName stops the reference at the DO.
                foreach (var part in new[] { "doName", "daName" })
                    if (fcda.Attribute(part) != null)
                        reference += "." + (string)fcda.Attribute(part);
                return MmsFCHelper.Concat(reference, (string)fcda.Attribute("fc"));
            }).ToArray();
        }

        /// <summary>
        /// Gives the data set reference beside the block: "LD/LLN0.brcb01" with datSet "Meas"
        /// yields "LD/LLN0.Meas".
        /// </summary>
        public override string GetRcbDataSet(string controlBlock) => GetControlDataSet(controlBlock, "ReportControl");
        public override string GetGooseDataSet(string controlBlock) => GetControlDataSet(controlBlock, "GSEControl");
        public override string GetSvDataSet(string controlBlock) => GetControlDataSet(controlBlock, "SampledValueControl");

        public override string[] GetReportControlBlocks(string logicalDevice) => GetControls(logicalDevice, "ReportControl", e => true);
        public override string[] GetGooseControlBlocks(string logicalDevice) => GetControls(logicalDevice, "GSEControl", e => true);

        /// <summary>
        /// A control without a multicast attribute counts as multicast.
        /// </summary>
        public override string[] GetSvControlBlocks(string logicalDevice, bool isMulticast) =>
            GetControls(logicalDevice, "SampledValueControl", e => ((bool?)e.Attribute("multicast") ?? true) == isMulticast);

        /// <summary>
        /// Data sets and control blocks "LD/LN.name" of the LD's nodes; null when there are none.
        /// </summary>
        private string[] GetControls(string logicalDevice, string kind, Func<XElement, bool> filter)
        {
            var ld = GetLogicalDevice(logicalDevice);
            if (ld == null)
                return null;
            var result = LogicalNodes(ld)
                .SelectMany(ln => ln.Elements(N(kind)).Where(filter).Select(e => logicalDevice + "/" + LogicalNodeName(ln) + "." + NameOf(e)))
                .ToArray();
            // Because an empty result becomes null, callers cannot tell an unknown LD from one
            // without controls of this kind.
            return result.Length == 0 ? null : result;
        }

        /// <summary>
        /// The data set of a control block; it lies in the control block's node.
        /// </summary>
        private string GetControlDataSet(string controlBlock, string kind)
        {
            // Null when the block is not found, or when its datSet is missing or empty.
            var dataSet = (string)FindControl(controlBlock, kind)?.Attribute("datSet");
            if (string.IsNullOrEmpty(dataSet))
                return null;
            var reference = MmsFCHelper.GetName(controlBlock);
            // Keeps the FC-stripped reference up to and including its last dot, then appends the
            // data set name; FindControl has already required a dot.
            return reference.Substring(0, reference.LastIndexOf('.') + 1) + dataSet;
        }

        private XElement FindControl(string reference, string kind)
        {
            // With walk off, only the LN is resolved, and exactly one name must follow it:
            // "LD/LLN0.ds1" passes, while "LD/LLN0" and "LD/LLN0.a.b" do not.
            if (Find(reference, out XElement ln, out string[] names, out string fc, false) == null || names.Length != 1)
                return null;
            return ln.Elements(N(kind)).FirstOrDefault(e => NameOf(e) == names[0]);
        }

        /// <summary>
        /// Resolves "LD/LN.A.B[FC]" to its node of the model: the LN element, a DO, SDO, DA or BDA.
        /// With walk unset only the LN is resolved.
        /// </summary>
        private XElement Find(string reference, out XElement ln, out string[] names, out string fc, bool walk = true)
        {
            ln = null;
            names = null;
            // fc starts as empty, so callers can test its length even when resolution fails.
            fc = string.Empty;
            if (string.IsNullOrEmpty(reference))
                return null;
            fc = MmsFCHelper.GetFC(reference);
            var path = MmsFCHelper.GetName(reference);
            var slash = path.IndexOf('/');
            // A reference with no slash, or with an unknown LD name, fails here.
            var ld = slash < 0 ? null : GetLogicalDevice(path.Substring(0, slash));
            if (ld == null)
                return null;
            // "XCBR1.Pos.stVal" splits into XCBR1, Pos and stVal; parts[0] always exists, even for
            // an empty tail.
            var parts = path.Substring(slash + 1).Split('.');
            ln = LogicalNodes(ld).FirstOrDefault(e => LogicalNodeName(e) == parts[0]);
            names = parts.Skip(1).ToArray();
            if (!walk)
                return ln;
            var node = ln;
            // Each name descends one level through Children; an unknown name at any level makes
            // the rest null.
            foreach (var name in names)
                node = node == null ? null : Children(node).FirstOrDefault(child => NameOf(child) == name);
            return node;
        }

        /// <summary>
        /// The DOs of an LN, the SDOs and DAs of a DO or SDO, the BDAs of a structured DA or BDA.
        /// </summary>
        private IEnumerable<XElement> Children(XElement node)
        {
            XElement type;
            switch (node.Name.LocalName)
            {
                case "LN0":
                case "LN":
                    type = _File.GetType((string)node.Attribute("lnType"));
                    // An unknown template id gives no children rather than an error.
                    return type == null ? Enumerable.Empty<XElement>() : type.Elements(N("DO"));
                case "DO":
                case "SDO":
                    type = _File.GetType((string)node.Attribute("type"));
                    return type == null ? Enumerable.Empty<XElement>() : type.Elements().Where(e => e.Name == N("SDO") || e.Name == N("DA"));
                default:
                    // Only a DA or BDA with bType Struct has children; basic attributes and other
                    // elements give none.
                    type = (string)node.Attribute("bType") == "Struct" ? _File.GetType((string)node.Attribute("type")) : null;
                    return type == null ? Enumerable.Empty<XElement>() : type.Elements(N("BDA"));
            }
        }

        /// <summary>
        /// A DA has its own FC, a BDA that of its DA, a DO or SDO those of the attributes below it.
        /// </summary>
        private bool HasFC(XElement node, string fc)
        {
            switch (node.Name.LocalName)
            {
                case "DA":
                    // Exact comparison, so a DA without an fc never matches.
                    return (string)node.Attribute("fc") == fc;
                case "BDA":
                    // BDAs are accepted unconditionally, so listing below a DA returns all its
                    // BDAs whatever FC is asked for.
                    return true;
                default:
                    // A DO or SDO matches when any DA beneath it matches; the recursion stops at
                    // DAs and BDAs.
                    return Children(node).Any(child => HasFC(child, fc));
            }
        }

        private XElement GetLogicalDevice(string name)
        {
            // The null check is needed because Dictionary throws on a null key.
            if (name != null && _LogicalDevices.TryGetValue(name, out XElement ld))
                return ld;
            return null;
        }

        private IEnumerable<XElement> LogicalNodes(XElement ld) => ld.Elements().Where(e => e.Name == N("LN0") || e.Name == N("LN"));

        /// <summary>
        /// Prefix "Q0", lnClass "XCBR" and inst "1" give "Q0XCBR1"; LN0 with an empty inst gives
        /// "LLN0".
        /// </summary>
        private static string LogicalNodeName(XElement ln) =>
            (string)ln.Attribute("prefix") + (string)ln.Attribute("lnClass") + (string)ln.Attribute("inst");

        private static string NameOf(XElement e) => (string)e.Attribute("name");

        private static bool IsAttribute(XElement e) => e.Name.LocalName == "DA" || e.Name.LocalName == "BDA";

        private static bool IsInstance(XElement e) => e.Name.LocalName == "DOI" || e.Name.LocalName == "SDI" || e.Name.LocalName == "DAI";

        /// <summary>
        /// Element names take the root's namespace, so a document has to be loaded first.
        /// </summary>
        private XName N(string localName) => _File.Name(localName);
    }
}
