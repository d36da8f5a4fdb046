/*
 * A toggle-button behavior for analog outputs that adds a Retom output channel to a virtual
 * channel when checked and removes it when unchecked. It disables the button when the source types
 * or the device's grouping forbid the link. InitDataContext reads a pair or a triple from the data
 * context, sets the check state and enablement, and hooks the virtual channel's events. It runs on
 * attach, on data-context changes and on the static Retom grouping events, which are marshalled to
 * the UI thread. Collection changes keep the check state in step and then run the optional
 * ChangeNameCommand. The first channel added sets the virtual channel's source type, and emptying
 * the channel resets it to None.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using RetDriver.Info;
using RetDriver.Info.Base;
using RetDriver.Info.Extensions;
using RetDriver.Info.ViewModel;
using DranoVan.RetomConfig.Converters.BinaryInputsConverters;
using DranoVan.Windows.Base;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;
using RetDriver.Info.Enums;

namespace DranoVan.RetomConfig.Base.AnalogOutputsBase
{
    public class IsAnalogOutputCheckedCommandBehavior : Behavior<ToggleButton>
    {
        private readonly RelayCommand _command = null;
        private static readonly IsCheckedConverter _converter = new IsCheckedConverter();

        private AnalogInfo _virtualAnalogChanel = null;
        private AnalogInfo _retomAnalogChanel = null;
        /// <summary>
        /// Optional flag from the third tuple item. Null means enabled; false disables the button
        /// and makes channels added through it disabled.
        /// </summary>
        private bool? _isEnabled = null;

        /// <summary>
        /// DoCommand and VirtualAnalogChanel_CollectionChanged read this from the behavior itself,
        /// so it has to be set on the behavior, not on the button.
        /// </summary>
        public static readonly DependencyProperty ChangeNameCommandProperty = DependencyProperty.RegisterAttached("ChangeNameCommand", typeof(ICommand), typeof(IsAnalogOutputCheckedCommandBehavior),
            new UIPropertyMetadata(null));

        public static void SetChangeNameCommand(DependencyObject obj, object value)
        {
            obj.SetValue(ChangeNameCommandProperty, value);
        }

        public static ICommand GetChangeNameCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(ChangeNameCommandProperty);
        }

        public IsAnalogOutputCheckedCommandBehavior()
        {
            _command = new RelayCommand(param => this.DoCommand(param));
        }

        private void OnCurrentGroupChanged(object s, RetomAnalogGroupingEventArg e)
        {
            RetomAnalogGroupingExtension_CurrentGroupChangedEvent(e);
        }

        private void OnVoltageGroupChanged(object s, RetomAnalogGroupingEventArg e)
        {
            RetomAnalogGroupingExtension_VoltageGroupChangedEvent(e);
        }

        private void RetomAnalogGroupingExtension_CurrentGroupChangedEvent(RetomAnalogGroupingEventArg e)
        {
            // Invoke blocks the raising thread until InitDataContext has run on the dispatcher
            // thread, which owns the button. The null check skips the refresh once the behavior is
            // detached.
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                if (this.AssociatedObject != null)
                    InitDataContext(this.AssociatedObject.DataContext);
            }));
        }

        private void RetomAnalogGroupingExtension_VoltageGroupChangedEvent(RetomAnalogGroupingEventArg e)
        {
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                if (this.AssociatedObject != null)
                    InitDataContext(this.AssociatedObject.DataContext);
            }));
        }

        protected override void OnAttached()
        {
            this.AssociatedObject.Command = _command;

            this.AssociatedObject.DataContextChanged += (sender, e) =>
            {
                InitDataContext(e.NewValue);
            };

            InitDataContext(this.AssociatedObject.DataContext);

            base.OnAttached();
            AssociatedObject.DataContextChanged += AssociatedObjectOnDataContextChanged;

            // Any grouping change re-reads the data context while this behavior is attached.
            RetomAnalogGroupingExtension.CurrentGroupChangedEvent += OnCurrentGroupChanged;
            RetomAnalogGroupingExtension.VoltageGroupChangedEvent += OnVoltageGroupChanged;
        }

        private void AssociatedObjectOnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.AssociatedObject_DataContextChanged(e);
        }

        private void AssociatedObject_DataContextChanged(DependencyPropertyChangedEventArgs e)
        {
            this.InitDataContext(e.NewValue);
        }

        /// <summary>
        /// Unhooks the static events, which would otherwise keep this behavior and its button
        /// reachable and refreshing after detach.
        /// </summary>
        protected override void OnDetaching()
        {
            AssociatedObject.DataContextChanged -= AssociatedObjectOnDataContextChanged;
            RetomAnalogGroupingExtension.CurrentGroupChangedEvent -= OnCurrentGroupChanged;
            RetomAnalogGroupingExtension.VoltageGroupChangedEvent -= OnVoltageGroupChanged;
        }

        private void InitDataContext(object value)
        {
            // A pair leaves _isEnabled as an earlier triple set it, or null if no triple was seen.
            if (value is Tuple<object, object> tuple)
            {
                _virtualAnalogChanel = tuple.Item1 as AnalogInfo;
                _retomAnalogChanel = tuple.Item2 as AnalogInfo;
            }
            else if (value is Tuple<object, object, object> triple)
            {
                _virtualAnalogChanel = triple.Item1 as AnalogInfo;
                _retomAnalogChanel = triple.Item2 as AnalogInfo;
                // The bool? cast accepts null or a boxed bool; any other type throws.
                _isEnabled = (bool?)triple.Item3;
            }
            else
            {
                _virtualAnalogChanel = null;
                _retomAnalogChanel = null;
                return;
            }

            if (_virtualAnalogChanel != null && _retomAnalogChanel != null)
            {
                // The grouping comes from the channel's device for the channel's own source type.
                // A channel with no device, or with another source type, stays at None.
                DefaultVirtualOutputConfigEnum groupingDefinition = DefaultVirtualOutputConfigEnum.None;

                if (_retomAnalogChanel.ParentRetom != null && _retomAnalogChanel.SourceType == SourceTypeEnum.Current)
                    groupingDefinition = _retomAnalogChanel.ParentRetom.CurrentOutputsGrouping;

                if (_retomAnalogChanel.ParentRetom != null && _retomAnalogChanel.SourceType == SourceTypeEnum.Voltage)
                    groupingDefinition = _retomAnalogChanel.ParentRetom.VoltageOutputsGrouping;

                // Parent is matched by GUID, so a distinct instance with the same GUID still
                // counts as the parent.
                this.AssociatedObject.IsChecked = _retomAnalogChanel.Parent != null &&
                                                  _virtualAnalogChanel.GUID.Equals(_retomAnalogChanel.Parent.GUID);

                _virtualAnalogChanel.CollectionChanged += VirtualAnalogChanel_CollectionChanged;
                _virtualAnalogChanel.PropertyChanged += VirtualAnalogChanel_PropertyChanged;

                // The button is disabled when the virtual channel already has a different source
                // type, or when the device groups this output type and the virtual channel is not
                // empty. For example, a Voltage virtual channel with a Current output is disabled,
                // while a None virtual channel with no grouping follows _isEnabled.
                if (!(_virtualAnalogChanel.SourceType == SourceTypeEnum.None ||
                    _virtualAnalogChanel.SourceType == _retomAnalogChanel.SourceType) ||
                    (groupingDefinition != DefaultVirtualOutputConfigEnum.None &&
                    _virtualAnalogChanel.Count > 0))
                    this.AssociatedObject.IsEnabled = false;
                else
                    this.AssociatedObject.IsEnabled = !_isEnabled.HasValue || _isEnabled.Value;
            }
        }

        private void VirtualAnalogChanel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(_virtualAnalogChanel.SourceType)))
            {
                SetEnabled();
            }
        }

        private void VirtualAnalogChanel_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_virtualAnalogChanel != null && _retomAnalogChanel != null)
            {
                // An emptied virtual channel loses its source type, so an output of any type can
                // be added next.
                if (_virtualAnalogChanel.Count == 0)
                    _virtualAnalogChanel.SourceType = SourceTypeEnum.None;

                // Only Add and Remove change the check state; Replace, Move and Reset leave it as
                // it is.
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        if (e.NewItems != null)
                        {
                            foreach (object obj in e.NewItems)
                            {
                                if (obj.Equals(_retomAnalogChanel) && this.AssociatedObject != null)
                                    this.AssociatedObject.IsChecked = true;
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        if (e.OldItems != null)
                        {
                            foreach (object obj in e.OldItems)
                            {
                                if (obj.Equals(_retomAnalogChanel) && this.AssociatedObject != null)
                                    this.AssociatedObject.IsChecked = false;
                            }
                        }
                        break;
                }
            }

            // Runs after every collection change, even when the channels are unset, in which case
            // the parameter is null. CanExecute is not checked first.
            ICommand changeCommand = GetChangeNameCommand(this);

            if (changeCommand != null)
                changeCommand.Execute(_virtualAnalogChanel);
        }

        public void DoCommand(object param)
        {
            // ToggleButton flips IsChecked before executing its command, so this is the newly
            // chosen state.
            bool isChecked = this.AssociatedObject.IsChecked == true;

            if (_virtualAnalogChanel != null && _retomAnalogChanel != null)
            {
                // Removing the channel from its old parent first keeps each output in one virtual
                // channel at a time.
                if (_retomAnalogChanel.Parent != null)
                    _retomAnalogChanel.Parent.Remove(_retomAnalogChanel);

                if (isChecked)
                {
                    // Only AnalogInputInfo channels replace channels from the same device; other
                    // channels are added beside the existing ones.
                    if (_retomAnalogChanel is AnalogInputInfo)
                    {
                        List<IAnalogInfo> repd = _virtualAnalogChanel.Where(x => x.ParentRetom.Equals(_retomAnalogChanel.ParentRetom)).ToList();

                        foreach (var item in repd)
                            _virtualAnalogChanel.Remove(item);
                    }

                    _virtualAnalogChanel.Add(_retomAnalogChanel);

                    // The added channel follows the optional flag: null or true enables it.
                    _retomAnalogChanel.IsEnabled = !_isEnabled.HasValue || _isEnabled.Value;

                    // The first channel added sets the virtual channel's type. For example, adding
                    // a Voltage output to an empty virtual channel makes it Voltage, and the
                    // enable rules then compare every other output against that type.
                    if (_virtualAnalogChanel.SourceType == SourceTypeEnum.None)
                        _virtualAnalogChanel.SourceType = _retomAnalogChanel.SourceType;
                }
                else
                {
                    // Unchecking the last output also clears the type here.
                    if (_virtualAnalogChanel.Count == 0)
                        _virtualAnalogChanel.SourceType = SourceTypeEnum.None;
                }
            }
            else
            {
                // With no channel pair, a bare AnalogInfo data context cannot be checked: a check
                // is undone, and an uncheck detaches the channel from its parent.
                _retomAnalogChanel = this.AssociatedObject.DataContext as AnalogInfo;

                if (_retomAnalogChanel != null)
                {
                    if (isChecked)
                    {
                        this.AssociatedObject.IsChecked = false;
                    }
                    else
                    {
                        if (_retomAnalogChanel.Parent != null)
                            _retomAnalogChanel.Parent.Remove(_retomAnalogChanel);
                    }
                }
            }
        }

        private void SetEnabled()
        {
            if (_virtualAnalogChanel == null || _retomAnalogChanel == null)
                return;

            DefaultVirtualOutputConfigEnum groupingDefinition = DefaultVirtualOutputConfigEnum.None;

            // Same grouping lookup as in InitDataContext.
            if (_retomAnalogChanel.ParentRetom != null && _retomAnalogChanel.SourceType == SourceTypeEnum.Current)
                groupingDefinition = _retomAnalogChanel.ParentRetom.CurrentOutputsGrouping;

            if (_retomAnalogChanel.ParentRetom != null && _retomAnalogChanel.SourceType == SourceTypeEnum.Voltage)
                groupingDefinition = _retomAnalogChanel.ParentRetom.VoltageOutputsGrouping;

            // Stricter than InitDataContext: any grouping disables the button, even when the
            // virtual channel is empty. With grouping None, a virtual type of None, or one equal
            // to the output's type, follows _isEnabled.
            if (groupingDefinition != DefaultVirtualOutputConfigEnum.None ||
                (_virtualAnalogChanel.SourceType != SourceTypeEnum.None &&
                !(_virtualAnalogChanel.SourceType == _retomAnalogChanel.SourceType)))
                this.AssociatedObject.IsEnabled = false;
            else
                this.AssociatedObject.IsEnabled = !_isEnabled.HasValue || _isEnabled.Value;
        }
    }
}
