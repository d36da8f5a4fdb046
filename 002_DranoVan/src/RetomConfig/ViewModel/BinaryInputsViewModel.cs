/*
 * Shows the virtual binary inputs of the loaded configuration model and lets the user group or
 * ungroup the binary inputs of several working devices. The InfoModel setter subscribes to the
 * model's change notifications, so the grouping flag always shows the value held by the model. The
 * command reads that flag when it runs, so the flag must already hold the wanted state. When the
 * flag is set, each non-master input is moved under the master's virtual input with the same index
 * and type; when it is cleared, the other devices are reset to their defaults. The combo box
 * handler switches off every active trigger that lies outside the chosen virtual input.
 */
using CalvaZa.NotifyPropertyChanged;
using RetDriver.Info;
using RetDriver.Info.Enums;
using RetDriver.Info.Extensions;
using DranoVan.Windows.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace DranoVan.RetomConfig.ViewModel
{
    #region BinaryInputsViewModel
    public class BinaryInputsViewModel : ChanelsBaseViewModel<VirtualDigitalInputInfo>
    {
        /// <summary>
        /// The grouping flag of the model is followed, so a loaded configuration shows its own.
        /// </summary>
        public override RetDriver.Info.Base.IInfo InfoModel
        {
            get => base.InfoModel;
            set
            {
                // Detaches from the previous model first, so a replaced model stops raising
                // updates here.
                if (base.InfoModel is INotifyPropertyChanged old) old.PropertyChanged -= RetomInfoModel_PropertyChanged;
                base.InfoModel = value;
                if (value is INotifyPropertyChanged model) model.PropertyChanged += RetomInfoModel_PropertyChanged;
            }
        }


        /// <summary>
        /// Without a model an empty collection is returned, so bindings get a list instead of null.
        /// </summary>
        public IList<DigitalInputInfo> Items
        { get { return _retominfomodel == null ? CalvaZa.NotifyPropertyChanged.NotifyObservableCollection<DigitalInputInfo>.Empty() : _retominfomodel.VirtualDigitalInputs; } }


        public bool IsGroupDigitalInputs
        {
            get
            { return _retominfomodel != null ? _retominfomodel.IsGroupDigitalInputs : false; }
            set
            {
                if (IsGroupDigitalInputs != value)
                {
                    // Without a model the value is dropped and no change is raised.
                    if (_retominfomodel != null)
                {
                        _retominfomodel.IsGroupDigitalInputs = value;
                        RaisePropertyChanged("IsGroupDigitalInputs");
                    }
                }
            }
        }

        private RelayCommand _isGroupBinaryInputsCommand = null;
        /// <summary>
        /// Gets the command that applies the grouping of binary inputs.
        /// </summary>
        public ICommand IsGroupBinaryInputsCommand
        {
            get
            {
                if (_isGroupBinaryInputsCommand == null)
                {
                    // Created once on first access and reused afterwards; the command parameter is
                    // ignored.
                    _isGroupBinaryInputsCommand = new RelayCommand(param => this.IsGroupBinaryInputsChange());
                }
                return _isGroupBinaryInputsCommand;
            }
        }


        private void IsGroupBinaryInputsChange()
        {
            if (_retominfomodel.WorkingRetoms.Count < 1)
                return;

            Retom master = null;

            // The sync master is used only when a sync running mode is set and a master exists;
            // otherwise the first working device acts as master.
            if (_retominfomodel.RetomSyncRunningMode != RetomSyncRunningModeEnum.Invalid && _retominfomodel.Master != null)
                master = _retominfomodel.Master;
        else
                master = _retominfomodel.WorkingRetoms.First();

            if (IsGroupDigitalInputs)
        {
                // Grouping needs at least two devices, because the master alone has nothing to
                // merge.
                if (_retominfomodel.WorkingRetoms.Count < 2)
                    return;

                var retoms = _retominfomodel.WorkingRetoms.Where(x => !x.GUID.Equals(master.GUID));
                foreach (var retom in retoms)
            {
                    foreach (var chanel in retom.RetomDigitalInputs)
                {
                        var masters = master.RetomDigitalInputs.Where(x => x.Index == chanel.Index && x.ChanelType == chanel.ChanelType);

                        // A channel moves only when exactly one master channel matches; with no
                        // match or several matches it stays where it is. For example, input 3 of a
                        // second device joins the virtual input that holds master input 3 of the
                        // same type.
                        if (masters.Count() == 1)
                    {
                            var masterChanel = masters.First();
                            // перемещаем в masterChanel virtual
                            if (masterChanel.Parent != null)
                        {
                                // удаляем из текущего 
                                if (chanel.Parent != null)
                            {
                                    var tempP = chanel.Parent;
                                    chanel.Parent.Remove(chanel);

                                    // A virtual input left with no members by the removal is
                                    // handled by DeleteZerro.
                                    if (tempP.Count == 0)
                                        tempP.DeleteZerro();
                                }

                                // переносим в соотсветствующий virtual
                                masterChanel.Parent.Add(chanel);
                            }
                        }
                }
            }

                // ToArray takes a snapshot, so removing virtual inputs emptied by the moves does
                // not disturb the enumeration.
                foreach (var virtualInputInfo in _retominfomodel.VirtualDigitalInputs.Where(x => x.Count == 0).ToArray())
                _retominfomodel.VirtualDigitalInputs.Remove(virtualInputInfo);
            }
        else
            {
                // On ungrouping the master keeps its inputs, and every other device rebuilds its
                // default virtual inputs.
                var other = _retominfomodel.WorkingRetoms.Where(x => !x.GUID.Equals(master.GUID));
                foreach (Retom retom in other)
                {
                    retom.ResetVirtualDigitalInputsToDefault(_retominfomodel);
                }
            }
        }

        #region Обработчики событий

        public void ComboBox_SelectionChanged(Object sender, SelectionChangedEventArgs e)
            {
            // Does nothing in the designer, where there is no live model.
            if (IsInDesignMode)
                return;

            var comboBox = sender as ComboBox;

            if (comboBox == null || comboBox.Tag == null)
                return;

            var parent = comboBox.Tag as VirtualDigitalInputInfo;

            if (parent == null)
                return;

            // A virtual input whose trigger is Off turns nothing else off.
            if (parent.Trigger == RetDriver.Info.Base.InputTriggerEnum.Off)
                return;

            foreach (var retom in WorkingRetoms)
            {
                var retomInputs = retom.RetomDigitalInputs.Where(p => p.Trigger != RetDriver.Info.Base.InputTriggerEnum.Off);
                if (retomInputs != null && retomInputs.Count() > 0)
                {
                    foreach (var input in retomInputs)
                    {
                        // An input that is not a member of the chosen virtual input is switched
                        // Off. For example, if inputs A and B are grouped and C on another device
                        // is active, only C is turned off.
                        if (parent.Where(p => p.GUID == input.GUID).Count() == 0)
                        {
                            input.Trigger = RetDriver.Info.Base.InputTriggerEnum.Off;
                        }
            }
        }
            }
        }

        private void RetomInfoModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only grouping flag changes are passed on, so the bound view refreshes when the model
            // changes the flag itself.
            if (e.PropertyName.Equals("IsGroupDigitalInputs"))
            {
                RaisePropertyChanged(() => IsGroupDigitalInputs);
            }
        }

        #endregion
    }

    #endregion
}
