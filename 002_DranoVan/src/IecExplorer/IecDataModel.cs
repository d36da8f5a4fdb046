/*
 * Builds and maintains a browsable tree of IecDataNode items for a device model read through the
 * selected source adapter's ModelExplorer, raising change notifications for bound views. Setting
 * the adapter, logical device, attribute category or category element cascades through the
 * setters: each reloads the list below it, revalidates its selection and ends in UpdateTree, with
 * the work wrapped in Update, which publishes IsUpdating and UpdatingTarget and holds _TreeLock. A
 * tree is first built straight from the model, flattened into dot-separated leaf paths in
 * _CachedPaths, then rebuilt from those paths by UpdateTrees, which merges, optionally sorts,
 * hides q and t attributes unless DetailedView is set, and attaches descriptions. The filter
 * commands rebuild from a subset of the cached paths without changing the cache, and the select
 * commands only restyle and expand existing nodes. A thread started by StartMonitoring polls
 * values of expanded nodes under the same lock until StopMonitoring.
 */
using Dynamics.Frameworks.MMS;
using Dynamics.Frameworks.MMS.ModelExplorer;
using Dynamics.Frameworks.Relay.ComponentModel;
using DranoVan.Windows.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;

namespace DranoVan.IecExplorer
{
    /// <summary>
    ///  Iec数据模型解析类
    /// </summary>
    public class IecDataModel : NotificationBaseObject
    {
        public IecExplorerViewModel ExplorerViewModel = null;

        #region Source and Selection Modes Members

        /// <summary>
        /// Holds one adapter of each kind; SelectedSourceAdapter only ever refers to one of these
        /// two instances, and index 0, the IedSourceAdapter, is the default.
        /// </summary>
        private IecSourceAdapter[] _SourceAdapterCollection =
            { new IedSourceAdapter(), new SclSourceAdapter() };
        /// <summary>
        ///  数据库类型
        /// </summary>
        public IecSourceAdapter[] SourceAdapterCollection
        {
            get { return _SourceAdapterCollection; }
        }

        private IecSourceAdapter _SelectedSourceAdapter = null;
        /// <summary>
        ///  已选择的数据库类型
        /// </summary>
        public IecSourceAdapter SelectedSourceAdapter
        {
            get
            {
                // Falls back lazily to the first adapter, so callers never get null, even before
                // any assignment.
                if (_SelectedSourceAdapter == null)
                    _SelectedSourceAdapter = _SourceAdapterCollection[0];
                return _SelectedSourceAdapter;
            }
            set
            {
                // A null or unlisted adapter is replaced by the first one rather than rejected.
                if (SourceAdapterCollection.Contains(value))
                    _SelectedSourceAdapter = value;
                else
                    _SelectedSourceAdapter = SourceAdapterCollection.First();

                // Subscribing here makes a later SourceChanged from this adapter reload the
                // logical device list; the handler is attached on each assignment.
                _SelectedSourceAdapter.SourceChanged += SourceAdapterChanged;
                OnPropertyChanged("SelectedSourceAdapter");

                // Starts the main cascade: reloading logical devices revalidates
                // SelectedLogicalDevice, which reselects the category, reloads category elements
                // and rebuilds the tree; this outer Update owns IsUpdating for the whole chain.
                Update("LogicalDeviceCollection", LogicalDeviceCollectionUpdating);
            }
        }

        /// <summary>
        /// Runs the reload directly instead of through Update, so the first nested Update inside
        /// the cascade, the category one, becomes the owner of IsUpdating.
        /// </summary>
        private void SourceAdapterChanged(object sender, EventArgs e)
        {
            LogicalDeviceCollectionUpdating();
        }

        /// <summary>
        /// DataAttribute mode builds the tree from the chosen category; every other mode lists LDs
        /// or control blocks instead, as TreeUpdating shows.
        /// </summary>
        private IecSelectionModes _SelectedSelectionMode = IecSelectionModes.DataAttribute;
        /// <summary>
        ///  项目选择模式
        /// </summary>
        public IecSelectionModes SelectedSelectionMode
        {
            get { return _SelectedSelectionMode; }
            set
            {
                // There is no equality check, so assigning the current mode still rebuilds the
                // tree.
                _SelectedSelectionMode = value;
                OnPropertyChanged("SelectedSelectionMode");

                UpdateTree();
            }
        }

        #endregion

        #region Logical Device Selection

        /// <summary>
        /// Filled only by LogicalDeviceCollectionUpdating, which raises the notification; the
        /// auto-property setter itself raises none.
        /// </summary>
        public string[] LogicalDeviceCollection { get; set; }

        private string _SelectedLogicalDevice = null;
        public string SelectedLogicalDevice
        {
            get { return _SelectedLogicalDevice; }
            set
            {
                // Coerces the value: with a non-empty collection an unknown or null name becomes
                // the first LD, e.g. null with {"LD0","LD1"} gives "LD0"; with no collection the
                // selection is cleared to null.
                if (!LinesIsNullOrEmpty(LogicalDeviceCollection))
                {
                    if (LogicalDeviceCollection.Contains(value))
                        _SelectedLogicalDevice = value;
                    else
                        _SelectedLogicalDevice = LogicalDeviceCollection.First();
                }
                else
                    _SelectedLogicalDevice = null;

                OnPropertyChanged("SelectedLogicalDevice");

                // Reassigning the category to itself is how a new LD reloads the category
                // elements, because that setter has no equality check and always runs Update.
                SelectedAttributeCategory = _SelectedAttributeCategory;
                // The tree is rebuilt again here even though the category reload may already have
                // rebuilt it through SelectedCategoryElement.
                UpdateTree();
            }
        }

        private void LogicalDeviceCollectionUpdating()
        {
            // 获得已选择项目下的所有LogicalDevice
            LogicalDeviceCollection = SelectedSourceAdapter.ModelExplorer.GetLogicalDevices();
            OnPropertyChanged("LogicalDeviceCollection");

            // Self-assignment runs the setter's validation against the new list, keeping the old
            // LD if it is still present or falling back to the first.
            SelectedLogicalDevice = SelectedLogicalDevice;
        }

        private bool LinesIsNullOrEmpty(string[] lines)
        {
            return lines == null || lines.Length == 0;
        }

        #endregion

        #region Attribute Category Selection

        private IecAttributeCategories _SelectedAttributeCategory = IecAttributeCategories.FunctionalConstraint;
        public IecAttributeCategories SelectedAttributeCategory
        {
            get { return _SelectedAttributeCategory; }
            set
            {
                // DetailedView is switched on only for the FunctionalConstraint category; when it
                // flips, its setter rebuilds the tree before the category field below changes, so
                // that rebuild still sees the previous category.
                DetailedView = value == IecAttributeCategories.FunctionalConstraint;
                _SelectedAttributeCategory = value;
                OnPropertyChanged("SelectedAttributeCategory");

                // Always reloads the element list, which then selects its first entry and rebuilds
                // the tree.
                Update("CategoryElementCollection", CategoryElementCollectionUpdating);
            }
        }

