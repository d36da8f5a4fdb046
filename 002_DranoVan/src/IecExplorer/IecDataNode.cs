/*
 * A tree node of an IEC data model view, kept as an observable collection of child nodes. The top
 * node's Parent is the IecDataModel, and every upward walk stops at a node with an empty Name.
 * Setting IsChecked drives selection and rebuilds the owning view model's ReturnValue from it. In
 * multi-select mode a check cascades down to the children and is summarised upward as true, false
 * or null. In single-select mode only a leaf can be chosen, and the previously selected path is
 * cleared. Context-menu commands copy a node's name or path to the clipboard, or write every
 * checked leaf as a semicolon-separated line to a CSV file.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using System.Text;
using System.IO;
using System.Collections.Specialized;
using System.Windows.Forms;
using Dynamics.Frameworks.MMS;
using CalvaZa.NotifyPropertyChanged;
using DranoVan.Windows.Base;
using System;

namespace DranoVan.IecExplorer
{
	/// <summary>
	/// Children are the collection items, and OnCollectionChanged keeps each child's Parent
	/// pointing here; every upward walk in this class depends on that link.
	/// </summary>
	public class IecDataNode : NotifyObservableCollection<IecDataNode>
	{
		/// <summary>
		/// Public methods and properties
		/// =========================================================================================
		/// </summary>

		public IecDataNode(string name) => Name = name;

		/// <summary>
		/// Three-state value: true, false, or null for an inner node that lies on a partly or
		/// singly selected path. The setter runs the selection logic, while internal updates go
		/// through SetChecked so they raise PropertyChanged without re-entering that logic.
		/// </summary>
		public bool? IsChecked
		{
			get { return _IsChecked; }
			set
			{
				// For the collection DataModel always links to the root IecDataNode
				var root = this;
				// Climb to the top node, the one whose Parent is not a node. Its Parent must be an
				// IecDataModel, whose ExplorerViewModel receives the result.
				while (root.Parent is IecDataNode)
					root = root.Parent as IecDataNode;
				var dataModel = root.Parent as IecDataModel;
				var ouwner = dataModel.ExplorerViewModel;
				var parent = Parent as IecDataNode;

				if (ouwner.MultiSelect)
				{
					// Check or Uncheck a checkbox
					_IsChecked = value;
					// A null value becomes false for the children, so children are never set to
					// the indeterminate state. Each child's setter recurses into its own children
					// and ancestors and rebuilds ReturnValue, and this outer call rebuilds it
					// last.
					var val = IsChecked == true;
					foreach (var child in Items)
						child.IsChecked = val;

					// Stepping up in the tree recursively
					while (parent != null)
					{
						// Stop at the empty-named top node so its state is never summarised.
						if (string.IsNullOrEmpty(parent.Name))
							break;
						var cntChecked = 0;
						var cntUnchecked = 0;
						foreach (var brother in parent.Items)
						{
							// Indeterminate siblings count neither way, so any one of them leaves
							// the parent null. Example: 3 children with 2 true and 1 false give
							// counts 2 and 1; neither equals 3, so the parent becomes null.
							if (brother.IsChecked == null)
								continue;
							if (brother.IsChecked == true)
								cntChecked++;
							else
								cntUnchecked++;
						}

						if (cntChecked == parent.Items.Count)
							parent.SetChecked(true);
						else if (cntUnchecked == parent.Items.Count)
							parent.SetChecked(false);
						else
							parent.SetChecked(null);

						// Ancestors are set through SetChecked, not the setter, so the change does
						// not cascade back down.
						parent = (IecDataNode)parent.Parent;
					}

					// Every checked leaf under the top node is gathered, not just this branch, so
					// ReturnValue reflects the whole selection.
					var chosenPaths = new List<string>();
					RecursivePathSearch(root, chosenPaths);

					var pref = IecExplorerViewModel.GetPrefix(dataModel.LogicalDeviceCollection);
					// Unless FullPath is set, a leading common prefix is replaced by '*'. For
					// example, with prefix IED1 the path IED1LD0/GGIO1.Ind1 becomes
					// *LD0/GGIO1.Ind1.
					for (var i = 0; i < chosenPaths.Count; i++)
						if (!ouwner.FullPath)
							if (chosenPaths[i].StartsWith(pref))
								chosenPaths[i] = "*" + chosenPaths[i].Substring(pref.Length);
					ouwner.ReturnValue = string.Join(";", chosenPaths);
				}
				else
				{
					// In single-select mode, re-checking the current node or clicking an inner
					// node (one with children) changes nothing. The incoming value is not read
					// here, because the node is set to true below.
					if (IsChecked == true)
						return;
					if (this.Count > 0)
						return;

					_IsChecked = true;
					// If a sibling was checked, unchecking it is enough, because the ancestors
					// already carry null. Otherwise the old selection lies on another branch: find
					// where the two paths meet, clear the old path below that node, then mark this
					// node's ancestors null.
					if (!NeighborUnchecked())
					{
						var crossNode = GetPathsCrossedNode();
						ClearSelectedPath(crossNode);
						TraceSelectingPath(crossNode);
					}

					// ReturnValue holds only this leaf's id, shortened with '*' as in multi-select
					// mode unless FullPath is set.
					var cmdret = GetHierarchicalId();
					if (!ouwner.FullPath)
					{
						var pref = IecExplorerViewModel.GetPrefix(dataModel.LogicalDeviceCollection);
						if (cmdret.StartsWith(pref))
							cmdret = "*" + cmdret.Substring(pref.Length);
					}
					ouwner.ReturnValue = cmdret;
				}
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsChecked)));
			}
		}
		private bool? _IsChecked = false;

		/// <summary>
		/// Updates the state without cascading or rebuilding ReturnValue, and raises
		/// PropertyChanged only when the value actually changes.
		/// </summary>
		private void SetChecked(bool? value)
		{
			if (value == _IsChecked)
				return;
			_IsChecked = value;
			OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsChecked)));
		}

		/// <summary>
		/// Unchecks the first sibling whose state is true or null and returns true. Returns false
		/// when every sibling is false.
		/// </summary>
		private bool NeighborUnchecked()
		{
			var parent = Parent as IecDataNode;
			for (var i = 0; i < parent.Count; i++)
			{
				if (parent[i] == this)
					continue;
				if (parent[i].IsChecked == false)
					continue;

				// Neighbor is checked! Uncheck it
				parent[i].SetChecked(false);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Walks up from the parent and returns the first ancestor already marked null, which is
		/// where it joins the previously selected path. If none is found, it returns the node whose
		/// Parent is not a node, or the first empty-named node reached.
		/// </summary>
		private IecDataNode GetPathsCrossedNode()
		{
			var currentNode = Parent as IecDataNode;
			do
			{
				if (currentNode.IsChecked == null)
					return currentNode;

				// Handling the start of view
				var parent = currentNode.Parent as IecDataNode;
				if (parent == null)
				{
					return currentNode;
				}

				currentNode = parent;
			}
			while (!string.IsNullOrEmpty(currentNode.Name));
			return currentNode;

		}

		/// <summary>
		/// Clear path starting from the top node path
		/// </summary>
		/// <param name="node"></param>
		private void ClearSelectedPath(IecDataNode node)
		{
			// Follows the chain of first non-false children down from node and sets each one to
			// false, which erases one previously selected path below the junction.
			var checkedChild = GetCheckedChild(node);
			while (checkedChild != null)
			{
				checkedChild.SetChecked(false);
				checkedChild = GetCheckedChild(checkedChild);
			}
		}

		/// <summary>
		/// Finds a selected node among children
		/// </summary>
		/// <param name="parent"></param>
		/// <returns>First found node or null</returns>
		private IecDataNode GetCheckedChild(IecDataNode parent)
		{
			// Returns the first direct child whose state is true or null.
			foreach (var child in parent)
				if (child.IsChecked != false)
					return child;
			return null;
		}

		/// <summary>
		/// Mark the tree nodes up to the root
		/// </summary>
		/// <param name="node"></param>
		private void TraceSelectingPath(IecDataNode node)
		{
			// Marks each ancestor null from the parent upward. It stops at the empty-named top
			// node or at the first ancestor already null, since the nodes above that one were
			// marked by an earlier selection.
			var currentNode = Parent as IecDataNode;
			while (!string.IsNullOrEmpty(currentNode.Name))
			{
				if (currentNode.IsChecked == null)
					return;
				currentNode.SetChecked(null);
				currentNode = currentNode.Parent as IecDataNode;
			}
		}

		/// <summary>
		/// Depth-first walk in tree order. Inner nodes are never added themselves; only leaves
		/// whose state is true are added.
		/// </summary>
		private void RecursivePathSearch(IecDataNode parent, List<string> paths)
		{
			foreach (var node in parent.Items)
				if (node.Items.Count > 0)
					RecursivePathSearch(node, paths);
				else
					if (node.IsChecked == true)
						paths.Add(node.GetHierarchicalId());
		}

		public string Name { get; private set; }

		private string _Value;
		public string Value
		{
			get { return _Value; }
			set
			{
				_Value = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(Value)));
			}
		}

		private string _Separator;
		public string Separator
		{
			get { return _Separator; }
			set
			{
				_Separator = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(Separator)));
			}
		}

		/// <summary>
		/// Holds the parent node, the IecDataModel for the top node, or null after removal. It is
		/// maintained by OnCollectionChanged.
		/// </summary>
		public object Parent { get; set; }

		private bool _IsExpanded;
		public bool IsExpanded
		{
			get { return _IsExpanded; }
			set
			{
				_IsExpanded = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsExpanded)));
			}
		}

		private bool _IsVisible;
		public bool IsVisible
		{
			get { return _IsVisible; }
			set
			{
				_IsVisible = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsVisible)));
			}
		}

		private FontWeight _FontWeight = FontWeights.Bold;
		public FontWeight FontWeight
		{
			get { return _FontWeight; }
			set
			{
				_FontWeight = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(FontWeight)));
			}
		}

		private double _FontSize = 14;
		public double FontSize
		{
			get { return _FontSize; }
			set
			{
				_FontSize = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(FontSize)));
			}
		}

		/// <summary>
		/// Searches direct children only, comparing Name exactly, and returns the first match or
		/// null.
		/// </summary>
		public IecDataNode GetById(string id)
		{
			foreach (var item in this)
				if (item.Name == id)
					return item;
			return null;
		}

		/// <summary>
		/// Protected methods
		/// =========================================================================================
		/// </summary>
		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			// Parent is set before the base raises CollectionChanged, so handlers already see the
			// link.
			if (e.NewItems != null)
			{
				// Add for Insert, Add, Replace
				foreach (IecDataNode item in e.NewItems)
					item.Parent = this;
			}

			// Remove for Replace, Clear, Remove
			if (e.OldItems != null)
				foreach (var item in e.OldItems)
					(item as IecDataNode).Parent = null;

			base.OnCollectionChanged(e);
		}

		/// <summary>
		/// Add a child node with the given name
		/// </summary>
		/// <param name="path">Name of the new node</param>
		/// <returns>The new node or null</returns>
		public IecDataNode Add(string path, string hint = "")
		{
			// Null or empty names are refused, because the upward walks treat an empty Name as the
			// top of the tree.
			if (string.IsNullOrEmpty(path))
				return null;

			var node = new IecDataNode(path);
			Add(node);
			return node;
		}

		/// <summary>
		/// Create hierarchical id from the node up to the root
		/// </summary>
		/// <returns></returns>
		public string GetHierarchicalId()
		{
			// Collects the MmsFCHelper name of each node from this one upward. It also keeps the
			// first non-empty FC part found, which comes from the lowest node that has one.
			var iedPath = string.Empty;
			var path = new List<string>();
			object current = this;
			while (current is IecDataNode)
			{
				var node = (IecDataNode)current;
				var pathStr = node.Name;
				if (pathStr != null)
				{
					path.Add(MmsFCHelper.GetName(pathStr));
					if (string.IsNullOrEmpty(iedPath))
						iedPath = MmsFCHelper.GetFC(pathStr);
				}
				current = node.Parent;
			}
			// Empty names, such as the top node's, are dropped; if nothing is left the id is
			// empty.
			path.RemoveAll(x => string.IsNullOrEmpty(x));
			if (path.Count < 1)
				return string.Empty;

			path.Reverse();
			var firstName = path.First();
			if (path.Count == 1)
				return firstName;

			// If the first part already contains '/', all parts are joined with '.'; otherwise '/'
			// follows the first part. Example: LD0, GGIO1, Ind1, stVal gives LD0/GGIO1.Ind1.stVal,
			// which MmsFCHelper.Concat then combines with the FC part.
			var strFullPath = firstName.Contains("/") ?
				string.Join(".", path) :
				firstName + "/" + string.Join(".", path.Skip(1));

			return MmsFCHelper.Concat(strFullPath, iedPath);
		}

		/// <summary>
		/// For debug only!
		/// No description nodes support here! For them Doi have to BE REMOVED from original spec to function correctly.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="specification"></param>
		private void AddFromSpecification(IecDataNode context, XElement specification)
		{
			// Builds child nodes recursively from XML element local names only; attributes and
			// text are ignored.
			foreach (var dataInSpec in specification.Elements())
			{
				var element = dataInSpec.Name.LocalName;

				var node = context.Add(element);

				AddFromSpecification(node, dataInSpec);
			}
		}

		/// <summary>
		/// Get path parts in the mixed path string such as
		/// GenericIO/GGIO1.UserName,
		///	IED14CFGLD0/CFG.LActTr[FC=ST][INST=1].stVal[FC=ST]
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		private static string[] GetPathParts(string path)
		{
			// Splits on every '.', so bracketed suffixes stay attached to their segment. Returns
			// null for null or empty input.
			return string.IsNullOrEmpty(path) ? null : path.Split(new char[] { '.' });
		}

		#region Context menu commands
		public ICommand CopyName
		{
			get
			{
				// Each command is created lazily once. It takes the target node as the command
				// parameter rather than acting on this node.
				_CopyName = _CopyName ?? new RelayCommand(value => CopyNameExecute(value), value => CopyNameCanExecute());
				return _CopyName;
			}
		}
		public void CopyNameExecute(object value)
		{
			if (value is IecDataNode)
			{
				var result = (IecDataNode)value;
				System.Windows.Clipboard.SetText(result.Name);
			}
		}
		public bool CopyNameCanExecute() => true;
		private ICommand _CopyName;

		public ICommand CopyPath
		{
			get
			{
				_CopyPath = _CopyPath ?? new RelayCommand(value => CopyPathExecute(value), value => CopyPathCanExecute());
				return _CopyPath;
			}
		}
		public void CopyPathExecute(object value)
		{
			if (value is IecDataNode)
			{
				var result = value as IecDataNode;
				System.Windows.Clipboard.SetText(MakePath(result));
			}
		}
		public bool CopyPathCanExecute() => true;
		private ICommand _CopyPath;

		public ICommand SavePaths
		{
			get
			{
				_SavePaths = _SavePaths ?? new RelayCommand(value => SavePathsExecute(value), value => SavePathsCanExecute());
				return _SavePaths;
			}
		}
		public void SavePathsExecute(object value) => WritePaths(value, false);
		public bool SavePathsCanExecute() => true;
		private ICommand _SavePaths;

		public ICommand AddPaths
		{
			get
			{
				_AddPaths = _AddPaths ?? new RelayCommand(value => AddPathsExecute(value), value => AddPathsCanExecute());
				return _AddPaths;
			}
		}
		public void AddPathsExecute(object value) => WritePaths(value, true);
		public bool AddPathsCanExecute() => true;
		private ICommand _AddPaths;

		private void WritePaths(object value, bool append)
		{
			// The parameter is the node the menu was opened on. Any node in the same tree gives
			// the same lines, since the search starts from the top.
			var startNode = value as IecDataNode;
			if (startNode == null)
				return;

			// Find the root
			var root = FindRoot(startNode);
			// PathsSearch reads the attribute category, source IP and category element from this
			// data model.
			_DataModel = root.Parent as IecDataModel;
			_ChosenPaths.Clear();
			PathsSearch(root);

			FileDialog fileDialog;
			// Append mode uses an open dialog because the file is read first; its existing lines
			// are kept and the new lines are added after them.
			if (append)
				fileDialog = new OpenFileDialog();
			else
				fileDialog = new SaveFileDialog();
			fileDialog.InitialDirectory = _DialogFolder;
			fileDialog.FileName = _DialogFile;
			fileDialog.Filter = "Comma-Separated Values file (*.csv)|*.csv|All files (*.*)|*.*";
			if (fileDialog.ShowDialog() == DialogResult.OK)
			{
				var path = fileDialog.InitialDirectory + fileDialog.FileName;
				try
				{
					// Both reading and writing use the Windows-1251 code page.
					var enc1251 = Encoding.GetEncoding(1251);
					var newData = append ? File.ReadAllLines(path, enc1251).ToList() : new List<string>();
					newData.AddRange(_ChosenPaths);
					File.WriteAllLines(path, newData, enc1251);

					// The folder and file are remembered only after a successful write, to preset
					// the next dialog.
					_DialogFolder = fileDialog.InitialDirectory;
					_DialogFile = fileDialog.FileName;
				}
				catch
				{
					// Any exception from reading or writing is reported with the same message box,
					// which says the file is in use by another application.
					System.Windows.MessageBox.Show($"Файл занят другим приложением.", "Не удалось записать файл!", MessageBoxButton.OK, MessageBoxImage.Hand);
				}
			}
		}

		/// <summary>
		/// Collects one line per checked leaf. The logical device comes from the parent's Value, or
		/// from the grandparent's when the parent's is empty.
		/// </summary>
		private void PathsSearch(IecDataNode currentNode)
		{
			if (currentNode.Items.Count == 0)
			{
				if (currentNode.IsChecked != true)
					return;

				var result = MakePath(currentNode);
				var ldNode = currentNode.Parent as IecDataNode;
				var ld = ldNode.Value;
				if (string.IsNullOrEmpty(ld))
				{
					ldNode = ldNode.Parent as IecDataNode;
					ld = ldNode.Value;
				}
				// For ManufacturingReport and SubstationEvent, the path is wrapped as
				// ld;Report;IP;element;path;0 or ld;Goose;IP;element;path;0. Any other category
				// writes the bare path.
				switch (_DataModel.SelectedAttributeCategory)
				{
					case IecAttributeCategories.ManufacturingReport:
						result =
							$"{ld};Report;{_DataModel.SelectedSourceAdapter.IP.ToString()};{_DataModel.SelectedCategoryElement};{result};0";
						break;
					case IecAttributeCategories.SubstationEvent:
						result =
							$"{ld};Goose;{_DataModel.SelectedSourceAdapter.IP.ToString()};{_DataModel.SelectedCategoryElement};{result};0";
						break;
				}
				_ChosenPaths.Add(result);
			}
			else
				foreach (var child in currentNode.Items)
					PathsSearch(child);
		}

		/// <summary>
		/// Climbs until it reaches a node with an empty Name, which is the top of the tree.
		/// </summary>
		private IecDataNode FindRoot(IecDataNode startNode)
		{
			while (!string.IsNullOrEmpty(startNode.Name))
				startNode = startNode.Parent as IecDataNode;
			return startNode;
		}

		/// <summary>
		/// Joins names from this node up to the empty-named top with '.', then turns the first '.'
		/// into '/' if there is no '/' yet. Example: LD0, GGIO1, Ind1 gives LD0.GGIO1.Ind1, then
		/// LD0/GGIO1.Ind1. Unlike GetHierarchicalId, raw names are used with no FC handling.
		/// </summary>
		private string MakePath(IecDataNode currentNode)
		{
			var result = string.Empty;
			while (!string.IsNullOrEmpty(currentNode.Name))
			{
				result = $".{currentNode.Name}" + result;
				currentNode = (IecDataNode)currentNode.Parent;
			}
			result = result.Substring(1);
			if (!result.Contains("/") && result.Contains("."))
			{
				var ix = result.IndexOf('.');
				result = result.Substring(0, ix) + "/" + result.Substring(ix + 1);
			}
			return result;
		}

		/// <summary>
		/// State for WritePaths. The model and the collected lines are reset on each call, while
		/// the dialog folder and file persist across calls on the same node instance.
		/// </summary>
		private IecDataModel _DataModel = null;
		private List<string> _ChosenPaths = new List<string>();
		private string _DialogFolder = string.Empty;
		private string _DialogFile = string.Empty;
		#endregion
	}
}
