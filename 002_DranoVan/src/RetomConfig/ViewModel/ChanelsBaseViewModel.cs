/*
 * Keeps a view of the virtual channel groups of one kind, chosen by T, in step with an information
 * model, and supplies the commands that edit them. Setting InfoModel moves a change handler onto
 * the model's channel list for that kind and rebuilds Groups. Groups is rebuilt from the parents
 * of the channels each time that list changes. Add and remove commands change groups and the model
 * list together, so Groups follows those edits. DoSetDefaultGroup removes every group and then has
 * each working Retom reset the defaults.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

using DranoVan.Windows.Base;

using DranoVan.RetomConfig.Base;

using RetDriver.Info;
using RetDriver.Info.Extensions;
using RetDriver.Info.Base;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;
using RetDriver.Info.ViewModel;

namespace DranoVan.RetomConfig.ViewModel
{
	/// <summary>
	/// View model for one kind of virtual channel. T selects the model list, the group type, and
	/// the branch that each command takes.
	/// </summary>
	public class ChanelsBaseViewModel<T> : InfoModelViewModel, IDisposable where T : class, IVirtualGroupChanel
	{
		/// <summary>
		/// Groups follow the model: they are the groups of the model's virtual channels of kind T,
		/// read anew when a model is set and whenever its channel list changes.
		/// </summary>
		public override IInfo InfoModel
		{
			get { return base.InfoModel; }
			set
			{
				// Detaching before the base setter runs takes the handler off the old model's
				// list; attaching afterwards puts it on the new one, so a replaced model stops
				// driving Groups.
				if (ModelChanels != null) ModelChanels.CollectionChanged -= ModelChanels_CollectionChanged;
				base.InfoModel = value;
				if (ModelChanels != null) ModelChanels.CollectionChanged += ModelChanels_CollectionChanged;
				// Rebuilds Groups at once, because setting a model raises no collection change of
				// its own; with no model, Groups becomes null.
				ModelChanels_CollectionChanged(this, null);
			}
		}

		private INotifyCollectionChanged ModelChanels
		{
			get
			{
				// Any T other than the first three kinds falls through to the analog input list.
				if (_retominfomodel == null) return null;
				if (typeof(T) == typeof(VirtualDigitalOutputInfo)) return _retominfomodel.VirtualDigitalOutputs;
				if (typeof(T) == typeof(VirtualDigitalInputInfo)) return _retominfomodel.VirtualDigitalInputs;
				if (typeof(T) == typeof(VirtualAnalogOutputInfo)) return _retominfomodel.VirtualAnalogOutputChanels;
				return _retominfomodel.VirtualAnalogInputChanels;
			}
		}

		private void ModelChanels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			var chanels = (IEnumerable)ModelChanels;
			// Maps each channel to its Parent; items of other types, and channels without a
			// parent, give null, which OfType drops. Distinct leaves one entry per group: channels
			// c1 and c2 under A and c3 under B give [A, B], in the order first seen. A new list is
			// built on each change, so the setter below raises the change every time.
			Groups = chanels?.Cast<object>()
				.Select(x => x is AnalogInfo ? ((AnalogInfo)x).Parent : x is DigitalInputInfo ? ((DigitalInputInfo)x).Parent : (object)(x as DigitalOutputInfo)?.Parent)
				.OfType<T>().Distinct().ToList();
		}

		protected RelayCommand _removeVirtualChanelCommand, _addNewVitualChanelCommand, _addNewGroupCommand, _removeAllGroupsCommand, _setDefaultGroupCommand;
		/// <summary>
		/// Created with the view model and emptied in Dispose.
		/// </summary>
		protected MappedValueCollection _mappedValuesList = new MappedValueCollection();
		public MappedValueCollection MappedtValuesList { get { return _mappedValuesList; } }

		/// <summary>
		/// Makes sure the lazy subscription below is attached only once, so WorkingRetoms change
		/// notices are not raised twice.
		/// </summary>
		private bool _workingRetomsSet = false;

		public IList<Retom> WorkingRetoms
		{
			get
			{

				// Subscribes on the first read that finds the model and its working list. Any
				// later change to that list is passed on as a WorkingRetoms property change.
				if(!_workingRetomsSet && _retominfomodel!=null && _retominfomodel.WorkingRetoms!=null && _retominfomodel.WorkingRetoms != null)
				{
					_workingRetomsSet = true;
					((INotifyCollectionChanged)_retominfomodel.WorkingRetoms).CollectionChanged += (sender, e) => { RaisePropertyChanged(() => WorkingRetoms); };
				}
				return _retominfomodel ==null ? null : _retominfomodel.WorkingRetoms;
			}
		}

		protected IList<T> _groups = null;
		public IList<T> Groups { get { return _groups; } private set { if (_groups != value) { _groups = value; RaisePropertyChanged("Groups"); } } }

		/// <summary>
		/// Puts the grid into edit mode as soon as a cell is selected. Template columns with no
		/// editing template are skipped, because they have no edit state to enter.
		/// </summary>
		public void DataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
		{
			if (e.AddedCells.Count == 0) return;
			DataGridCellInfo cell = e.AddedCells[0];
			if (cell.Column is DataGridTemplateColumn && (cell.Column as DataGridTemplateColumn).CellEditingTemplate == null) return;

			DataGrid dataGrid = sender as DataGrid;
			if (dataGrid == null) return;
			dataGrid.BeginEdit();
		}

		public void DataGrid_InitializingNewItem(object sender, InitializingNewItemEventArgs e)
		{

		}
		/// <summary>
		/// Each command is built on first read and then cached, so bindings all share one instance.
		/// </summary>
		public ICommand RemoveVirtualChanelCommand
		{
			get
			{
				if (_removeVirtualChanelCommand == null)
				{
					_removeVirtualChanelCommand = new RelayCommand(param => this.DoRemoveVirtualChanel(param), param => CanRemoveVirtualChanelCommand(param));
				}
				return _removeVirtualChanelCommand;
			}
		}
		/// <summary>
		/// Removes a group or a channel of kind T, depth first. Children that are of the same
		/// virtual type are removed recursively before the item itself. An argument of any other
		/// type fails the cast.
		/// </summary>
		public virtual void DoRemoveVirtualChanel(object parameter)
		{
			if (typeof(T) == typeof(VirtualDigitalOutputInfo))
			{
				VirtualDigitalOutputInfo vdo = (VirtualDigitalOutputInfo)parameter;
				// Runs backwards, because each recursive removal takes an entry out of this
				// collection and shifts the indices after it.
				for (int i = vdo.Count - 1; i >= 0; i--)
				{
					if (vdo[i] is VirtualDigitalOutputInfo) DoRemoveVirtualChanel(vdo[i]);
				}
				vdo.Clear();
				// If the parent is of the same virtual type, the item is a channel inside a group:
				// it leaves both the group and the model list, and that second removal rebuilds
				// Groups. Otherwise it is a top-level group and is taken only out of the current
				// Groups list.
				if (vdo.Parent != null && (vdo.Parent as VirtualDigitalOutputInfo) != null)
				{
					((VirtualDigitalOutputInfo)vdo.Parent).Remove(vdo);
					_retominfomodel.VirtualDigitalOutputs.Remove(vdo);
				}
				else
				{
					Groups.Remove((T)parameter);
				}
				vdo?.Dispose();
			}
			else if (typeof(T) == typeof(VirtualDigitalInputInfo))
			{
				VirtualDigitalInputInfo vdo = (VirtualDigitalInputInfo)parameter;
				for (int i = vdo.Count - 1; i >= 0; i--)
				{
					if (vdo[i] is VirtualDigitalInputInfo) DoRemoveVirtualChanel(vdo[i]);
				}
				vdo.Clear();
				if (vdo.Parent != null && (vdo.Parent as VirtualDigitalInputInfo) != null)
				{
					((VirtualDigitalInputInfo)vdo.Parent).Remove(vdo);
					_retominfomodel.VirtualDigitalInputs.Remove(vdo);
				}
				else
				{
					Groups.Remove((T)parameter);
				}
				vdo?.Dispose();
			}
			else if (typeof(T) == typeof(VirtualAnalogOutputInfo))
			{
				VirtualAnalogOutputInfo vaoi = (VirtualAnalogOutputInfo)parameter;
				for (int i = vaoi.Count - 1; i >= 0; i--)
				{
					if (vaoi[i] is VirtualAnalogOutputInfo) DoRemoveVirtualChanel(vaoi[i]);
				}
				vaoi.Clear();
				if (vaoi.Parent != null && (vaoi.Parent as VirtualAnalogOutputInfo) != null)
				{
					((VirtualAnalogOutputInfo)vaoi.Parent).Remove(vaoi);
					_retominfomodel.VirtualAnalogOutputChanels.Remove(vaoi);
				}
				else
				{
					Groups.Remove((T)parameter);
				}
				vaoi?.Dispose();

			}
			else if (typeof(T) == typeof(VirtualAnalogInputInfo))
			{
				VirtualAnalogInputInfo vaII = (VirtualAnalogInputInfo)parameter;
				for (int i = vaII.Count - 1; i >= 0; i--)
				{
					if (vaII[i] is VirtualAnalogInputInfo) DoRemoveVirtualChanel(vaII[i]);
				}
				if (vaII.Parent != null && (vaII.Parent as VirtualAnalogInputInfo) != null)
				{
					((VirtualAnalogInputInfo)vaII.Parent).Remove(vaII);
					_retominfomodel.VirtualAnalogInputChanels.Remove(vaII);
				}
				else
				{
					Groups.Remove((T)parameter);
				}
				vaII?.Dispose();
			}
		}

		/// <summary>
		/// Always allows removal.
		/// </summary>
		public bool CanRemoveVirtualChanelCommand(object parameter)
		{
			return true;
		}

		public ICommand AddNewGroupCommand
		{
			get
			{
				if (_addNewGroupCommand == null)
				{
					_addNewGroupCommand = new RelayCommand(param => this.DoAddnewGroup(param),
					param => this.CanAddNewGroup);
				}
				return _addNewGroupCommand;
			}
		}
		/// <summary>
		/// Creates a group named from a resource, or "New Group" if none is found, with one empty
		/// channel in it. Only the channel goes into the model list. The group then shows up in
		/// Groups because it is that channel's parent.
		/// </summary>
		public void DoAddnewGroup(object parameter)
		{
			// Novy virtual chanel mohe byt jeste bez virtualni skupiny, by byt, a pak na nej prijde. Pridam mu jeste virtualni skupinu, do jezi ma patrit.
			string name = "New Group";
			int index = 0;
			if (typeof(T) == typeof(VirtualDigitalOutputInfo))
			{
				if (Parent != null) name = (Parent as FrameworkElement)?.TryFindResource("DigitalOutputs_NewGroup_Name") as string ?? name;
				for (int i = 0; i < Groups.Count; i++)
				{
					// The comparison ignores case. A match bumps the suffix, and setting i to -1
					// restarts the scan at 0. With groups "New Group" and "new group 1", index
					// goes from 0 to 1 to 2, and the name ends up as "New Group 2".
					if (Groups[i].Name.ToLower() == (index == 0 ? name.ToLower() : name.ToLower() + " " + index.ToString()))
					{
						index++;
						i = -1;
					}
				}
				if (index > 0) name = name + " " + index.ToString();
				VirtualDigitalOutputInfo vdog = new VirtualDigitalOutputInfo() { Name = name };
				VirtualDigitalOutputInfo vdoc = new VirtualDigitalOutputInfo(_retominfomodel);
				// The channel must be in the group before it is added to the model list. Otherwise
				// the rebuild that the add triggers would see no parent and would leave the group
				// out.
				vdog.Add(vdoc);
				_retominfomodel.VirtualDigitalOutputs.Add(vdoc);
			}
			else if (typeof(T) == typeof(VirtualDigitalInputInfo))
			{
				if (Parent != null) name = (Parent as FrameworkElement)?.TryFindResource("DigitalInputs_NewGroup_Name") as string ?? name;
				for (int i = 0; i < Groups.Count; i++)
				{
					if (Groups[i].Name.ToLower() == (index == 0 ? name.ToLower() : name.ToLower() + " " + index.ToString()))
					{
						index++;
						i = -1;
					}
				}
				if (index > 0) name = name + " " + index.ToString();
				VirtualDigitalInputInfo vdig = new VirtualDigitalInputInfo(_retominfomodel) { Name = name };
				VirtualDigitalInputInfo vdic = new VirtualDigitalInputInfo(_retominfomodel);
				vdig.Add(vdic);
				_retominfomodel.VirtualDigitalInputs.Add(vdic);
			}
			else if (typeof(T) == typeof(VirtualAnalogOutputInfo))
			{
				if (Parent != null) name = (Parent as FrameworkElement)?.TryFindResource("AnalogOutputs_NewGroup_Name") as string ?? name;
				for (int i = 0; i < Groups.Count; i++)
				{
					if (Groups[i].Name.ToLower() == (index == 0 ? name.ToLower() : name.ToLower() + " " + index.ToString()))
					{
						index++;
						i = -1;
					}
				}
				if (index > 0) name = name + " " + index.ToString();
				VirtualAnalogOutputInfo vaog = new VirtualAnalogOutputInfo(_retominfomodel) { Name = name };
				// New analog channels start as 32-bit integers.
				VirtualAnalogOutputInfo vaoc = new VirtualAnalogOutputInfo(_retominfomodel)
				{
					Union = AnalogDataUnionEnum.Analog32bitInt
				};
				vaog.Add(vaoc);
				_retominfomodel.VirtualAnalogOutputChanels.Add(vaoc);
			}
			else if (typeof(T) == typeof(VirtualAnalogInputInfo))
			{
				if (Parent != null) name = (Parent as FrameworkElement)?.TryFindResource("AnalogInputs_NewGroup_Name") as string ?? name;
				for (int i = 0; i < Groups.Count; i++)
				{
					if (Groups[i].Name.ToLower() == (index == 0 ? name.ToLower() : name.ToLower() + " " + index.ToString()))
					{
						index++;
						i = -1;
					}
				}
				if (index > 0) name = name + " " + index.ToString();
				VirtualAnalogInputInfo vaig = new VirtualAnalogInputInfo() { Name = name };
				VirtualAnalogInputInfo vaic = new VirtualAnalogInputInfo()
				{
					Union = AnalogDataUnionEnum.Analog32bitInt
				};
				vaig.Add(vaic);
				_retominfomodel.VirtualAnalogInputChanels.Add(vaic);
			}
		}
		public bool CanAddNewGroup { get { return true; } }

		public ICommand RemoveAllGroupsCommand
		{
			get
			{
				if (_removeAllGroupsCommand == null)
				{
					_removeAllGroupsCommand = new RelayCommand(param => this.DoRemoveAllGroups(param),
					param => this.CanRemoveAllGroups);
				}
				return _removeAllGroupsCommand;
			}
		}
		/// <summary>
		/// Walks backwards, because each removal takes a group out of Groups or shortens the
		/// rebuilt list.
		/// </summary>
		public void DoRemoveAllGroups(object parameter)
		{

			for (int i = Groups.Count - 1; i >= 0; i--) DoRemoveVirtualChanel(Groups[i]);
		}
		/// <summary>
		/// Disabled while there is no model (Groups is null) or while there are no groups.
		/// </summary>
		public bool CanRemoveAllGroups { get { if (Groups == null) return false; return Groups.Count > 0; } }

		public ICommand AddNewVitualChanelCommand
		{
			get
			{
				if (_addNewVitualChanelCommand == null)
				{
					_addNewVitualChanelCommand = new RelayCommand(param => this.DoAddNewVitualChanel(param),
					param => this.CanAddNewVitualChanel);
				}
				return _addNewVitualChanelCommand;
			}
		}
		/// <summary>
		/// Adds one new channel to the group passed in, and also to the model list for its kind.
		/// The type must match exactly, so a subtype of a group type adds nothing. Each kind starts
		/// with its own settings.
		/// </summary>
		public void DoAddNewVitualChanel(object parameter)
		{
			if (parameter.GetType() == typeof(VirtualDigitalOutputInfo))
			{
				VirtualDigitalOutputInfo vdo = new VirtualDigitalOutputInfo()
				{
				};
				((VirtualDigitalOutputInfo)parameter).Add(vdo);
				_retominfomodel.VirtualDigitalOutputs.Add(vdo);
			}
			else if (parameter.GetType() == typeof(VirtualDigitalInputInfo))
			{
				// New digital input channels start with the Output channel type.
				VirtualDigitalInputInfo vdi = new VirtualDigitalInputInfo()
				{
					ChanelType = DigitalIOTypeEnum.Output
				};
				((VirtualDigitalInputInfo)parameter).Add(vdi);
				_retominfomodel.VirtualDigitalInputs.Add(vdi);
			}
			else if (parameter.GetType() == typeof(VirtualAnalogOutputInfo))
			{
				VirtualAnalogOutputInfo vaoi = new VirtualAnalogOutputInfo(_retominfomodel)
				{
					IsEnabled = null,
					VirtualType = VirtualTypeEnum.ExtractieEvent,
					Union = AnalogDataUnionEnum.Analog32bitInt,
				};
				((VirtualAnalogOutputInfo)parameter).Add(vaoi);
				_retominfomodel.VirtualAnalogOutputChanels.Add(vaoi);
			}
			else if (parameter.GetType() == typeof(VirtualAnalogInputInfo))
			{
				// New analog input channels start as 32-bit floats, with an Output source type.
				VirtualAnalogInputInfo vai = new VirtualAnalogInputInfo()
				{
					VirtualType = VirtualTypeEnum.ExtractieEvent,
					Union = AnalogDataUnionEnum.Analog32bitFlot,
					SourceType = SourceTypeEnum.Output
				};
				((VirtualAnalogInputInfo)parameter).Add(vai);
				_retominfomodel.VirtualAnalogInputChanels.Add(vai);
			}
		}
		public bool CanAddNewVitualChanel { get { return true; } }

		public ICommand DefaultGroupCommand
		{
			get
			{
				if (_setDefaultGroupCommand == null)
				{
					_setDefaultGroupCommand = new RelayCommand(param => this.DoSetDefaultGroup(param),
					param => this.CanSetDefaultGroup);
				}
				return _setDefaultGroupCommand;
			}
		}
		/// <summary>
		/// Removes every group of kind T, then asks each working Retom to rebuild the defaults for
		/// that kind in the current model. The removal runs first so the defaults replace the
		/// existing groups.
		/// </summary>
		public void DoSetDefaultGroup(object parameter)
		{
			DoRemoveAllGroups(null);
			foreach (Retom retom in WorkingRetoms)
			{
				if (typeof(T) == typeof(VirtualDigitalOutputInfo))
					retom.ResetVirtualDigitalOutputsToDefault(InfoModel);
				else if (typeof(T) == typeof(VirtualDigitalInputInfo))
					retom.ResetVirtualDigitalInputsToDefault(InfoModel);
				else if (typeof(T) == typeof(VirtualAnalogOutputInfo))
					retom.ResetVirtualAnalogOutputsToDefault(InfoModel, true);
				else if (typeof(T) == typeof(VirtualAnalogInputInfo))
					retom.ResetVirtualAnalogInputsToDefault(InfoModel);
			}
		}
		public bool CanSetDefaultGroup { get { return true; } }

		/// <summary>
		/// Empties the mapped value collection, then hands disposal on to the base class.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			_mappedValuesList.Clear();
			base.Dispose(disposing);
		}
	}
}