        /// <summary>
        /// Element names for the current category: FC enum names, or data set or control block
        /// names of the selected LD.
        /// </summary>
        public string[] CategoryElementCollection { get; set; }

        private string _SelectedCategoryElement = null;
        public string SelectedCategoryElement
        {
            get { return _SelectedCategoryElement; }
            set
            {
                // A null assignment is ignored entirely, with no notification and no rebuild, so
                // the previous element stays selected.
                if (value == null)
                    return;

                // Same coercion as SelectedLogicalDevice: an unlisted value becomes the first
                // element, and with no elements the selection becomes null.
                if (!LinesIsNullOrEmpty(CategoryElementCollection))
                {
                    if (CategoryElementCollection.Contains(value))
                        _SelectedCategoryElement = value;
                    else
                        _SelectedCategoryElement = CategoryElementCollection.First();
                }
                else
                    _SelectedCategoryElement = null;

                OnPropertyChanged("SelectedCategoryElement");
                UpdateTree();
            }
        }

        private void CategoryElementCollectionUpdating()
        {
            // FC names come from the enum and do not depend on the LD; every other category asks
            // the model for items of the selected LD.
            if (SelectedAttributeCategory == IecAttributeCategories.FunctionalConstraint)
            {
                // 获得一系列FC
                Array fcArray = Enum.GetValues(typeof(MmsFunctionalConstraintEnum));

                CategoryElementCollection = new string[fcArray.Length];
                for (int i = 0; i < fcArray.Length; i++)
                {
                    // Each element is an enum member name; GetTreeFromDataModel treats a name of
                    // "ALL" as no FC restriction.
                    CategoryElementCollection[i] = fcArray.GetValue(i).ToString();
                }

            }
            else
            {
                // If the category matches none of these branches, the previous collection is left
                // as it was.
                if (SelectedAttributeCategory == IecAttributeCategories.DataSet)        // 获得LD中的DataSet
                    CategoryElementCollection = SelectedSourceAdapter.ModelExplorer.GetDataSets(SelectedLogicalDevice);
                else if (SelectedAttributeCategory == IecAttributeCategories.ManufacturingReport)        // 获得LD中的Report
                    CategoryElementCollection = GetReport(SelectedLogicalDevice);
                else if (SelectedAttributeCategory == IecAttributeCategories.SubstationEvent)        // 获得LD中的Event
                    CategoryElementCollection = GetEvent(SelectedLogicalDevice);
                else if (SelectedAttributeCategory == IecAttributeCategories.MulticastSampledValue)        // 获得LD中的Multicast。Sampled Value
                    CategoryElementCollection = GetSV(SelectedLogicalDevice, true);
                if (SelectedAttributeCategory == IecAttributeCategories.UnicastSampledValue)       // 获得LD中的Unicast。Sampled Value
                    CategoryElementCollection = GetSV(SelectedLogicalDevice, false);
            }

            OnPropertyChanged("CategoryElementCollection");
            // A non-null collection from the FC enum or the Get* helpers is never empty, because
            // those helpers return null instead of an empty array. GetDataSets, however, may
            // return an empty array, which is skipped here.
            if (!LinesIsNullOrEmpty(CategoryElementCollection))
                SelectedCategoryElement = CategoryElementCollection.First();
        }

        #endregion

        #region Preparations for Tree Derivation

        // how to sort child nodes 排序方式 [字母]
        private bool _AlphabeticalSorting = false;
        /// <summary>
        /// Setting the same value does nothing; a change runs a full UpdateTree, re-reading the
        /// model rather than just re-sorting.
        /// </summary>
        public bool AlphabeticalOrder
        {
            get { return _AlphabeticalSorting; }
            set
            {
                if (_AlphabeticalSorting == value)
                    return;

                _AlphabeticalSorting = value;
                OnPropertyChanged("AlphabeticalOrder");

                UpdateTree();
            }
        }

        // how to display link child nodes 连接方式
        private bool _DetailedView = false;
        /// <summary>
        /// When false, UpdateTrees strips attributes whose names start with "q[" or "t["; a change
        /// triggers a full rebuild.
        /// </summary>
        public bool DetailedView
        {
            get { return _DetailedView; }
            set
            {
                if (_DetailedView == value)
                    return;

                _DetailedView = value;
                OnPropertyChanged("DetailedView");

                UpdateTree();
            }
        }

        // Updating control: from 起始点
        private string _UpdateOwner = null;

        #endregion

        #region Tree with Path Filtering

        // TreeView control 源数据域
        private IecDataNode _Tree;
        /// <summary>
        /// The root's Parent is set to this model, not to a node, which is how upward walks in
        /// CreateDataAttributeReference and SelectionAppling find the top.
        /// </summary>
        public IecDataNode Tree
        {
            get
            {
                if (_Tree != null) _Tree.Parent = this;
                return _Tree;
            }
            private set
            {
                // This assigns Parent on the tree being replaced; the new tree gets its Parent on
                // the next read through the getter.
                if (_Tree != null) _Tree.Parent = this;
                SetProperty("Tree", value, ref _Tree);
            }
        }

        // Paths of current tree 路径缓存
        private List<string> _CachedPaths = new List<string>();
        #endregion

        // Updating control: status
        /// <summary>
        ///  IEC工作区文件加载状态
        /// </summary>
        public bool IsUpdating { get; private set; }
        /// <summary>
        /// Name of the Update target currently running; nested calls reset it to null when they
        /// finish, even while an outer Update is still active.
        /// </summary>
        public string UpdatingTarget { get; private set; }

        #region Tree Updating
        /// <summary>
        /// Every selection change ends here; TreeUpdating runs inside Update, so it holds _TreeLock
        /// and raises the updating flags.
        /// </summary>
        private void UpdateTree()
        {
            Update("Tree", TreeUpdating);
        }

        private void TreeUpdating()
        {
            // The model-built tree is only intermediate: it is flattened into _CachedPaths and
            // dropped, and Tree is later assigned from those paths.
            IecDataNode tree = null;

            // build tree
            if (_SelectedSelectionMode == IecSelectionModes.DataAttribute)
                tree = GetTreeByCategory();
            else
                tree = GetTreeBySelection();

            // cache paths
            PathsCaching(tree);

            // extract and show
            TreeOrdering();
        }

