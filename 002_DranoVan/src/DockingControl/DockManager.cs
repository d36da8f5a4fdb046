/*
 * Hosts a docking layout as a column-based SplitterGrid. It turns drag, drag-move and drop
 * notifications from DockingControl panes into three steps: floating the pane, inserting a
 * highlighted grid, and docking. It also saves and restores the layout and its floating windows as
 * XML. Each instance joins a static list at construction and, at initialization, stores a
 * compressed snapshot of its starting layout that RestoreDefaultPresentation replays. A nested
 * settings node forwards the global settings provider's read and write calls to this manager's
 * ReadXml and WriteXml. A saved layout is applied only when its stored assembly versions match the
 * running ones.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Xml;
using System.Xml.Serialization;
using CalvaZa.Log;
using CalvaZa.Tools;
using CalvaZa.Tools.SettingsProvider;
using CalvaZa.Tools.XML;
using DranoVan.Windows;
using DranoVan.Windows.Base;
using Xceed.Wpf.Toolkit.Primitives;

namespace DranoVan.DockingControl
{
	[XmlRoot(Namespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation", IsNullable=false)]
	public class DockManager : SplitterGrid, IDisposable
	{
		#region Dependency Property
		/// <summary>
		/// Null leaves registration to OnInitialized, while true or false adds or removes the
		/// settings node at once through the change callback.
		/// </summary>
		public static readonly DependencyProperty SavePresentationProperty =
			DependencyProperty.Register("SavePresentation", typeof(bool?), typeof(DockManager),
				new PropertyMetadata(null, SavePresentationPropertyChangedCallback));

		[XmlSerializable]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Bindable(true)]
		public bool? SavePresentation
		{
			get { return (bool?)GetValue(SavePresentationProperty); }
			set { SetValue(SavePresentationProperty, value); }
		}
		#endregion
		#region Dependency Property Callbacks
		/// <summary>
		/// Only an explicit true or false acts here; going back to null leaves the current
		/// registration as it is.
		/// </summary>
		private static void SavePresentationPropertyChangedCallback(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			DockManager cMDIProvider = (d as DockManager);
			if (cMDIProvider == null) return;
			if ((bool?)e.NewValue == true)
				CalvaZa.Tools.SettingsProvider.SettingsProvider.Instance.AddSettingsNode(cMDIProvider._settings_provider);
			else if ((bool?)e.NewValue == false)
				CalvaZa.Tools.SettingsProvider.SettingsProvider.Instance.RemoveSettingsNode(cMDIProvider._settings_provider, false);
		}

		#endregion
		#region Static Properties
		/// <summary>
		/// Read only in OnInitialized: when false, no manager registers its settings node there,
		/// though setting SavePresentation to true still registers it.
		/// </summary>
		public static bool LoadFromXML { get; set; } = true;
		#endregion
		#region Properties

		private ResourceDictionary _windows_resource = null;

		/// <summary>
		/// Set from the stored layout in ReadXml and ParseXmlElement even when it differs from the
		/// running assembly; WriteXml writes the running version, not this value.
		/// </summary>
		public Version DllVersion { get; set; } = null;

		public Version ExeVersion { get; set; } = null;

		/// <summary>
		/// Gets the window container.
		/// </summary>
		/// <value>
		/// The window container.
		/// </value>
		public WindowContainer WindowContainer
		{
			get { return _windowsContainer; }
		}
		#endregion
		#region Copy
		#region static
		/// <summary>
		/// Shared counter: the first manager gets 0, the next 1, and so on; GetTagName appends
		/// nonzero values so unnamed managers get distinct settings tags.
		/// </summary>
		private static int _instance_index = 0;

		private static int GetInstanceIndex()
		{
			return _instance_index++;
		}
		#endregion

		private DockManagerSettingsProviderNode _settings_provider;
		private readonly int _current_index = 0;
		/// <summary>
		/// Compressed XML snapshot of the layout as it stood at initialization; while it is null,
		/// RestoreDefaultPresentation does nothing.
		/// </summary>
		private MemoryStream _defaultXamlStream = null;
		private WindowContainer _windowsContainer = null;
		/// <summary>
		/// Floating windows tracked by this manager; each leaves the list when it closes, and
		/// WriteXml serializes the rest under a Windows element.
		/// </summary>
		private readonly IList<Window> _windowList = new List<Window>();

		/// <summary>
		/// Every constructed manager is added here and stays until DisposeAttachedInstances removes
		/// it, so GetInstance can look a manager up by its host window.
		/// </summary>
		private static List<DockManager> _instance = new List<DockManager>();

		internal int GetIndex()
		{
			return _current_index;
		}

		/// <summary>
		/// Created on first read and again after null is assigned, so the getter never returns
		/// null.
		/// </summary>
		[Ambient]
		public ResourceDictionary WindoswResources
		{
			get
			{
				if (_windows_resource == null)
				{
					_windows_resource = new ResourceDictionary();
				}
				return _windows_resource;
			}
			set
			{
				_windows_resource = value;
			}
		}

		/// <summary>
		/// Define the event to notify the grid that a window is dragged inside it.
		/// </summary>
		private event EventHandler DockingWindowDrop = null;
		/// <summary>
		/// Define the event to notify the grid that a window is dragged.
		/// </summary>
		private event EventHandler DockingWindowDrag = null;
		/// <summary>
		/// Define the event to notify the grid that a window is dragged over the grid.
		/// </summary>
		private event DockingEventsHandler DockingWindowDragMove = null;
		#endregion

		#region Methods and Functionality

		/// <summary>
		/// Dragging a docked pane's title floats it (drag), moving a floating window over the grid
		/// shows where it would dock (drag-move), and releasing it docks it (drop).
		/// </summary>
		public DockManager() : base()
		{
			_current_index = GetInstanceIndex();
			_settings_provider = new DockManagerSettingsProviderNode(this);
			_instance.Add(this);
			// The manager lays its top-level items out as columns; Left and Right docking insert
			// new Row grids among them.
			DockType = DockTypeEnum.Column;
			DockingWindowDrag += FenvevikDockingGrid_DockingWindowDrag;
			DockingWindowDrop += FenvevikDockingGrid_DockingWindowDrop;
			DockingWindowDragMove += FenvevikDockingGrid_DockingWindowDragMove;

			this.AllowDrop = true;
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized" /> event. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized" /> is set to true internally.
		/// </summary>
		/// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs" /> that contains the event data.</param>
		protected override void OnInitialized(EventArgs e)
		{
			// In the designer, the snapshot and the settings registration are both skipped.
			if (DesignMode.IsInDesignMode)
			{
				base.OnInitialized(e);
				return;
			}
			if (_defaultXamlStream == null) _defaultXamlStream = new MemoryStream();


			// Both the GZip stream and the XML writer leave the memory stream open, so it can be
			// rewound and read later. The root element wraps WriteXml's attributes and content so
			// that ReadXml can read them back as the manager element.
			using (var def = new GZipStream(_defaultXamlStream, CompressionMode.Compress, true))
				using (var xmlWriter = XmlWriter.Create(def,
					new XmlWriterSettings()
					{
						CloseOutput = false,
						ConformanceLevel = ConformanceLevel.Fragment
					}))
				{
					xmlWriter.WriteStartElement("root");
					WriteXml(xmlWriter);
					xmlWriter.WriteEndElement();
					xmlWriter.Flush();
				}

			// Settings are only registered for a main window with a view model; any other host
			// window gives null here.
			MainWindow parentWindow = Window.GetWindow(this) as MainWindow;
			// Registration needs a MainWindow host with a view model, LoadFromXML true, and
			// SavePresentation not false; null counts as yes here.
			if (parentWindow != null && parentWindow.MainViewModel != null)
			{
				if (LoadFromXML)
				{
					if (SavePresentation != false)
					{
						CalvaZa.Tools.SettingsProvider.SettingsProvider.Instance.AddSettingsNode(_settings_provider);
					}
				}
			}
			base.OnInitialized(e);
		}

		/// <summary>
		/// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// Stays null when the template has no part with this name or the part is not a
			// WindowContainer.
			if (Template != null) _windowsContainer = Template.FindName("PART_WindowContainer", this) as WindowContainer;
		}

		/// <summary>
		/// Null and duplicate windows are ignored; the Closed hook takes the window off the list
		/// again, so closed windows are not serialized.
		/// </summary>
		internal void AddWindowToList(Window window)
		{
			if (_windowList != null && window != null && !_windowList.Contains(window))
			{
				_windowList.Add(window);
				window.Closed += OnChildWindowClosed;
			}
		}

		private void OnChildWindowClosed(object sender, EventArgs e)
		{
			Window wnd = sender as Window;
			if (wnd == null) return;
			if (_windowList.Contains(wnd)) _windowList.Remove(wnd);
			wnd.Closed -= OnChildWindowClosed;
		}

		#region Event handlers
		/// <summary>
		/// Delegate to handle DockingEvents
		/// </summary>
		public delegate void DockingEventsHandler(object sender, DockingEventArgs e);

		/// <summary>
		/// Method which raised the event to notify that a windows is dragged.
		/// </summary>
		public void OnDockingWindowDrag(object sender)
		{
			if (DockingWindowDrag != null)
				DockingWindowDrag(sender, new EventArgs());
		}
		/// <summary>
		/// Method which raised the event to notify that a window is dragged inside the grid.
		/// </summary>
		public void OnDockingWindowDrop(object sender)
		{
			if (DockingWindowDrop != null)
				DockingWindowDrop(sender, new EventArgs());
		}
		/// <summary>
		/// Method which raised the event to notify that a window is dragged over the grid.
		/// </summary>
		public void OnDockingWindowDragMove(object sender, Point p)
		{
			DockingEventArgs e = new DockingEventArgs(p);
			if (DockingWindowDragMove != null)
				DockingWindowDragMove(sender, e);
		}

		/// <summary>
		/// Handle the docking when a window is dragged.
		/// </summary>
		private void FenvevikDockingGrid_DockingWindowDrag(object sender, EventArgs e)
		{
			// Dragging a pane floats it; a sender that is not a DockingControl is ignored.
			OnChildWindowMouseDrag(sender as UIElement);
		}

		/// <summary>
		/// Handle the docking when a window is dragged inside the grid.
		/// </summary>
		private void FenvevikDockingGrid_DockingWindowDrop(object sender, EventArgs e)
		{
			OnChildWindowMouseDrop(sender as DockingControl);
		}

		/// <summary>
		/// Handle the docking when a window is dragged over the grid.
		/// </summary>
		private void FenvevikDockingGrid_DockingWindowDragMove(object sender, DockingEventArgs e)
		{
			OnChildWindowMouseMove(sender, e.position);
		}
		#endregion

		private void OnChildWindowMouseDrag(UIElement element)
		{
			DockingControl window = element as DockingControl;
			if (window == null) return;
			window.ShowAsWindow();
		}

		/// <summary>
		/// mousePosition is in screen coordinates. With no column under the pointer the pane stays
		/// floating, a splitter under it counts as docking below, and otherwise the pointer's place
		/// inside the element picks the side. Any failure is logged and rethrown as a new exception
		/// carrying the original message.
		/// </summary>
		private void OnChildWindowMouseMove(object sender, Point mousePosition)
		{
			try
			{
				SplitterGrid dockColumn = GetFenvevikDockingItem(this, mousePosition);
				if (dockColumn == null)
				{
					OnDockingDrag(sender, DockingOrientationEnum.Window, dockColumn, null);
					return;
				}

				UIElement element = GetElementByPosition(dockColumn, mousePosition);
				DockingOrientationEnum resultDock;
				if (element is GridSplitter)
				{
					resultDock = DockingOrientationEnum.Bottom;
				}
				else
				{
					resultDock = GetDocking(element, mousePosition);
				}

				OnDockingDrag(sender, resultDock, dockColumn, element as FrameworkElement);
			}
			catch (Exception ex)
			{
				Logging.LogWriteException(ex);
				throw new NotImplementedException(ex.Message);
			}
		}

		/// <summary>
		/// Returns true on every path that does not throw. A target that is already highlighted
		/// ends the call at once, so moving over it changes nothing. Otherwise this manager's own
		/// highlight is cleared, and the dock side decides the next step. Top or Bottom inserts a
		/// new Tab grid into the column beside the target. Left or Right inserts a new Row grid
		/// holding a Tab grid among the manager's columns. Center highlights the target itself.
		/// </summary>
		private bool OnDockingDrag(object sender, DockingOrientationEnum dock, SplitterGrid dockColumn, FrameworkElement dockLocal)
		{
			SplitterGrid splitDocking = dockLocal as SplitterGrid;
			if (splitDocking != null && splitDocking.IsDockHighlight) 
				return true; //already highlighted
			if (IsDockHighlight) IsDockHighlight = false;
			if (dock == DockingOrientationEnum.Window) return true;

			if (dockLocal == null)
			{
				Logging.LogWriteLine("DockManager ERROR: On 'OnDockingDrag' function dockLocal is null", Logging.LogLevelEnum.ERROR, true);
				throw new NotImplementedException("DockManager ERROR: On 'OnDockingDrag' function dockLocal is null");
			}
			if (dockColumn == null)
			{
				Logging.LogWriteLine("DockManager ERROR: On 'OnDockingDrag' function dockColumn is null", Logging.LogLevelEnum.ERROR, true);
				throw new NotImplementedException("DockManager ERROR: On 'OnDockingDrag' function dockColumn is null");
			}

			if (dock == DockingOrientationEnum.Bottom || dock == DockingOrientationEnum.Top)
			{
				// Example: with column items A, B and C and the pointer at B's bottom edge, idx is
				// 1 + 1 = 2, so the new Tab grid goes between B and C; Top would insert it at 1,
				// before B.
				int idx = dockColumn.Items.IndexOf(dockLocal);
				if (dock == DockingOrientationEnum.Bottom) idx++;
				if (idx < 0 || idx > dockColumn.Items.Count)
				{
					Logging.LogWriteLine($"DockManager ERROR: On 'OnDockingDrag' function idx '{idx}' is not from range [0:{dockColumn.Items.Count}]", Logging.LogLevelEnum.ERROR, true);
					throw new NotImplementedException($"DockManager ERROR: On 'OnDockingDrag' function idx '{idx}' is not from range [0:{dockColumn.Items.Count}]");
				}

				SplitterGrid dockLocalParent = new SplitterGrid {DockType = DockTypeEnum.Tab};
				dockColumn.Items.Insert(idx, dockLocalParent);
				dockLocalParent.SetHighlight();
			}
			else if (dock == DockingOrientationEnum.Left || dock == DockingOrientationEnum.Right)
			{
				// The same rule applies one level up: the new Row grid goes before the column for
				// Left and after it for Right, among the manager's own items.
				int idx = Items.IndexOf(dockColumn);
				if (dock == DockingOrientationEnum.Right) idx++;
				if (idx < 0 || idx > Items.Count)
				{
					Logging.LogWriteLine($"DockManager ERROR: On 'OnDockingDrag' function idx '{idx}' is not from range [0:{Items.Count}]", Logging.LogLevelEnum.ERROR, true);
					throw new NotImplementedException($"DockManager ERROR: On 'OnDockingDrag' function idx '{idx}' is not from range [0:{Items.Count}]");
				}

				SplitterGrid newDock = new SplitterGrid {DockType = DockTypeEnum.Row};
				Items.Insert(idx, newDock);
				SplitterGrid newChild = new SplitterGrid {DockType = DockTypeEnum.Tab};
				newDock.Items.Add(newChild);

				newChild.SetHighlight();
			}
			else if (dock == DockingOrientationEnum.Center)
			{
				if (dockLocal is SplitterGrid) ((SplitterGrid)dockLocal).SetHighlight();
			}
			return true;
		}

		private bool OnChildWindowMouseDrop(DockingControl element)
		{
			// Delegates the drop to SetHighlightContent with the dropped pane and returns its
			// result.
			return SetHighlightContent(element);
		}

		public void ClearSettings()
		{
			Items.Clear();
			// Windows are closed from a copy because each close runs OnChildWindowClosed, which
			// removes that window from the list.
			foreach (Window window in _windowList.ToArray())
				window.Close();
			_windowList.Clear();
		}

		/// <summary>
		/// Replays the snapshot through ReadXml; the snapshot carries the running assembly
		/// versions, so the version check there passes. The GZip reader leaves the memory stream
		/// open, so the snapshot can be replayed again.
		/// </summary>
		public void RestoreDefaultPresentation()
		{
			if (_defaultXamlStream == null) return;
			_defaultXamlStream.Position = 0;
			using (var gzs = new GZipStream(_defaultXamlStream, CompressionMode.Decompress, true))
				using (var xmlReader = XmlReader.Create(gzs, new XmlReaderSettings() { CloseInput = false, ConformanceLevel = ConformanceLevel.Fragment, IgnoreWhitespace = true }))
				{
					xmlReader.MoveToContent();
					ReadXml(xmlReader);
				}
		}

		#endregion

		#region StaticFunctionality
		/// <summary>
		/// p is in screen coordinates and is converted into each item's space; a point on an edge
		/// counts as outside. Only the first hit item is examined. If that item is not itself a
		/// SplitterGrid, the loop climbs TemplatedParent links first and Parent links otherwise
		/// until it meets one, returning null if the chain ends first.
		/// </summary>
		public static SplitterGrid GetFenvevikDockingItem(DockManager grid, Point p)
		{
			foreach (UIElement element in grid.Items)
			{
				Point pos = element.PointFromScreen(p);
				if (pos.X > 0 && pos.Y > 0 && pos.X < (element as FrameworkElement).ActualWidth && pos.Y < (element as FrameworkElement).ActualHeight)
				{
					if (element is SplitterGrid) return element as SplitterGrid;
					var parent = element as FrameworkElement;
					while (!(parent is SplitterGrid) && parent != null)
					{
						if (parent.TemplatedParent != null) parent = parent.TemplatedParent as FrameworkElement;
						else parent = parent.Parent as FrameworkElement;
					}
					return parent as SplitterGrid;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first item whose bounds strictly contain the screen point, or null if none
		/// does.
		/// </summary>
		public static UIElement GetElementByPosition(SplitterGrid item, Point p)
		{
			if (item == null) return null;
			foreach (UIElement element in item.Items)
			{
				Point pos = element.PointFromScreen(p);
				if (pos.X > 0 && pos.Y > 0 && pos.X < (element as FrameworkElement).ActualWidth && pos.Y < (element as FrameworkElement).ActualHeight)
				{
					return element;
				}
			}
			return null;
		}

		/// <summary>
		/// A 50-unit band along each edge picks that side, and the inside picks Center. Sides are
		/// tested Top, Right, Bottom, Left, so a corner goes to the first match. On a 300 by 200
		/// element, (20, 20) is Top, (20, 100) is Left and (280, 180) is Right. A point exactly on
		/// a band boundary falls through to Center.
		/// </summary>
		public static DockingOrientationEnum GetDocking(UIElement item, Point p)
		{
			if (item == null) return DockingOrientationEnum.Window;
			var element = item as FrameworkElement;
			Point pos = element.PointFromScreen(p);
			double epsilon = 50;
			if (pos.X > epsilon && pos.Y > epsilon && pos.X < element.ActualWidth - epsilon && pos.Y < element.ActualHeight - epsilon)
			{
				return DockingOrientationEnum.Center;
			}
			else if (pos.Y < epsilon)
			{
				return DockingOrientationEnum.Top;
			}
			else if (pos.X > element.ActualWidth - epsilon)
			{
				return DockingOrientationEnum.Right;
			}
			else if (pos.Y > element.ActualHeight - epsilon)
			{
				return DockingOrientationEnum.Bottom;
			}
			else if (pos.X < epsilon)
			{
				return DockingOrientationEnum.Left;
			}
			else return DockingOrientationEnum.Center;
		}

		/// <summary>
		/// Returns the first registered manager hosted in the given window, or null for a null
		/// window or no match.
		/// </summary>
		public static DockManager GetInstance(Window parentWindow)
		{
			if (parentWindow == null) return null;
			foreach (var inst in _instance)
			{
				Window window = Window.GetWindow(inst);
				if (window == parentWindow) return inst;
			}
			return null;
		}

		public static IEnumerable<DockManager> GetInstances(Window parentWindow)
		{
			// The filter is lazy, so it runs against the static list only when enumerated.
			return _instance.Where(i => Window.GetWindow(i) == parentWindow);
		}

		public static void DisposeAttachedInstances(Window parentWindow)
		{
			// Matches are copied first because the loop removes them from the list being filtered.
			foreach (var inst in GetInstances(parentWindow).ToArray())
			{
				_instance.Remove(inst);
				inst.Dispose();
			}
		}

		#endregion

		#region Serialize / Deserialize	
		/// <summary>
		/// The version attributes are written before base.WriteXml because XmlWriter accepts
		/// attributes only ahead of any child content. Windows without content are skipped.
		/// IXmlSerializable windows go through XmlObjectWriter; others go through XamlWriter in
		/// Expression mode, which writes bindings as expressions rather than their current values.
		/// </summary>
		public override void WriteXml(XmlWriter writer)
		{
			Assembly ent = Assembly.GetEntryAssembly();
			Assembly exe = Assembly.GetExecutingAssembly();
			Version dllVer = exe.GetName().Version;
			writer.WriteAttributeString((nameof(DllVersion)), dllVer.ToString());
			Version exeVer = ent.GetName().Version;
			writer.WriteAttributeString((nameof(ExeVersion)), exeVer.ToString());
			base.WriteXml(writer);
			writer.WriteStartElement("Windows");
			foreach (Window child in _windowList)
			{
				if (child.Content == null) continue;
				if (child is IXmlSerializable)
				{
					XmlObjectWriter.Save(child, writer);
					continue;
				}
				XamlDesignerSerializationManager manager = new XamlDesignerSerializationManager(writer);
				manager.XamlWriterMode = XamlWriterMode.Expression;
				XamlWriter.Save(child, manager);
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// The stored layout replaces the current items only when both stored versions are present,
		/// parse, and equal the running assembly versions; otherwise the current layout stays. A
		/// failure while reading a matching layout falls back to the initialization snapshot.
		/// </summary>
		public override void ReadXml(XmlReader reader)
		{
			var subTree = reader.ReadSubtree();
			subTree.MoveToContent();
			string verDll = subTree["DllVersion"];
			string verExe = subTree["ExeVersion"];
			if (!string.IsNullOrEmpty(verDll) && !string.IsNullOrEmpty(verExe))
			{
				Version _verDll = null;
				if (Version.TryParse(verDll, out _verDll)) DllVersion = _verDll;
				Version _verExe = null;
				if (Version.TryParse(verExe, out _verExe)) ExeVersion = _verExe;

				if (_verDll != null && _verExe != null)
				{
					Assembly ent = Assembly.GetEntryAssembly();
					Assembly exe = Assembly.GetExecutingAssembly();
					Version dllVer = exe.GetName().Version;
					Version exeVer = ent.GetName().Version;
					try
					{
						if (dllVer.Equals(_verDll) && exeVer.Equals(_verExe))
						{
							ResetItems();
							base.ReadXml(subTree);
						}
					}
					catch
					{
						RestoreDefaultPresentation();
					}
				}
			}
		}

		/// <summary>
		/// Handles the manager's own property elements and the Windows list, and passes every other
		/// element to the base parser.
		/// </summary>
		protected override void ParseXmlElement(XmlReader reader)
		{
			switch (reader.LocalName)
			{
				case "DockManager.DllVersion":
					{
						string strVer = reader.ReadString();
						if (!string.IsNullOrEmpty(strVer))
						{
							Version ver = null;
							if (Version.TryParse(strVer, out ver)) DllVersion = ver;
						}
						break;
					}

				case "DockManager.ExeVersion":
					{
						string strVer = reader.ReadString();
						if (!string.IsNullOrEmpty(strVer))
						{
							Version ver = null;
							if (Version.TryParse(strVer, out ver)) ExeVersion = ver;
						}
						break;
					}

				case "Windows":
					{
						// An empty Windows element is stepped past, so parsing goes on at the next
						// node.
						if (reader.IsEmptyElement) { reader.Read(); return; }
						var subTree = reader.ReadSubtree();
						subTree.MoveToContent();
						// Consume the start tag
						subTree.ReadStartElement();
						do
						{
							bool isEmpty = subTree.IsEmptyElement;
							XmlReader wndSubTree = subTree.ReadSubtree();
							wndSubTree.MoveToContent();
							// Read the child windows
							Window newItem = XmlObjectReader.Load(wndSubTree) as Window;
							if (newItem != null)
							{
								// Setup is deferred to Loaded priority on the dispatcher. Each
								// restored window is then tracked, owned by this manager's window,
								// bound to this manager's DataContext, linked to this grid through
								// its pane, and shown.
								this.Dispatcher.BeginInvoke(new Action(() =>
								{
									AddWindowToList(newItem);
									newItem.Owner = Window.GetWindow(this);
									Binding binding = new Binding(nameof(DataContext)) { Source = this };
									newItem.SetBinding(Window.DataContextProperty, binding);
									DockingControl docking = newItem.Content as DockingControl;
									if (docking != null) docking.SetParentGrid(this);
									newItem.Show();
								}), System.Windows.Threading.DispatcherPriority.Loaded);
							}
							// Since the ReadXml method on the derived objects leave the reader after the EndElement
							if (!isEmpty && subTree.NodeType == XmlNodeType.EndElement) subTree.ReadEndElement(); else subTree.Read();
						}
						while (reader.NodeType != XmlNodeType.EndElement);
						break;
					}
				default:
					{
						base.ParseXmlElement(reader);
						break;
					}
			}
		}

		#endregion

		#region IDisposable Support
		private bool disposedValue = false; // To detect redundant calls


		/// <summary>
		/// Removes the settings node from the global provider once; later calls do nothing. The
		/// manager stays in the static instance list unless DisposeAttachedInstances removed it.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					CalvaZa.Tools.SettingsProvider.SettingsProvider.Instance.RemoveSettingsNode( _settings_provider, false);
					_settings_provider = null;
				}
				disposedValue = true;
			}
		}

		public void Dispose()
		{
			// Do not change this code. Put cleanup code in Dispose(bool disposing) above.
			Dispose(true);
		}
		#endregion

		/// <summary>
		/// Links the global settings provider to one manager: reads go straight to the manager, and
		/// writes are skipped when IsGlobalWriter reports true.
		/// </summary>
		[GlobalSettings(IsGlobal = false)]
		internal class DockManagerSettingsProviderNode : SettingsProviderNode
		{
			readonly DockManager _parent = null;
			internal DockManagerSettingsProviderNode(DockManager parent)
			{
				_parent = parent;
			}
			public override void ReadXml(XmlReader reader)
			{
				_parent.ReadXml(reader);
			}

			public override void WriteXml(XmlWriter writer)
			{
				if (!IsGlobalWriter())
					_parent.WriteXml(writer);
			}

			/// <summary>
			/// Gets the name of the tag.
			/// </summary>
			/// <returns></returns>
			public override string GetTagName()
			{
				// Examples: a manager named Left gives DockManager_Left, and unnamed managers with
				// index 0 and 3 give DockManager and DockManager3.
				StringBuilder sb = new StringBuilder(nameof(DockManager));
				if (_parent != null)
				{
					if(!string.IsNullOrWhiteSpace(_parent.Name))
					{
						sb.Append("_");
						sb.Append(_parent.Name);
					}
					else
					{
						int idx = _parent.GetIndex();
						if (idx > 0) sb.Append(idx.ToString());
					}
				}
				return sb.ToString();
			}
		}
	}
}
