/*
 * Static entry point that opens the IEC explorer window and returns the user's selection as a
 * string. In logical-device mode it first tries to answer directly, without the window, using the
 * common prefix of the IED names from an SCL file or of a live server's directory. Otherwise it
 * reuses a cached view model with identical options, or builds a new one, and binds it to one
 * shared window. After the window closes it can prefix each selected path with the control block
 * and IP. Closing the window hides it instead of destroying it and releases the data sources.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using CalvaZa.Log;
using Dynamics.Frameworks.MMS;

namespace DranoVan.IecExplorer
{
	public static class IecExplorer
	{
		/// <summary>
		/// Defined by Source
		/// =========================================================================================
		/// </summary>
		public static string Show(bool dialogMode = true
			, IecSelectionModes selectionMode = IecSelectionModes.DataAttribute
			, IecAttributeCategories attributeCategory = IecAttributeCategories.FunctionalConstraint
			, bool sclMode = false
			, string fileName = null
			, string ipAddress = null
			, string logicalDevice = null
			, string controlBlock = null
			, bool addIEDLD = false
			, bool addIP = false
			, bool addCB = false
			, bool multiSelect = true)
		{
			// LD selection
			if (selectionMode == IecSelectionModes.LogicalDevice)
			{
				if (sclMode)
				{
					try
					{
						var ssclModelExplorer = new Dynamics.Frameworks.SCL.SclFile();
						// A load failure or an exception returns null, not an empty string.
						if (!ssclModelExplorer.LoadFile(fileName))
							return null;
						var res = ssclModelExplorer.GedIedNames().ToArray();
						return IecExplorerViewModel.GetPrefix(res);
					}
					catch (Exception)
					{
						return null;
					}
				}
				else
				{
					if (!string.IsNullOrEmpty(ipAddress))
					{
						var connection = new IEC61850.Client.IedConnection();
						try
						{
							// 102 is the standard MMS port; port is passed by reference, so the
							// parser may replace it.
							var port = 102;
							var ip = MmsHelper.ParseHostString(ipAddress, ref port);
							connection.ConnectTimeout = 1000;
							connection.Connect(ip, port);
							var model = connection.GetServerDirectory(false).ToArray();
							try
							{
								// An exception while releasing or disposing the connection returns
								// null.
								connection.Release();
								connection.Dispose();
								return IecExplorerViewModel.GetPrefix(model);
							}
							catch
							{
								return null;
							}
						}
						catch (Exception ex)
						{
							// A connection failure is only logged, so control falls through to
							// opening the explorer window.
							Logging.LogWriteLine("DeviceModelExplorer.Connect = " + ex.Message, Logging.LogLevelEnum.Error, true);
						}
					}
				}
			}

			// Otherwise looking for cached ViewModel
			var newOptions = new IecExplorerViewModelOptions(selectionMode, attributeCategory, sclMode, fileName, ipAddress, logicalDevice, controlBlock);
			// Cached view models are keyed by the options. A new one is cached only when its tree
			// has nodes, so an empty load is rebuilt on the next call.
			_ActiveViewModel =_ViewModelCache.Get(newOptions);
			if (_ActiveViewModel == null)
			{
				_ActiveViewModel = new IecExplorerViewModel(selectionMode, attributeCategory, sclMode, fileName, ipAddress, logicalDevice, controlBlock, addIEDLD);
				_ActiveViewModel.Options = newOptions;
				if (_ActiveViewModel.DataModel.Tree != null)
					if (_ActiveViewModel.DataModel.Tree.Count > 0)
						_ViewModelCache.Add(_ActiveViewModel);
			}
			// These per-call settings are applied to cached and new view models alike.
			_ActiveViewModel.DataModel.StartMonitoring();
			_ActiveViewModel.MultiSelect = multiSelect;
			_ActiveViewModel.DataModel.SelectedAttributeCategory = _ActiveViewModel.Options.AttributeCategory;
			_ActiveViewModel.DataModel.SelectedCategoryElement = _ActiveViewModel.Options.ControlBlock;
			// A cached view model still holds the selection of its last Show.
			_ActiveViewModel.ReturnValue = string.Empty;

			_View.DataContext = _ActiveViewModel;
			// The window is a single static instance, so the handler is removed before it is added
			// to keep exactly one subscription.
			_View.Closing -= OnWindowClosing;
			_View.Closing += OnWindowClosing;
			_View.Topmost = true;
			// ShowDialog blocks until the window hides. Show returns at once, so the check below
			// then sees whatever ReturnValue holds at that moment.
			if (dialogMode)
				_View.ShowDialog();
			else
				_View.Show();

			if (string.IsNullOrEmpty(_ActiveViewModel.ReturnValue))
				return string.Empty;

			// Each ';'-separated path gets the control block and then the IP in front, giving
			// IP|controlBlock|path when both flags are set. Unless addIEDLD is set, the control
			// block is first shortened to '*' plus its remainder.
			if (addIP || addCB)
			{
				controlBlock = _ActiveViewModel.DataModel.SelectedCategoryElement;
				if (!addIEDLD)
					if (!string.IsNullOrEmpty(controlBlock))
					{
						var pre = IecExplorerViewModel.GetPrefix(_ActiveViewModel.DataModel.LogicalDeviceCollection);
						if (controlBlock.StartsWith(pre))
							controlBlock = "*" + controlBlock.Substring(pre.Length);
					}
				var paths = _ActiveViewModel.ReturnValue.Split(new char[] { ';' });
				for (var i = 0; i < paths.Length; i++)
				{
					if (addCB)
						if (!string.IsNullOrEmpty(controlBlock))
							paths[i] = $"{controlBlock}|{paths[i]}";
					if (addIP)
						paths[i] = $"{_ActiveViewModel.DataModel.SelectedSourceAdapter.IP}|{paths[i]}";
				}
				return string.Join(";", paths);
			}

			return _ActiveViewModel.ReturnValue;
		}

		/// <summary>
		/// Private members
		/// =========================================================================================
		/// </summary>
		public static void OnWindowClosing(object sender, CancelEventArgs e)
		{
			// Disconnect active adapters including single SCL and any IEDs
			_ActiveViewModel.DataModel.StopMonitoring();
			// Every source adapter of the active view model is disposed after monitoring stops.
			foreach (var item in _ActiveViewModel.DataModel.SourceAdapterCollection)
				item.Dispose();

			// Options are updated from the view model bound to the window. The close is cancelled
			// and the window hidden, so the next Show can reuse the same instance.
			var window = sender as IecExplorerView;
			var viewModel = window.DataContext as IecExplorerViewModel;
			viewModel.UpdateOptions();
			e.Cancel = true;
			(sender as Window).Hide();
		}

		/// <summary>
		/// Shared across all calls: the cache, the one window and the view model currently shown.
		/// </summary>
		private static IecExplorerViewModelCache _ViewModelCache = new IecExplorerViewModelCache();
		private static IecExplorerView _View = new IecExplorerView();
		private static IecExplorerViewModel _ActiveViewModel = null;
	}
}