        /// <summary>
        /// Picks the model query for the selected category; report, event and sampled-value
        /// categories first resolve their control block to a data set and then share
        /// GetTreeFromDataset.
        /// </summary>
        private IecDataNode GetTreeByCategory()
        {
            switch (SelectedAttributeCategory)
            {
                case IecAttributeCategories.FunctionalConstraint:
                    return GetTreeFromDataModel(SelectedLogicalDevice, SelectedCategoryElement);
                case IecAttributeCategories.ManufacturingReport:
                    return GetTreeFromReportControlBlock(SelectedCategoryElement);
                case IecAttributeCategories.SubstationEvent:
                    return GetTreeFromEventControlBlock(SelectedCategoryElement);
                case IecAttributeCategories.MulticastSampledValue:
                    return GetTreeFromSvControlBlock(SelectedCategoryElement);
                case IecAttributeCategories.UnicastSampledValue:
                    return GetTreeFromSvControlBlock(SelectedCategoryElement);
                case IecAttributeCategories.DataSet:
                    return GetTreeFromDataset(SelectedCategoryElement);
                default:
                    return null;
            }
        }

        private IecDataNode GetTreeFromDataModel(string logicalDevice, string functionalConstraint)
        {
            // Returns null, giving an empty view, until both an LD and an FC element have been
            // chosen.
            if (logicalDevice == null || functionalConstraint == null) return null;

            string[] logicalNodeReferences = SelectedSourceAdapter.ModelExplorer.GetDataObjects(logicalDevice);
            if (LinesIsNullOrEmpty(logicalNodeReferences)) return null;

            // "ALL" or an empty name means no suffix; any other name, such as "MX", becomes "[MX]"
            // and is appended to each reference queried.
            string fcExtension
                = string.IsNullOrEmpty(functionalConstraint) || functionalConstraint == "ALL"
                ? string.Empty : '[' + functionalConstraint + ']';

            // build tree for current selection
            int keyStartIndex = logicalDevice.Length + 1;
            // Unlike the data set trees, this root carries the LD name, so PathsCaching starts
            // every path with it, e.g. ".LD0.MMXU1.TotW[MX].mag".
            IecDataNode rootNode = new IecDataNode(logicalDevice);

            foreach (string lnReference in logicalNodeReferences)
            {
                // Strips the "LD/" prefix: with LD "LD0" the start index is 4, so "LD0/MMXU1"
                // gives "MMXU1"; every reference must begin with the LD name and one separator.
                string lnKey = lnReference.Substring(keyStartIndex);

                string[] dataObjectNames = SelectedSourceAdapter.ModelExplorer.GetVariableSpecification(lnReference + fcExtension);
                // A null specification adds a child with a null key and skips the LN; an empty
                // array skips it without adding anything.
                if (dataObjectNames == null)
                {
                    rootNode.Add(null, "");
                    continue;
                }

                if (dataObjectNames.Length < 1) continue;   // 无下一级信息

                var collectedNode = rootNode.Add(lnKey, "");   // 添加LN节点
                if (collectedNode == null) continue;    // Something wrong

                foreach (string dataObjectName in dataObjectNames)
                {
                    // DO node names carry the FC suffix, e.g. "TotW[MX]"; PathsCaching later moves
                    // that suffix to the end of each path.
                    var dataObjectNameNode = collectedNode.Add(dataObjectName + fcExtension, "");   // 添加数据对象节点
                    if (dataObjectNameNode == null) continue;   // Something wrong

                    // The reference handed down is "LD/LN.DO[FC]", e.g. "LD0/MMXU1.TotW[MX]",
                    // which ConcatReference extends in front of the bracket.
                    FillSpecificationTree(dataObjectNameNode, lnReference + "." + dataObjectName + fcExtension);
                }
            }

            return rootNode;
        }

        private IecDataNode GetTreeFromReportControlBlock(string reportControlBlock)
        {
            return GetTreeFromDataset(SelectedSourceAdapter.ModelExplorer.GetRcbDataSet(reportControlBlock));
        }
        private IecDataNode GetTreeFromEventControlBlock(string eventControlBlock)
        {
            return GetTreeFromDataset(SelectedSourceAdapter.ModelExplorer.GetGooseDataSet(eventControlBlock));
        }
        private IecDataNode GetTreeFromSvControlBlock(string valueControlBlock)
        {
            return GetTreeFromDataset(SelectedSourceAdapter.ModelExplorer.GetSvDataSet(valueControlBlock));
        }

        private IecDataNode GetTreeFromDataset(string dataSet)
        {
            // A null or empty data set name, as returned for a control block with none, yields no
            // tree.
            if (string.IsNullOrEmpty(dataSet)) return null;   // Something wrong

            string[] attributes = SelectedSourceAdapter.ModelExplorer.GetDataSetVariables(dataSet);
            if (LinesIsNullOrEmpty(attributes)) return null;  // No detail or something wrong

            // The root has an empty name, so PathsCaching walks its children; each child is named
            // by its full variable reference, and the path rebuild later splits it on '/' and '.'
            // into LD, LN, DO and attribute levels.
            IecDataNode rootNode = new IecDataNode(string.Empty);

            foreach (string attribute in attributes)
            {
                var dataObjectNode = new IecDataNode(attribute);
                // The specification is looked up with the full reference, so the attribute's
                // sub-attributes hang below it.
                FillSpecificationTree(dataObjectNode, attribute);

                rootNode.Add(dataObjectNode);
            }

            return rootNode;
        }

        /// <summary>
        /// Modes other than DataAttribute give flat lists, one level of names under an unnamed
        /// root; nothing below those names is queried.
        /// </summary>
        private IecDataNode GetTreeBySelection()
        {
            switch (SelectedSelectionMode)
            {
                case IecSelectionModes.LogicalDevice:
                    return GetTreeAsLogicalDeviceCollection();
                case IecSelectionModes.ManufacturingReport:
                    return GetTreeAsReportCollection(SelectedLogicalDevice);
                case IecSelectionModes.SubstationEvent:
                    return GetTreeAsEventCollection(SelectedLogicalDevice);
                case IecSelectionModes.MulicastSampledValue:
                    return GetTreeAsSvCollection(SelectedLogicalDevice, true);
                case IecSelectionModes.UnicastSampledValue:
                    return GetTreeAsSvCollection(SelectedLogicalDevice, false);
                default:
                    return null;
            }
        }

