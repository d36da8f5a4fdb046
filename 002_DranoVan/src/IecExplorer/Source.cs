/*
 * Two data sources for the explorer: one reads an SCL file and exposes the IEDs it describes, the
 * other connects to a live IED by IP. Each wraps a model explorer and reports progress through
 * nullable state, with IsValid or IsConnected set to null while work is under way. Both raise
 * SourceChanged when their content changes. Opening and connecting can run on a background task
 * with an optional callback, and each adapter offers a command for the view to start them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Win32;
using Dynamics.Frameworks.Relay.ComponentModel;
using DranoVan.Windows.Base;
using DranoVan.IecExplorer.Resources;

namespace DranoVan.IecExplorer
{
	/// <summary>
	/// The IED list and the selected IED are kept consistent: replacing the list re-runs the IED
	/// setter, which activates the chosen IED in the model explorer and refreshes IP.
	/// </summary>
	public class SclSourceAdapter : NotificationBaseObject, IecSourceAdapter, IDisposable
	{
		/// <summary>
		/// Public methods and properties
		/// =========================================================================================
		/// </summary>
		/// 
		public Dynamics.Frameworks.MMS.ModelExplorer.IecModelExplorer ModelExplorer { get { return _ModelExplorer; } }

		public string AdapterTitle =>
			IecExplorerLocalization.SclModelName.GetValue();

		private string _FileName;
		public string FileName
		{
			get { return _FileName; }
			private set
			{
				// Returns early when the value is unchanged, so FileNameShort is recomputed only
				// on a real change to a non-empty name.
				if (!SetPropertyValue(nameof(FileName), value, ref _FileName))
					return;

				if (string.IsNullOrEmpty(FileName))
					return;

				FileNameShort = Path.GetFileName(value);
				OnPropertyChanged(nameof(FileNameShort));
			}
		}

		public string FileNameShort { get; private set; }

		private bool? _IsValid = true;
		public bool? IsValid
		{
			get { return _IsValid; }
			private set { SetProperty(nameof(IsValid), value, ref _IsValid); }
		}

		// IP adress
		private string _IP;
		public string IP
		{
			get { return _IP; }
			private set
			{
				SetProperty(nameof(IP), value, ref _IP);
			}
		}

		private string[] _IEDCollection;
		public string[] IEDCollection
		{
			get { return _IEDCollection; }
			private set
			{
				// Assigning IED to itself re-validates the current selection against the new list.
				if (SetPropertyValue(nameof(IEDCollection), value, ref _IEDCollection))
					IED = IED;
			}
		}

		private string _IED;
		public string IED
		{
			get { return _IED; }
			set
			{
				// The requested IED is kept only if it is listed; otherwise the first IED is used,
				// or null when the list is null or empty. Example: with the list A,B, the value C
				// selects A.
				if (IEDCollection == null || IEDCollection.Length < 1)
					_IED = null;
				else if (IEDCollection.Contains(value))
					_IED = value;
				else
					_IED = IEDCollection.First();

				_ModelExplorer.SetActiveIed(_IED);
				OnPropertyChanged(nameof(IED));
				// IP follows the active IED as reported by the model explorer.
				IP = _ModelExplorer.ActiveIedIP().ToString();
				OnSourceChanged();
			}
		}

		public event EventHandler SourceChanged;

		public void Open(string fileName)
		{
			FileName = fileName;

			// Free up the flag for use
			_MuteSourceChanged = true;

			// Open a file
			if (File.Exists(fileName))
			{
				// Null marks a load in progress. SourceChanged is muted during the load so the
				// IEDCollection and IED updates do not each raise it; a single event follows at
				// the end, whether loading succeeded or failed.
				IsValid = null;
				try
				{
					IsValid = _ModelExplorer.LoadFile(fileName);
					IEDCollection = _ModelExplorer.GedIedNames();
				}
				catch
				{
					IsValid = false;
					IEDCollection = null;
				}
			}
			else
			{
				IsValid = false;
				IEDCollection = null;
			}

			// Enable the source change event
			_MuteSourceChanged = false;
			OnSourceChanged();
		}

		public void OpenAsync(string fileName, Action postAction = null)
		{
			// Open runs on a thread-pool task, and postAction runs in a continuation whether or
			// not Open threw.
			var factory = new TaskFactory();
			factory.StartNew(() => Open(fileName))
				.ContinueWith(t =>
				{
					if (postAction != null)
						postAction();
				});
		}

		public void SelectAssociatedIED(string ld)
		{
			// No LD? Then select the first IED
			if (string.IsNullOrEmpty(ld))
			{
				// With no LD, the first logical device name of the active IED is passed to the IED
				// setter. The setter keeps it only if it also appears in IEDCollection, and
				// otherwise selects the first IED.
				IED = _ModelExplorer.GetLogicalDevices().First();
			}
			else
			{
				// Let's find the IED containing the specified LD
				foreach (var ied in IEDCollection.Where(ied => ld.StartsWith(ied)))
				{
					// Select the IED and see if the LD has been found
					_ModelExplorer.SetActiveIed(ied);
					// Each IED whose name is a prefix of ld is activated in turn and its logical
					// devices are checked; the first one containing ld becomes the selected IED.
					// If none matches, the IED property keeps its previous value.
					if (_ModelExplorer.GetLogicalDevices().Contains(ld))
					{
						IED = ied;
						return;
					}
				}
			}
		}

		private void OnSourceChanged()
		{
			// The event is raised only when Open has not muted it and a handler is attached.
			if (!_MuteSourceChanged && SourceChanged != null)
				SourceChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Commands implementation
		/// =========================================================================================
		/// </summary>
		/// 
		public ICommand OpenCommand
		{
			get
			{
				// Created lazily once; the command parameter is ignored.
				_OpenCommand = _OpenCommand ?? new RelayCommand(_ => OpenCommandEval());
				return _OpenCommand;
			}
		}

		void OpenCommandEval()
		{
			var supportedExtensions = new Dictionary<string, string>
			{
				{ "Substation Configuration Description", "scd" },
				{ "IED Capability Description", "icd" },
				{ "System Specification Description", "ssd" },
				{ "Configured IED Description", "cid" },
				{ "Instantiated IED Description", "iid" },
				{ "System Exchange Description", "sed" }
			};
			supportedExtensions.Reverse();

			// Filters start with Any Files, add one entry per SCL type and an All Supported entry,
			// and the list is then reversed. All Supported therefore comes first and is the
			// dialog's default, and Any Files comes last. Example entry: All Supported Files
			// (*.scd,*.icd,...)|*.scd;*.icd;...
			var filters = new List<string> { "Any Files (*.*)|*.*" };
			var sclFilters = new List<string>();
			foreach (var item in supportedExtensions)
			{
				var filter = "*." + item.Value;
				filters.Add(item.Key + " (" + filter + ")|" + filter);
				sclFilters.Add(filter);
			}
			filters.Add("All Supported Files (" + string.Join(",", sclFilters) + ")|" + string.Join(";", sclFilters));
			filters.Reverse();

			var dialog = new OpenFileDialog { Filter = string.Join("|", filters) };
			dialog.ShowDialog();
			// A cancelled dialog leaves FileName empty, so nothing is opened; otherwise the file
			// loads in the background.
			if (string.IsNullOrEmpty(dialog.FileName))
				return;
			OpenAsync(dialog.FileName);
		}
		private ICommand _OpenCommand;

		/// <summary>
		/// Destructor routine
		/// =========================================================================================
		/// </summary>
		public void Dispose()
		{
		}

		/// <summary>
		/// Private implementation
		/// =========================================================================================
		/// </summary>
		private Dynamics.Frameworks.ModelExplorer.SclModelExplorer _ModelExplorer = new Dynamics.Frameworks.ModelExplorer.SclModelExplorer();
		/// <summary>
		/// Set by Open while it loads, to hold back SourceChanged.
		/// </summary>
		private bool _MuteSourceChanged = false;
	}

	/// <summary>
	/// Live-device source: Connect sets the IP, and the model explorer holds the connection until
	/// Dispose.
	/// </summary>
	public class IedSourceAdapter : NotificationBaseObject, IecSourceAdapter, IDisposable
	{
		/// <summary>
		/// Public methods and properties
		/// =========================================================================================
		/// </summary>
		/// 
		public Dynamics.Frameworks.MMS.ModelExplorer.IecModelExplorer ModelExplorer { get { return _ModelExplorer; } }

		private string _AdapterTitle = IecExplorerLocalization.IedModelName.GetValue();
		public string AdapterTitle { get { return _AdapterTitle; } }

		// IP adress
		public string IP { get; set; }

		private bool? _IsConnected = false;
		public bool? IsConnected
		{
			get { return _IsConnected; }
			private set { SetProperty(nameof(IsConnected), value, ref _IsConnected); }
		}

		public event EventHandler SourceChanged;

		public void Connect(string ipAddress)
		{
			IP = ipAddress;

			// Null signals a connection attempt in progress. Connect blocks until the model
			// explorer returns, with a timeout argument of 1000, and raises SourceChanged whatever
			// the result.
			IsConnected = null;
			IsConnected = _ModelExplorer.Connect(IP, 1000u);
			OnSourceChanged();
		}

		public void ConnectAsync(string ip, Action postAction = null)
		{
			var factory = new TaskFactory();
			// Connect runs on a thread-pool task, and postAction follows in a continuation even if
			// Connect threw.
			factory.StartNew(() => Connect(ip))
				.ContinueWith(t =>
				{
					if (postAction != null)
						postAction();
				});
		}

		/// <summary>
		/// Destructor routine
		/// =========================================================================================
		/// </summary>
		public void Dispose() => _ModelExplorer.Dispose();

		/// <summary>
		/// Private implementation
		/// =========================================================================================
		/// </summary>
		private void OnSourceChanged()
		{
			// Unlike the SCL adapter, this adapter has no mute flag; the event fires whenever a
			// handler is attached.
			if (SourceChanged == null)
				return;
			SourceChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Commands implementation
		/// =========================================================================================
		/// </summary>
		/// 
		public ICommand ConnectCommand
		{
			get
			{
				// The command parameter is taken as the IP string; a non-string parameter gives
				// null.
				_ConnectCommand = _ConnectCommand ?? new RelayCommand(param => ConnectCommandEval(param));
				return _ConnectCommand;
			}
		}
		void ConnectCommandEval(object param) => ConnectAsync(param as string);
		private ICommand _ConnectCommand;

		/// <summary>
		/// Private implelmentation
		/// =========================================================================================
		/// </summary>
		/// 
		private Dynamics.Frameworks.MMS.ModelExplorer.IedModelExplorer _ModelExplorer =
			new Dynamics.Frameworks.MMS.ModelExplorer.IedModelExplorer();
	}
}
