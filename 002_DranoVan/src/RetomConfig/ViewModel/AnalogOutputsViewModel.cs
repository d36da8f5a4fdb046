/*
 * Edits the analog output channels of a loaded model through bindable commands. Three value
 * commands set a channel's Max, Min or Ratio on the channel alone, on the same-source members of
 * its group, or on every same-source output in Items. Each of these has a CanExecute check that
 * keeps limits inside the hard range, with epsilon tolerance. Two more commands rename a channel
 * from its source, phase and children, and make a set of channels share one system oscillator
 * while pruning the parent's oscillator list. Assigning InfoModel moves the event subscriptions to
 * the new model so Items notifications follow it. ValueItemStruct carries the command parameters,
 * and AsyncDataProvider wraps a collection as read-only.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Linq;
using System.Collections.ObjectModel;
using DranoVan.Windows.Base;
using CalvaZa.NotifyPropertyChanged;
using RetDriver.Info;
using RetDriver.Info.Base;
using DranoVan.RetomConfig.Converters.AnalogOutputsConverters;
using RetDriver.Info.ViewModel;
using CalvaZa.Tools;

namespace DranoVan.RetomConfig.ViewModel
{
    /// <summary>
    /// Exposes the model's analog outputs to the UI and edits them through commands; Items reads
    /// the inherited _retominfomodel field.
    /// </summary>
    internal class AnalogOutputsViewModel : ChanelsBaseViewModel<VirtualAnalogOutputInfo>
    {
        #region ICommand Properties /// Команды

        private RelayCommand _setValueCommand = null;
        public ICommand SetValueCommand
        {
            get
            {
                // Commands are built on first access and then reused, so every binding gets the
                // same instance; the hard cast lets a null parameter through, which the Do and Can
                // methods answer by doing nothing or returning false.
                if (_setValueCommand == null)
                    _setValueCommand = new RelayCommand((param) => DoSetValueCommand((ValueItemStruct)param), (param) => CanSetValueCommand((ValueItemStruct)param));                    
                return _setValueCommand;
            }
        }

        private RelayCommand _setValueToGroupCommand = null;
        public ICommand SetValueToGroupCommand
        {
            get
            {
                if (_setValueToGroupCommand == null)
                    _setValueToGroupCommand = new RelayCommand((param) => DoValueToGroupCommand((ValueItemStruct)param), (param) => CanValueToGroupCommand((ValueItemStruct)param));
                return _setValueToGroupCommand;
            }
        }

        private RelayCommand _setValueToAllCommand = null;
        public ICommand SetValueToAllCommand
        {
            get
            {
                if (_setValueToAllCommand == null)
                    _setValueToAllCommand = new RelayCommand((param) => DoSetValueToAllCommand((ValueItemStruct)param), (param) => CanSetValueToAllCommand((ValueItemStruct)param));
                return _setValueToAllCommand;
            }
        }

        private RelayCommand _changeSystemOscillatorComand = null;
        /// <summary>
        /// Проверка наличия одинаковых генераторов в подчинённых элементах и вывод списка генератиров в родительский элемент
        /// </summary>
        public ICommand ChangeSystemOscillatorCommand
        {
            get
            {
                if (_changeSystemOscillatorComand == null)
                {
                    // No CanExecute predicate is supplied; DoChangeSystemOscillator filters the
                    // untyped parameter itself.
                    _changeSystemOscillatorComand = new RelayCommand((param) => DoChangeSystemOscillator(param));
                }
                return _changeSystemOscillatorComand;
            }
        }
        private RelayCommand _phaseTypeChangeCommand = null;
        public ICommand PhaseTypeChangeCommand
        {
            get
            {

                if (_phaseTypeChangeCommand == null)
                    _phaseTypeChangeCommand = new RelayCommand((param) => DoChangePhaseTypeCommand(param));
                return _phaseTypeChangeCommand;
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Items follows the model's analog outputs and their changes.
        /// </summary>
        public override IInfo InfoModel
        {
            get => base.InfoModel;
            set
            {
                // Detach from the previous model before replacing it, otherwise the old model
                // would keep raising Items notifications on this view model after a switch.
                if (base.InfoModel is InfoBase old)
                {
                    old.InfoChangeEvent -= AnalogOutputsViewModel_InfoChangeEvent;
                    old.VirtualAnalogOutputChanels.CollectionChanged -= AnalogOutputsViewModel_CollectionChanged;
                }
                base.InfoModel = value;
                // Only an InfoBase model gets wired; any other IInfo leaves the view model without
                // change notifications.
                if (value is InfoBase model)
                {
                    model.InfoChangeEvent += AnalogOutputsViewModel_InfoChangeEvent;
                    model.VirtualAnalogOutputChanels.CollectionChanged += AnalogOutputsViewModel_CollectionChanged;
                }
            }
        }

        #endregion

        void AnalogOutputsViewModel_InfoChangeEvent(object sender, RetDriver.Info.Base.InfoEventArgs e)
        {

            // Other change kinds are ignored, so only analog-output changes refresh bindings to
            // Items.
            if (e.InfoChangeType == RetDriver.Info.Base.InfoChangeEventEnum.AnalogOutputChanged)
                RaisePropertyChanged(() => Items);
        }

        void AnalogOutputsViewModel_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove or reset of the virtual analog outputs re-raises Items as a whole
            // instead of forwarding the individual change.
            RaisePropertyChanged(() => Items);
        }

        /// <summary> Коллекция аналоговых сигналов </summary>
        public IEnumerable<AnalogOutputInfo> Items
        {
            get
            {
                // With no model loaded, bindings get an empty collection rather than null.
                return _retominfomodel == null ? NotifyObservableCollection<AnalogOutputInfo>.Empty() : _retominfomodel.VirtualAnalogOutputChanels;
            }
        }

        private void DoChangeSystemOscillator(object parameter)
        {
            // Anything but the converter's VirtualChanelsRetomStruct is ignored.
            if (!(parameter is Converters.AnalogOutputsConverters.VirtualChanelsToRetomListConverter.VirtualChanelsRetomStruct))
                return;
            Converters.AnalogOutputsConverters.VirtualChanelsToRetomListConverter.VirtualChanelsRetomStruct str =
                       (Converters.AnalogOutputsConverters.VirtualChanelsToRetomListConverter.VirtualChanelsRetomStruct)parameter;
            // list is a lazy query, so Count, First, the foreach and the Any below each
            // re-enumerate str.Chanels and see the oscillators as they are being reassigned.
            var list = str.Chanels.Where(x => x is AnalogOutputInfo).Select(x => (AnalogOutputInfo)x);
            if (list.Count() > 0)
            {
                // The first channel's oscillator becomes the common one for every channel in the
                // set; an empty set changes nothing.
                SystemOscillator sys = list.First().SystemOscillator;
                foreach (AnalogOutputInfo info in list)
                {
                    info.SystemOscillator = sys;
                    var vanalog = info.Parent;
                    if (vanalog != null)
                    {
                        if (!vanalog.SystemOscillatorList.Contains(sys))
                            vanalog.SystemOscillatorList.Add(sys);

                        // Usage is checked only against channels in this set, and channels not yet
                        // reached by the loop still hold their old oscillator. Example: A uses O1
                        // and B uses O2, so sys is O1; on A's pass O2 survives because B still
                        // uses it, and on B's pass B now has O1, so O2 is removed from the
                        // parent's list.
                        var unusefuls = vanalog.SystemOscillatorList.Where(x =>
                                                 x != null && !x.Equals(sys) && !list.Any(p => p != null && p.SystemOscillator != null && p.SystemOscillator.Equals(x))).ToList();
                        if (unusefuls.Count > 0)
                        {
                            foreach (SystemOscillator l in unusefuls)
                            {
                                vanalog.SystemOscillatorList.Remove(l);
                            }
                        }
                    }
                }
            }

        }

        private void DoChangePhaseTypeCommand(object param)
        {
            AnalogOutputInfo info = param as AnalogOutputInfo;
            if (info == null)
                return;
            // A single child whose default type equals the chosen type, or whose default's numeric
            // value is the chosen type's value plus 4, keeps that child's name instead of a
            // generated one.
            if (info.Count == 1 && (info[0].ChanelTypeDefault == info.ChanelType || (int)info[0].ChanelTypeDefault == (int)info.ChanelType + 4))
            {
                info.Name = info[0].Name;
                return;
            }
            string name = "";
            switch (info.SourceType)
            {
                case SourceTypeEnum.None:
                    return;
                case SourceTypeEnum.Current:
                    name += "I";
                    break;
                case SourceTypeEnum.Voltage:
                    name += "U";
                    break;
            }

            // Phase types other than these five add no suffix.
            switch (info.ChanelType)
            {
                case AnalogChanelIDEnum.Dc:
                    name += "dc";
                    break;
                case AnalogChanelIDEnum.A:
                    name += "a";
                    break;
                case AnalogChanelIDEnum.B:
                    name += "b";
                    break;
                case AnalogChanelIDEnum.C:
                    name += "c";
                    break;
                case AnalogChanelIDEnum.N:
                    name += "n";
                    break;
            }
            // Child names are appended in parentheses, separated by semicolons. Example: Current,
            // phase A and children X1 and X2 give "Ia(X1;X2)", while a channel without children
            // gives just "Ia".
            if (info.Count > 0)
            {
                name += "(";
                foreach (IAnalogInfo ch in info)
                {
                    name += ch.Name;
                    // The separator is skipped only after the element that is the same object as
                    // the last child.
                    if (info.Last() != ch)
                    {
                        name += ";";
                    }
                }
                name += ")";
            }
            info.Name = name;
        }

        #region private_functions
        private void DoSetValueCommand(ValueItemStruct parameter) ///Единичная уставка предела
        {
            if (parameter == null)
                return;

            // No range check happens here; CanSetValueCommand, the command's CanExecute predicate,
            // rejects out-of-range limits first. Ratio is written only for VirtualAnalogData, and
            // other value types do nothing.
            switch (parameter.ValueType)
            {
                case ValueTypeEnum.Maximum:
                    parameter.AnalogData.Max = parameter.Value;
                    break;
                case ValueTypeEnum.Minimum:
                    parameter.AnalogData.Min = parameter.Value;
                    break;
                case ValueTypeEnum.Ratio:
                    if (parameter.AnalogData is VirtualAnalogData)
                        ((VirtualAnalogData)parameter.AnalogData).Ratio = parameter.Value;
                    break;
                default:
                    break;
            }
        }

        private bool CanSetValueCommand(ValueItemStruct parameter) /// возможна ли уставка предела
        {
            if (parameter == null)
                return false;

            // Only Max and Min on VirtualAnalogData are range-checked; Ratio, other value types,
            // and non-virtual or null AnalogData pass. Epsilon gives tolerance at both ends: with
            // HardMax 10, a value above 10 by less than epsilon is still accepted.
            if ((parameter.ValueType == ValueTypeEnum.Maximum || parameter.ValueType == ValueTypeEnum.Minimum)
                   && parameter.AnalogData is VirtualAnalogData)
            {
                if ((parameter.Value - (((VirtualAnalogData)parameter.AnalogData).HardMax) > CalvaZa.Tools.GlobalConstants.epsilon)
                || (parameter.Value - (((VirtualAnalogData)parameter.AnalogData).HardMin) < -CalvaZa.Tools.GlobalConstants.epsilon))
                    return false;
            }
            return true;
        }

        private void DoValueToGroupCommand(ValueItemStruct parameter) /// Установить значение всей группе
        {
            if (parameter == null)
                return;
            // Only virtual data has a group to copy to.
            if (!(parameter.AnalogData is VirtualAnalogData))
                return;

            // The group is the parent of the VirtualAnalogOutputInfo that owns the data; without
            // both parent levels nothing happens.
            if (parameter.AnalogData.Parent != null && parameter.AnalogData.Parent is VirtualAnalogOutputInfo && ((VirtualAnalogOutputInfo)parameter.AnalogData.Parent).Parent != null)
            {
                // Only group members with the same source type as the owning channel are updated.
                var list = ((VirtualAnalogOutputInfo)parameter.AnalogData.Parent).Parent.Where(x => x.SourceType == parameter.AnalogData.Parent.SourceType);
                foreach (var analog in list)
                {
                    switch (parameter.ValueType)
                    {
                        case ValueTypeEnum.Maximum:
                            // Copies the limit already stored in AnalogData, not parameter.Value,
                            // so the group gets whatever the edited channel holds at that moment.
                            analog.Magnitude.Max = parameter.AnalogData.Max;
                            break;
                        case ValueTypeEnum.Minimum:
                            analog.Magnitude.Min = parameter.AnalogData.Min;
                            break;
                        case ValueTypeEnum.Ratio:
                            // Ratio is copied only between VirtualAnalogData instances; other
                            // magnitudes keep their ratio.
                            if (parameter.AnalogData is VirtualAnalogData && analog.Magnitude is VirtualAnalogData)
                                ((VirtualAnalogData)analog.Magnitude).Ratio = ((VirtualAnalogData)parameter.AnalogData).Ratio;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        private bool CanValueToGroupCommand(ValueItemStruct parameter) /// возможна ли уставка для группы
        {
            if (parameter == null)
                return false;

            // The new value is first checked against the edited channel's own hard range, as in
            // CanSetValueCommand.
            if ((parameter.ValueType == ValueTypeEnum.Maximum || parameter.ValueType == ValueTypeEnum.Minimum)
                   && parameter.AnalogData is VirtualAnalogData)
            {
                if ((parameter.Value - (((VirtualAnalogData)parameter.AnalogData).HardMax) > CalvaZa.Tools.GlobalConstants.epsilon)
                || (parameter.Value - (((VirtualAnalogData)parameter.AnalogData).HardMin) < -CalvaZa.Tools.GlobalConstants.epsilon))
                    return false;
            }

            if (parameter.AnalogData == null)
                return false;

            double value = parameter.Value;

            // For Max and Min, the value checked against the group is the channel's current limit,
            // matching what DoValueToGroupCommand copies; Ratio is always allowed, and other types
            // check parameter.Value.
            switch (parameter.ValueType)
            {
                case ValueTypeEnum.Maximum:
                    if (parameter.AnalogData != null)
                        value = parameter.AnalogData.Max;
                    break;
                case ValueTypeEnum.Minimum:
                    if (parameter.AnalogData != null)
                        value = parameter.AnalogData.Min;
                    break;
                case ValueTypeEnum.Ratio:
                    return true;
                default:
                    break;
            }
            // The command is disabled when any same-source group member with VirtualAnalogData
            // would get the value outside its own hard range. For example, a current Max of 8 and
            // a sibling with HardMax 5 disables it. Members with other magnitude types are not
            // checked.
            if (parameter.AnalogData.Parent is VirtualAnalogOutputInfo && ((VirtualAnalogOutputInfo)parameter.AnalogData.Parent).Parent != null)
            {
                var list = ((VirtualAnalogOutputInfo)parameter.AnalogData.Parent).Parent.Where(x => x.SourceType == parameter.AnalogData.Parent.SourceType);
                if (list.Any(x => x.Magnitude is VirtualAnalogData &&
                     ((value - ((VirtualAnalogData)x.Magnitude).HardMax) > CalvaZa.Tools.GlobalConstants.epsilon
                       || (value - ((VirtualAnalogData)x.Magnitude).HardMin) < -CalvaZa.Tools.GlobalConstants.epsilon)))
                    return false;
            }
            return true;
        }

        private void DoSetValueToAllCommand(ValueItemStruct parameter) /// Установить значение всем аналоговым компонентам
        {
            if (parameter == null)
                return;
            if (!(parameter.AnalogData is VirtualAnalogData))
                return;
            // The group parent is still required even though the targets are drawn from Items, so
            // a channel without a group cannot push its value to all.
            if (parameter.AnalogData.Parent != null && parameter.AnalogData.Parent is VirtualAnalogOutputInfo && ((VirtualAnalogOutputInfo)parameter.AnalogData.Parent).Parent != null)
            {
                // Targets every analog output in the model with the same source type, not only the
                // channel's group.
                var list = Items.Where(x => x.SourceType == parameter.AnalogData.Parent.SourceType);
                foreach (var analog in list)
                {
                    switch (parameter.ValueType)
                    {
                        case ValueTypeEnum.Maximum:
                            analog.Magnitude.Max = parameter.AnalogData.Max;
                            break;
                        case ValueTypeEnum.Minimum:
                            analog.Magnitude.Min = parameter.AnalogData.Min;
                            break;
                        case ValueTypeEnum.Ratio:
                            if (parameter.AnalogData is VirtualAnalogData && analog.Magnitude is VirtualAnalogData)
                                ((VirtualAnalogData)analog.Magnitude).Ratio = ((VirtualAnalogData)parameter.AnalogData).Ratio;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        private bool CanSetValueToAllCommand(ValueItemStruct parameter) /// возможна ли уставка для всех аналоговых компонент
        {
            if (parameter == null)
                return false;
            // Same own-range check as the single-value command.
            if ((parameter.ValueType == ValueTypeEnum.Maximum || parameter.ValueType == ValueTypeEnum.Minimum)
                   && parameter.AnalogData is VirtualAnalogData)
            {
                if ((parameter.Value - (((VirtualAnalogData)parameter.AnalogData).HardMax) > CalvaZa.Tools.GlobalConstants.epsilon)
                || (parameter.Value - (((VirtualAnalogData)parameter.AnalogData).HardMin) < -CalvaZa.Tools.GlobalConstants.epsilon))
                    return false;
            }

            if (parameter.AnalogData == null)
                return false;

            double value = parameter.Value;

            // As with the group command, Max and Min test the channel's current limit, and Ratio
            // is always allowed.
            switch (parameter.ValueType)
            {
                case ValueTypeEnum.Maximum:
                    value = parameter.AnalogData.Max;
                    break;
                case ValueTypeEnum.Minimum:
                    value = parameter.AnalogData.Min;
                    break;
                case ValueTypeEnum.Ratio:
                    return true;
                default:
                    break;
            }
            // Every same-source output in Items with VirtualAnalogData must accept the value
            // within epsilon of its hard range, otherwise the command is disabled.
            if (Items != null && parameter.AnalogData.Parent != null)
            {
                var list = Items.Where(x => x.SourceType == parameter.AnalogData.Parent.SourceType);
                if (list.Any(x => x.Magnitude is VirtualAnalogData &&
                     ((value - ((VirtualAnalogData)x.Magnitude).HardMax) > CalvaZa.Tools.GlobalConstants.epsilon
                       || (value - ((VirtualAnalogData)x.Magnitude).HardMin) < -CalvaZa.Tools.GlobalConstants.epsilon)))
                    return false;
            }
            return true;
        }
        #endregion

    }

    /// <summary>
    /// Parameter for the three value commands: which limit to set, the data it belongs to and the
    /// new value. Because it is a class it can arrive as null, which each command checks.
    /// </summary>
    public class ValueItemStruct
    {
        public ValueTypeEnum ValueType { get; set; }
        public AnalogData AnalogData { get; set; }
        public double Value { get; set; }
    }


    public static class AsyncDataProvider
    {
        private const int _DefaultDelayTime = 100;

        /// <summary>
        /// The shorter overloads fill in the default delay and a null parameter.
        /// </summary>
        public static ReadOnlyObservableCollection<VirtualAnalogOutputInfo> GetItems()
        {
            return GetItems(_DefaultDelayTime, null);
        }

        public static ReadOnlyObservableCollection<VirtualAnalogOutputInfo> GetItems(object param)
        {
            return GetItems(_DefaultDelayTime, param);
        }

        /// <summary>
        /// Wraps param in a read-only view when it is an ObservableCollection of
        /// VirtualAnalogOutputInfo, otherwise wraps a new empty collection; the wrapper reflects
        /// later changes to the wrapped collection and raises their change notifications.
        /// </summary>
        public static ReadOnlyObservableCollection<VirtualAnalogOutputInfo> GetItems(int delayTime, object param)
        {
            ObservableCollection<VirtualAnalogOutputInfo> outputInfos = null;
            if (param != null && param is ObservableCollection<VirtualAnalogOutputInfo>)
                outputInfos = (ObservableCollection<VirtualAnalogOutputInfo>)param;
            return new ReadOnlyObservableCollection<VirtualAnalogOutputInfo>(outputInfos ?? new ObservableCollection<VirtualAnalogOutputInfo>());
        }
    }
}