        private IecDataNode GetTreeAsLogicalDeviceCollection()
        {
            string[] logicalDevices = SelectedSourceAdapter.ModelExplorer.GetLogicalDevices();
            if (LinesIsNullOrEmpty(logicalDevices)) return null;  // no detail

            // Names containing '/' or '.' still turn into several levels once the tree is rebuilt
            // from paths.
            IecDataNode rootNode = new IecDataNode(string.Empty);

            foreach (string logicalDevice in logicalDevices)
                rootNode.Add(new IecDataNode(logicalDevice));

            return rootNode;
        }
        private IecDataNode GetTreeAsReportCollection(string logicalDevice)
        {
            // Without an LD there is nothing to list; GetReport also maps an empty result or an
            // exception to null, which ends as no tree.
            if (logicalDevice == null) return null;

            string[] reports = GetReport(logicalDevice);
            if (LinesIsNullOrEmpty(reports)) return null;

            IecDataNode rootNode = new IecDataNode(string.Empty);
            foreach (string report in reports)
                rootNode.Add(new IecDataNode(report));
            return rootNode;
        }
        private IecDataNode GetTreeAsEventCollection(string logicalDevice)
        {
            if (logicalDevice == null) return null;

            string[] events = GetEvent(logicalDevice);
            if (LinesIsNullOrEmpty(events)) return null;

            IecDataNode rootNode = new IecDataNode(string.Empty);
            foreach (string e in events)
                rootNode.Add(new IecDataNode(e));
            return rootNode;
        }
        private IecDataNode GetTreeAsSvCollection(string logicalDevice, bool isMulticast)
        {
            if (logicalDevice == null) return null;

            string[] svs = GetSV(logicalDevice, isMulticast);
            if (LinesIsNullOrEmpty(svs)) return null;

            IecDataNode rootNode = new IecDataNode(string.Empty);
            foreach (string sv in svs)
                rootNode.Add(new IecDataNode(sv));
            return rootNode;
        }
        #endregion

        #region Tree Modifications
        /// <summary>
        ///  缓存完整路径配置 至CachedPaths 成员变量
        /// </summary>
        /// <param name="tree"></param>
        private void PathsCaching(IecDataNode tree)
        {
            List<string> paths = new List<string>();
            // A named root, as in the FC tree, becomes the first path segment; an unnamed root, as
            // in data set and list trees, is skipped and each child starts a path.
            if (tree != null)
                if (!string.IsNullOrEmpty(tree.Name))
                    BuildRecursively(string.Empty, tree, ref paths);
                else
                    foreach (var node in tree)
                        BuildRecursively(string.Empty, node, ref paths);

            // The cache is replaced, not appended to, so filters always work on the latest
            // complete model tree.
            _CachedPaths.Clear();

            foreach (var path in paths)
            {
                // Moves an inner FC tag to the end so it sits on the leaf:
                // ".LD0.MMXU1.TotW[MX].mag.f" becomes ".LD0.MMXU1.TotW.mag.f[MX]"; a path with no
                // ']' or with ']' last is stored unchanged. Only the first '[' and first ']' are
                // used.
                int index = path.IndexOf(']');
                if (index != -1 && index != path.Length - 1)
                {
                    int index2 = path.IndexOf('[');
                    string part1 = path.Substring(0, index2);
                    string part2 = path.Substring(index + 1);
                    string part3 = path.Substring(index2, index - index2 + 1);

                    _CachedPaths.Add(part1 + part2 + part3);
                }
                else
                    _CachedPaths.Add(path);
            }
        }
        /// <summary>
        /// Each path is the dot-joined chain of names from the start node to one leaf with a
        /// leading '.', e.g. ".LD0.LLN0.Mod[ST].stVal"; '/' is turned into '.' so "LD0/LLN0" splits
        /// into two levels. Only leaves produce paths, so inner nodes appear only as prefixes.
        /// </summary>
        private void BuildRecursively(string completedPath, IecDataNode remainingPaths, ref List<string> directPaths)
        {
            string currentPath = (completedPath + '.' + remainingPaths.Name).Replace('/', '.');
            if (remainingPaths.Count == 0)
                directPaths.Add(currentPath);
            else
                foreach (var child in remainingPaths)
                    BuildRecursively(currentPath, child, ref directPaths);
        }

        /// <summary>
        /// Rebuilds from the full cached set, whereas FilterApplyExecute passes a subset.
        /// </summary>
        private void TreeOrdering()
        {
            UpdateTrees(_CachedPaths);
        }
        /// <summary>
        ///  运用缓存路径，重建 Tree
        /// </summary>
        /// <param name="paths"></param>
        private void UpdateTrees(List<string> paths)
        {
            // Holds _TreeLock across all steps so the monitoring thread never walks a half-built
            // tree; the lock is re-entrant, so calls arriving from inside Update do not block.
            lock (_TreeLock)
            {
                BuildTrees(paths);
                MergeSteps();
                if (AlphabeticalOrder) Tree = SortChilds(Tree);
                // Order matters: the steps are build, then merge single-child chains, then sort, then
                // hide. The description and value code expects unmerged LD, LN and DO levels.
                if (!DetailedView) HideExtras(Tree);

                // extract description
                ExtractDescriptions();
            }
        }

        /// <summary>
        ///  重建 Tree
        /// </summary>
        /// <param name="allPaths"></param>
        private void BuildTrees(List<string> allPaths)
        {
            // Folds the paths into a prefix tree: each path follows existing children by name and
            // creates the rest from the first unmatched segment on.
            IecDataNode rootNode = new IecDataNode(string.Empty);

            foreach (var path in allPaths.ToArray())        // paths: 字节树的完整路径
            {
                if (string.IsNullOrEmpty(path)) continue;

                // Substring(1) drops the leading '.' added by BuildRecursively, so
                // ".LD0.MMXU1.TotW.mag.f[MX]" yields the keys LD0, MMXU1, TotW, mag and f[MX].
                var keys = path.Substring(1).Split('.');        // allPaths移除开头的 '.'，后，再按 '.' 分割

                var treeNode = rootNode;
                for (int i = 0; i < keys.Length; i++)
                {
                    string key = keys[i];
                    // An existing child returned by GetById is reused, so two paths that share
                    // ".LD0.MMXU1" share those nodes.
                    var child = treeNode.GetById(key);
                    if (child != null)
                    {
                        treeNode = child;
                    }
                    else
                    {
                        // Once a segment is new, none of the following segments can exist below
                        // it, so they are appended as a straight chain without further lookups.
                        for (int j = i; j < keys.Length; j++)
                        {
                            string key2 = keys[j];
                            child = new IecDataNode(key2);
                            treeNode.Add(child);
                            treeNode = child;
                        }
                        break;
                    }
                }
            }

            // Tree is assigned again by MergeSteps, and by SortChilds when sorting is on, so one
            // rebuild produces several assignments.
            Tree = rootNode;        // 重新构建树
        }

        private void ExtractDescriptions()
        {
            IedModelExplorerHelper.LogicalDeviceNames = null;
            IedModelExplorerHelper.DataObjectReferences = null;

            // Walks exactly three named levels, LD, LN and DO, building references such as
            // "LD0/LLN0.Mod", and hands each DO to ExtractDataAttributeDescriptions for the levels
            // below.
            foreach (var ld in Tree)
            {
                foreach (var ln in ld)
                {
                    // Level 0 of the tree is the LD and level 1 the LN, joined as "LD/LN". Merging
                    // leaves these two levels as single names.
                    string lnReference = ld.Name + "/" + ln.Name;
                    string lnDescription = IedModelExplorerHelper.GetLogicalNodeDescription(SelectedSourceAdapter.ModelExplorer, lnReference);
                    if (!string.IsNullOrEmpty(lnDescription))
                    {
                        ln.Value = lnDescription;
                        ln.Separator = " : ";
                    }

                    foreach (var dataObject in ln)
                    {
                        string doReference = lnReference + "." + dataObject.Name;
                        string doDescription = IedModelExplorerHelper.GetDataObjectDescription(SelectedSourceAdapter.ModelExplorer, doReference);
                        if (!string.IsNullOrEmpty(doDescription))
                        {
                            dataObject.Value = doDescription;
                            dataObject.Separator = " : ";
                        }

                        ExtractDataAttributeDescriptions(dataObject, doReference);
                    }
                }
            }
        }

        private void ExtractDataAttributeDescriptions(IecDataNode parentNode, string parentReference)
        {
            foreach (var child in parentNode)
            {
                string reference = parentReference + "." + child.Name;
                string description = IedModelExplorerHelper.GetUniversalDescription(SelectedSourceAdapter.ModelExplorer, reference);
                if (!string.IsNullOrEmpty(description))
                {
                    child.Value = description;
                    child.Separator = " : ";
                    // Recursion continues only under children that received a description, so an
                    // undescribed attribute stops lookups for everything beneath it.
                    ExtractDataAttributeDescriptions(child, reference);
                }
            }
        }
        #endregion

        #region Value Monitoring

        private Thread _MonitoringThread;

        /// <summary>
        /// Does nothing outside DataAttribute mode; each call creates and starts a new thread and
        /// overwrites _MonitoringThread, so StopMonitoring joins only the latest one.
        /// </summary>
        public void StartMonitoring()
        {
            if (SelectedSelectionMode != IecSelectionModes.DataAttribute)
                return;

            _MonitoringThread = new Thread(new ThreadStart(DataAttributeValuesMonitoring));
            // The flag is set before Start so the thread's first loop check sees true.
            _MonitoringRequired = true;
            _MonitoringThread.Start();
        }

        public void StopMonitoring()
        {
            // Clearing the flag ends the loop at its next check; Join can therefore block for up
            // to the one-second sleep plus the rest of a pass.
            _MonitoringRequired = false;
            if (_MonitoringThread == null) return;
            _MonitoringThread.Join();
        }

        private bool _MonitoringRequired = false;

        private readonly object _TreeLock = new object();

        private void DataAttributeValuesMonitoring()
        {
            // Each pass descends only through expanded LD, LN and DO nodes and rechecks the flag
            // at each level, so a stop cuts a pass short; every attribute under an expanded DO is
            // read, whether or not the attribute node is expanded.
            while (_MonitoringRequired)
            {
                // Skips a pass while Update is rebuilding the tree; the lock keeps a rebuild from
                // starting partway through a pass.
                lock (_TreeLock)
                if (!IsUpdating)
                    if (Tree != null)
                    {
                        // Level 0, only LDs
                        foreach (var ld in Tree)
                            if (ld.IsExpanded && _MonitoringRequired)
                            {
                                // Level 1, only LNs
                                foreach (var ln in ld)
                                    if (ln.IsExpanded && _MonitoringRequired)
                                    {
                                        // Level 2, only DOs
                                        foreach (var doRef in ln)
                                            if (doRef.IsExpanded && _MonitoringRequired)
                                            {
                                                // Level 3, only DAs
                                                foreach (var dataAttribute in doRef)
                                                    ExtractDataAttributeValues(doRef.Name, dataAttribute);
                                            }
                                    }
                            }
                    }

                if (!_MonitoringRequired)
                    return;

                // With an SclSourceAdapter the loop ends after its first pass, so values are read
                // once; other adapters are polled about once a second.
                if (SelectedSourceAdapter is SclSourceAdapter)
                    return;

                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Asks the model for a value at this node; a non-null result makes it a leaf and is
        /// formatted, while null sends the lookup down to its children, with this node's name as
        /// their container name.
        /// </summary>
        private void ExtractDataAttributeValues(string dataObjectName, IecDataNode dataAttribute)
        {
            // A node above DA depth yields an empty reference, which is still passed to
            // GetDataAttributeValue.
            string dataAttributeReference = CreateDataAttributeReference(dataAttribute);
            MoveFunctionalConstraintToEnd(ref dataAttributeReference);
            object attributeValue = SelectedSourceAdapter.ModelExplorer.GetDataAttributeValue(dataAttributeReference);

            if (attributeValue != null)
            {
                // leaf node
                string name = dataAttribute.Name.Split('[')[0];
                // The name used here has its FC tag cut off, e.g. "stVal[ST]" becomes "stVal", so
                // PrettyValue matches plain attribute names.
                dataAttribute.Value = PrettyValue(dataObjectName, name, attributeValue);
                dataAttribute.Separator = " = ";
            }
            else
            {
                // non leaf node
                foreach (var subDataAttribute in dataAttribute)
                    ExtractDataAttributeValues(dataAttribute.Name, subDataAttribute);
            }
        }
        /// <summary>
        /// Rebuilds the model reference by walking Parent links up to the unnamed root: nodes LD0,
        /// LLN0, Mod, stVal[ST] give "LD0/LLN0.Mod.stVal[ST]". Fewer than four named levels returns
        /// an empty string.
        /// </summary>
        private string CreateDataAttributeReference(IecDataNode dataAttribute)
        {
            List<string> attributes = new List<string>();
            for (IecDataNode context = dataAttribute; context != null; context = context.Parent as IecDataNode)
            {
                if (string.IsNullOrEmpty(context.Name)) break;
                attributes.Add(context.Name);
            }
            if (attributes.Count < 4) return string.Empty;

            attributes.Reverse();

            string reference = attributes[0] + '/' + attributes[1];
            for (int i = 2; i < attributes.Count; i++)
                reference += '.' + attributes[i];

            return reference;
        }

        /// <summary>
        /// Applies the same reordering as PathsCaching to one reference: "LD0/LLN0.Mod[ST].stVal"
        /// becomes "LD0/LLN0.Mod.stVal[ST]"; no ']', a trailing ']' or no '[' leaves it unchanged.
        /// </summary>
        private void MoveFunctionalConstraintToEnd(ref string dataAttributeReference)
        {
            int index = dataAttributeReference.IndexOf(']');
            if (index < 0) return;

            index++;
            if (index == dataAttributeReference.Length) return;

            int index2 = dataAttributeReference.IndexOf('[');
            if (index2 < 0) return;

            string p1 = dataAttributeReference.Substring(0, index2);
            string p2 = dataAttributeReference.Substring(index);
            int size = index - index2;
            string p3 = dataAttributeReference.Substring(index2, size);

            dataAttributeReference = p1 + p2 + p3;
        }

        /// <summary>
        /// Chooses a formatter by attribute name and, for stVal, by the containing DO's name;
        /// unknown names fall back to ToString. Since only the FC tag is stripped, a merged name
        /// such as "mag.f" matches no case.
        /// </summary>
        private string PrettyValue(string containerObjectName, string dataAttributeName, object dataAttributeValue)
        {
            switch (dataAttributeName)
            {
                case "stVal":
                    switch (containerObjectName)
                    {
                        case "Mod":
                            return Pretty_stVal_On(dataAttributeValue);
                        case "Beh":
                            return Pretty_stVal_On(dataAttributeValue);
                        case "Health":
                            return Pretty_stVal_Ok(dataAttributeValue);
                        case "Loc":
                            return Pretty_stVal_True(dataAttributeValue);
                        case "Pos":
                            return Pretty_stVal_Pos(dataAttributeValue);
                        default:
                            return dataAttributeValue.ToString();
                    }
                case "Mod":
                    return Pretty_stVal_On(dataAttributeValue);
                case "q":
                    return Pretty_q(dataAttributeValue);
                case "t":
                    return Pretty_t(dataAttributeValue);
                case "T":
                    return Pretty_t(dataAttributeValue);
                case "ctlModel":
                    return Pretty_ctlModel(dataAttributeValue);
                case "orCat":
                    return Pretty_orCat(dataAttributeValue);
                case "dirGeneral":
                    return Pretty_dirGeneral(dataAttributeValue);
                case "seqT":
                    return Pretty_seqT(dataAttributeValue);
            }
            return dataAttributeValue.ToString();
        }
        /// <summary>
        /// Each formatter parses the value's text as a long and maps known codes to words, e.g. 1
        /// gives "on"; a parse failure, such as a Boolean's "True", lands in the catch and returns
        /// the raw text.
        /// </summary>
        private string Pretty_stVal_On(object dataAttributeValue)
        {
            try
            {
                switch (ObjectToLong(dataAttributeValue))
                {
                    case 0:
                        return "off";
                    case 1:
                        return "on";
                }
                return dataAttributeValue.ToString();
            }
            catch
            {
                return dataAttributeValue.ToString();
            }
        }
        private string Pretty_stVal_Ok(object dataAttributeValue)
        {
            try
            {
                switch (ObjectToLong(dataAttributeValue))
                {
                    case 0:
                        return "error";
                    case 1:
                        return "ok";
                }
                return dataAttributeValue.ToString();
            }
            catch
            {
                return dataAttributeValue.ToString();
            }
        }
        /// <summary>
        /// Codes here differ from the other states: 1 maps to "off" and 2 to "on", while 0, 3 and
        /// anything else show the raw number.
        /// </summary>
        private string Pretty_stVal_Pos(object dataAttributeValue)
        {
            try
            {
                switch (ObjectToLong(dataAttributeValue))
                {
                    case 1:
                        return "off";
                    case 2:
                        return "on";
                }
                return dataAttributeValue.ToString();
            }
            catch
            {
                return dataAttributeValue.ToString();
            }
        }
        /// <summary>
        /// Returns the raw text for every value; no mapping is applied.
        /// </summary>
        private string Pretty_stVal_True(object attributeValue)
        {
            return attributeValue.ToString();
        }
        /// <summary>
        /// Only 0 is named; any nonzero value shows the raw number.
        /// </summary>
        private string Pretty_q(object attributeValue)
        {
            try
            {
                switch (ObjectToLong(attributeValue))
                {
                    case 0:
                        return "good";
                }
                return attributeValue.ToString();
            }
            catch
            {
                return attributeValue.ToString();
            }
        }
        /// <summary>
        /// Treats the value as milliseconds since the Unix epoch and prints local time, a dot, the
        /// millisecond and a zone label cut from the local DisplayName.
        /// </summary>
        private string Pretty_t(object attributeValue)
        {
            try
            {
                // Counts outside the supported range make FromUnixTimeMilliseconds throw, which
                // the catch turns into the raw text.
                DateTimeOffset time = DateTimeOffset.FromUnixTimeMilliseconds(ObjectToLong(attributeValue));
                // time.DateTime has unspecified kind, which ToLocalTime treats as UTC, so the
                // instant is shifted from UTC to local time.
                string pretty1 = time.DateTime.ToLocalTime().ToString();
                // Milliseconds are not zero-padded: 5 ms prints as ".5", not ".005".
                string pretty2 = time.DateTime.Millisecond.ToString();
                string timeZone = TimeZoneInfo.Local.DisplayName.ToString();
                // For a DisplayName such as "(UTC+08:00) ..." the first space is at index 11, so
                // Substring(1, 9) gives "UTC+08:00"; a name with no space gives a negative length,
                // which throws and falls back to the raw value.
                timeZone = timeZone.Substring(1, timeZone.IndexOf(' ') - 2);
                return pretty1 + "." + pretty2 + " " + timeZone;
            }
            catch
            {
                return attributeValue.ToString();
            }
        }
        /// <summary>
        /// Maps codes 0 to 4 to control model names; other codes show the number.
        /// </summary>
        private string Pretty_ctlModel(object attributeValue)
        {
            try
            {
                switch (ObjectToLong(attributeValue))
                {
                    case 0:
                        return "status-only";
                    case 1:
                        return "direct-with-normal-security";
                    case 2:
                        return "sbo-with-normal-security";
                    case 3:
                        return "direct-with-enhanced-security";
                    case 4:
                        return "sbo-with-enhanced-security";
                }
                return attributeValue.ToString();
            }
            catch
            {
                return attributeValue.ToString();
            }
        }
        private string Pretty_orCat(object attributeValue)
        {
            try
            {
                switch (ObjectToLong(attributeValue))
                {
                    case 0:
                        return "not-supported";
                }
                return attributeValue.ToString();
            }
            catch
            {
                return attributeValue.ToString();
            }
        }
        private string Pretty_dirGeneral(object attributeValue)
        {
            try
            {
                switch (ObjectToLong(attributeValue))
                {
                    case 0:
                        return "unknown";
                }
                return attributeValue.ToString();
            }
            catch
            {
                return attributeValue.ToString();
            }
        }
        private string Pretty_seqT(object attributeValue)
        {
            try
            {
                switch (ObjectToLong(attributeValue))
                {
                    case 0:
                        return "pos-neg-zero";
                }
                return attributeValue.ToString();
            }
            catch
            {
                return attributeValue.ToString();
            }
        }
        /// <summary>
        /// Parses the value's string form, so integral types and numeric strings work; fractional
        /// or non-numeric text and values outside the long range throw, which each caller catches.
        /// </summary>
        private long ObjectToLong(object source)
        {
            return long.Parse(source.ToString());
        }
        #endregion

        #region Tree Modifications: Merge

        /// <summary>
        /// Rebuilds the tree from merged copies of each top-level node under a fresh unnamed root;
        /// a childless top-level node is added through Add(name, value) instead of as a node.
        /// </summary>
        private void MergeSteps()
        {
            IecDataNode rootNode = new IecDataNode(string.Empty);

            foreach (var treeNode in Tree)
            {
                var mergedTreeNode = MergeRecursively(treeNode, 0);
                if (mergedTreeNode.Count > 0)
                    rootNode.Add(mergedTreeNode);
                else
                    rootNode.Add(mergedTreeNode.Name, "");
            }


            Tree = rootNode;        // 重新构建树
        }

        /// <summary>
        /// treeDeep is the depth of parentNode below the root, with LD at 0; it rises by one per
        /// folded child and per recursion, so children below a merged chain keep their true depth.
        /// </summary>
        private IecDataNode MergeRecursively(IecDataNode parentNode, int treeDeep)
        {
            string sumKey = parentNode.Name;
            var context = parentNode;
            // Folds any chain of single children below the DO level into one node, joined with
            // '.', e.g. mag -> f gives "mag.f". The LD, LN and DO levels are never merged.
            while (context.Count == 1 && treeDeep >= 3)
            {
                var singleChild = context[0];
                // Because the loop runs only at depth 3 or more, the separator chosen here is
                // always '.'.
                sumKey += ((char)(treeDeep == 0 ? '/' : '.')) + singleChild.Name;
                treeDeep++;
                context = singleChild;
            }

            // Merged nodes are new objects built from names only; values and expansion state of
            // the old nodes are not carried over.
            var mergedNode = new IecDataNode(sumKey);
            foreach (var child in context)
            {
                mergedNode.Add(MergeRecursively(child, treeDeep + 1));
            }
            return mergedNode;
        }
        #endregion

        #region Tree Modifications: Sort

        /// <summary>
        /// Returns a sorted copy: children are ordered by a key built from the first segment of
        /// their names, LLN0 is placed first, and every other child is sorted recursively.
        /// </summary>
        private IecDataNode SortChilds(IecDataNode parentNode)
        {
            var treeNodeDictionary = new Dictionary<string, IecDataNode>();
            foreach (var child in parentNode)
            {
                // Only the part before the first '/' or '.' counts, so "mag.f" sorts as "mag".
                string firstKey = child.Name.Replace('/', '.').Split('.').First();
                int index = firstKey.IndexOfAny(DigitArray);
                if (index >= 0 && firstKey != MainNode)
                {
                    // Pads everything from the first digit to ten characters so numbers compare by
                    // value: "MMXU2" becomes "MMXU0000000002" and sorts before "MMXU12", which
                    // becomes "MMXU0000000012".
                    firstKey = firstKey.Substring(0, index) + firstKey.Substring(index).PadLeft(10, '0');
                }

                // Dictionary.Add throws ArgumentException if two children produce the same key,
                // for example siblings that differ only after their first '.'.
                treeNodeDictionary.Add(firstKey, child);
            }

            // OrderBy on string keys uses the default culture-sensitive comparison.
            treeNodeDictionary = treeNodeDictionary
                .OrderBy(sortingTerm => sortingTerm.Key)
                .ToDictionary(
                    sortingTerm => sortingTerm.Key,
                    x => x.Value);

            parentNode = new IecDataNode(parentNode.Name);
            // LLN0 is added as it is, ahead of the rest, without recursing into it.
            if (treeNodeDictionary.ContainsKey(MainNode))
            {
                parentNode.Add(treeNodeDictionary[MainNode]);
                treeNodeDictionary.Remove(MainNode);
            }

            foreach (var treeNode in treeNodeDictionary)
            {
                parentNode.Add(SortChilds(treeNode.Value));
            }

            return parentNode;
        }
        #endregion

        #region Tree Modifications: Hide

        /// <summary>
        /// Matched as prefixes with '[' appended, so only nodes carrying an FC tag, such as
        /// "q[ST]", are hidden; a plain "q" stays.
        /// </summary>
        private string[] RemovableAttributes = { "q", "t" };

        private void HideExtras(IecDataNode parentNode)
        {
            if (parentNode.Count == 0) return;

            // Walks backwards so removing item i does not shift the indices still to visit;
            // removed nodes are not descended into.
            for (int i = parentNode.Count - 1; i > -1; i--)
            {
                IecDataNode item = parentNode[i];
                bool removed = false;
                foreach (string attribute in RemovableAttributes)
                {
                    if (item.Name.StartsWith(attribute + "["))
                    {
                        parentNode.Remove(item);
                        removed = true;
                    }
                }

                if (!removed)
                    HideExtras(item);
            }
        }
        #endregion

        #region Customized Algorithm

        /// <summary>
        ///  构建上下文，属性，引用
        /// </summary>
        /// <param name="context"></param>
        /// <param name="reference"></param>
        private void FillSpecificationTree(IecDataNode context, string reference)
        {
            // Mirrors the model's variable specification below context: each returned name becomes
            // a child and is expanded with its extended reference; a null answer adds one child
            // with a null key and stops, and an empty array adds nothing.
            string[] items = SelectedSourceAdapter.ModelExplorer.GetVariableSpecification(reference);
            if (items == null)
            {
                context.Add(null, "");
                return;
            }

            foreach (string item in items)
            {
                var subNode = context.Add(item, "");
                if (subNode == null) continue; // Something wrong

                FillSpecificationTree(subNode, ConcatReference(reference, item));   // LD/LN.DO.DX[XX]  ==>    LD/LN.DO.DX.DX2[XX]
            }
        }
        /// <summary>
        ///  路径后缀连接：LD/LN.DO.DX[XX]  ==>    LD/LN.DO.DX.DX2[XX]
        /// </summary>
        /// <param name="refrence"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private string ConcatReference(string refrence, string path)
        {
            // Inserts the new segment before a trailing FC tag: "LD0/MMXU1.TotW[MX]" with "mag"
            // gives "LD0/MMXU1.TotW.mag[MX]"; a reference without a trailing bracket just gets
            // ".mag" appended.
            int index = refrence.IndexOf('[');
            int index2 = refrence.IndexOf(']');

            if (index >= 0 && index2 >= 0 && index < index2 && index2 == refrence.Length - 1)
            {
                return refrence.Substring(0, index) + '.' + path + refrence.Substring(index, index2 - index + 1);
            }
            else
            {
                return refrence + '.' + path;
            }
        }

        /// <summary>
        /// The three control-block queries share one pattern: an empty array or any exception
        /// becomes null, which callers treat as nothing to show.
        /// </summary>
        private string[] GetReport(string logicalDevice)
        {
            try
            {
                var entities = SelectedSourceAdapter.ModelExplorer.GetReportControlBlocks(logicalDevice);
                return LinesIsNullOrEmpty(entities) ? null : entities;
            }
            catch
            {
                return null;
            }
        }
        private string[] GetEvent(string logicalDevice)
        {
            try
            {
                var entities = SelectedSourceAdapter.ModelExplorer.GetGooseControlBlocks(logicalDevice);
                return LinesIsNullOrEmpty(entities) ? null : entities;
            }
            catch
            {
                return null;
            }
        }
        private string[] GetSV(string logicalDevice, bool isMulticast)
        {
            try
            {
                var entities = SelectedSourceAdapter.ModelExplorer.GetSvControlBlocks(logicalDevice, isMulticast);
                return LinesIsNullOrEmpty(entities) ? null : entities;
            }
            catch
            {
                return null;
            }
        }
        #endregion

        #region Filter Path Functions

        private ICommand _FilterApply;

        private ICommand _FilterCancel;

        public string FilterString
        {
            get { return _FilterString; }
            set
            {
                _FilterString = value;
                OnPropertyChanged("FilterString");
            }
        }

        public ICommand FilterApply
        {
            get
            {
                _FilterApply = _FilterApply ?? new RelayCommand(context => FilterApplyExecute());
                return _FilterApply;
            }
        }
        /// <summary>
        /// Filters the last full path set without altering it, so FilterCancel can restore the
        /// unfiltered tree; the result still goes through the merge, sort, hide and description
        /// steps.
        /// </summary>
        private void FilterApplyExecute()
        {
            if (_CachedPaths.Count == 0) return;

            List<string> resultPaths = new List<string>();

            foreach (var path in _CachedPaths)
                if (ValidPath(path, _FilterString))
                    resultPaths.Add(path);
            UpdateTrees(resultPaths);
        }

        /// <summary>
        /// Matches when any '.' segment contains the text, case-sensitively; "TotW" keeps
        /// ".LD0.MMXU1.TotW.mag.f[MX]". Segments never contain '.', so a filter with a '.' matches
        /// nothing, and an empty filter keeps every path.
        /// </summary>
        private bool ValidPath(string path, string text)
        {
            if (string.IsNullOrEmpty(text)) return true;

            string[] keyArray = path.Split('.');
            foreach (string key in keyArray)
                if (key.Contains(text))
                    return true;
            return false;
        }

        public ICommand FilterCancel
        {
            get
            {
                _FilterCancel = _FilterCancel ?? new RelayCommand(context => FilterCancelExecute());
                return _FilterCancel;
            }
        }
        private void FilterCancelExecute()
        {
            // Restores the tree from the complete cache, undoing any filter without querying the
            // model again.
            UpdateTrees(_CachedPaths);
        }

        private string _FilterString = string.Empty;
        #endregion

        #region Path Selecting Functions
        private ICommand _SelectApply;

        private ICommand _SelectCancel;
        public string SelectString
        {
            get { return _SelectString; }
            set
            {
                _SelectString = value;
                OnPropertyChanged("SelectString");
            }
        }

        public ICommand SelectApply
        {
            get
            {
                _SelectApply = _SelectApply ?? new RelayCommand(context => SelectApplyExecute());
                return _SelectApply;
            }
        }
        private void SelectApplyExecute()
        {
            SelectionAppling(Tree);
        }

        /// <summary>
        /// Bolds and enlarges each node whose name contains SelectString and expands its ancestors,
        /// stopping at the first one already expanded or at the root, whose Parent is the model; an
        /// empty SelectString matches every node.
        /// </summary>
        private void SelectionAppling(IecDataNode startNode)
        {
            if (startNode.Name.Contains(_SelectString))
            {
                startNode.FontWeight = System.Windows.FontWeights.Bold;
                startNode.FontSize = 16;
                object parent = startNode.Parent;
                while (parent is IecDataNode)
                {
                    IecDataNode parentNode = (IecDataNode)parent;
                    if (parentNode.IsExpanded) break;

                    parentNode.IsExpanded = true;
                    parent = parentNode.Parent;
                }
            }
            foreach (var child in startNode) SelectionAppling(child);
        }

        public ICommand SelectCancel
        {
            get
            {
                _SelectCancel = _SelectCancel ?? new RelayCommand(context => SelectCancelExecute());
                return _SelectCancel;
            }
        }
        private void SelectCancelExecute()
        {
            SelectionCancelling(Tree);
        }

        private void SelectionCancelling(IecDataNode startNode)
        {
            // Only the size set by SelectionAppling is reset, and only when it is exactly 16;
            // FontWeight stays bold.
            if (startNode.FontSize == 16)
                startNode.FontSize = 14;
            foreach (var child in startNode) SelectionCancelling(child);
        }

        private string _SelectString = string.Empty;
        #endregion

        /// <summary>
        /// 检查并加载IEC工作区
        /// </summary>
        /// <param name="target"></param>
        /// <param name="action"></param>
        private void Update(string target, Action action)
        {
            // 更新状态为真(IsUpdating)
            if (_UpdateOwner == null)
            {
                // The first Update of a cascade records its target as owner; nested calls from
                // setters leave IsUpdating alone and only change UpdatingTarget.
                _UpdateOwner = target;
                IsUpdating = true;
                OnPropertyChanged("IsUpdating");
            }

            // 更新状态为真(1. UpdatingTarget)
            UpdatingTarget = target;
            OnPropertyChanged("UpdatingTarget");

            // If the action throws, the state below is still reset.
            try
            {
                // The lock is re-entrant on one thread, so nested Update and UpdateTrees calls
                // made by action proceed, while the monitoring thread waits for the whole action.
                lock (_TreeLock)
                    action.Invoke();
            }
            finally
            {
                // 更新状态为假(1. UpdatingTarget)
                UpdatingTarget = null;
                OnPropertyChanged("UpdatingTarget");

                // 修改状态为假
                if (_UpdateOwner == target)
                {
                    // Only the owner clears IsUpdating, so it stays true until the outermost call
                    // returns; in the adapter cascade it drops only after the logical device
                    // reload and all nested rebuilds finish.
                    _UpdateOwner = null;
                    IsUpdating = false;
                    OnPropertyChanged("IsUpdating");
                }
            }
        }

        #region members

        /// <summary>
        /// Digits SortChilds searches for to find where the number part of a name starts.
        /// </summary>
        private static char[] DigitArray = "0123456789".ToCharArray();
        /// <summary>
        /// Child name that SortChilds places first and never pads.
        /// </summary>
        private static string MainNode = "LLN0";
        #endregion
    }
}
