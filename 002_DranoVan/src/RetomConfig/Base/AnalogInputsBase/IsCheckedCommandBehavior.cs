/*
 * A toggle-button behavior that links a Retom analog channel to a virtual channel: checking moves
 * the Retom channel into the virtual channel, and unchecking takes it out. The data context is
 * expected to be a three-item tuple of virtual channel, Retom channel and advanced-mode flag.
 * InitDataContext reads it on attach and on every data-context change. The virtual channel's
 * events keep the check state in step, and only the advanced-mode flag decides whether the button
 * is enabled.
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
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using RetDriver.Info.Enums;
using UserControl = System.Windows.Controls.UserControl;

namespace DranoVan.RetomConfig.Base.AnalogInputsBase
{
    public class IsCheckedCommandBehavior : Behavior<ToggleButton>
    {
        private readonly RelayCommand _command = null;
        private static readonly IsCheckedConverter _converter = new IsCheckedConverter();

        private AnalogInfo _virtualAnalogChanel = null;
        private AnalogInfo _retomAnalogChanel = null;
        private bool _isAdvancedMode = false;

        public IsCheckedCommandBehavior()
        {
            _command = new RelayCommand(param => this.DoCommand(param));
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
        }

        private void InitDataContext(object value)
        {
            if (value is Tuple<object, object, object> tuple)
            {
                _virtualAnalogChanel = tuple.Item1 as AnalogInfo;
                _retomAnalogChanel = tuple.Item2 as AnalogInfo;
                // Item3 must be a boxed bool; null or any other type makes this cast throw.
                _isAdvancedMode = (bool)tuple.Item3;
                

                if (_virtualAnalogChanel != null && _retomAnalogChanel != null)
                {
                    // The button is checked when the virtual channel is, by reference, the Retom
                    // channel's current parent.
                    this.AssociatedObject.IsChecked =
                        _virtualAnalogChanel == _retomAnalogChanel.Parent? true : false;

                    _virtualAnalogChanel.CollectionChanged += _virtualAnalogChanel_CollectionChanged;
                    _virtualAnalogChanel.PropertyChanged += _virtualAnalogChanel_PropertyChanged;

                    this.AssociatedObject.IsEnabled = _isAdvancedMode;
                }
            }
            else
            {
                // Any other data context clears both channels, which sends DoCommand down its
                // fallback path.
                _virtualAnalogChanel = null;
                _retomAnalogChanel = null;
            }
        }

        private void _virtualAnalogChanel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A SourceType change only re-applies the advanced-mode flag; the source type itself
            // plays no part in enabling here.
            if (e.PropertyName.Equals(nameof(_virtualAnalogChanel.SourceType)))
            {
                this.AssociatedObject.IsEnabled = _isAdvancedMode;
            }
        }

        private void _virtualAnalogChanel_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_virtualAnalogChanel != null && _retomAnalogChanel != null)
            {
                // The check state is updated only while this virtual channel is still the Retom
                // channel's parent. Once the channel moves elsewhere, these events leave the
                // button as it is.
                if (_virtualAnalogChanel == _retomAnalogChanel.Parent)
                    this.AssociatedObject.IsChecked = _virtualAnalogChanel.Contains(_retomAnalogChanel);
            }
        }

        public void DoCommand(object param)
        {
            // ToggleButton flips IsChecked before it executes its command, so this is the state
            // the user just chose.
            bool isChecked = this.AssociatedObject.IsChecked == true;

            if (_virtualAnalogChanel != null && _retomAnalogChanel != null)
            {
                // Detaching first keeps the Retom channel in at most one virtual channel, and
                // leaves it detached when the button was unchecked.
                if (_retomAnalogChanel.Parent != null)
                    _retomAnalogChanel.Parent.Remove(_retomAnalogChanel);

                if (isChecked)
                {
                    // Input channels allow at most one channel per device in a virtual channel.
                    // For example, if the virtual channel holds A1 of device R1 and B1 of R2,
                    // checking A2 of R1 removes A1 and leaves B1 and A2.
                    if (_retomAnalogChanel is AnalogInputInfo)
                    {
                        List<IAnalogInfo> repd = _virtualAnalogChanel.Where(x => x.ParentRetom.Equals(_retomAnalogChanel.ParentRetom)).ToList();

                        foreach (var item in repd)
                            _virtualAnalogChanel.Remove(item);
                    }

                    _virtualAnalogChanel.Add(_retomAnalogChanel);

                    _retomAnalogChanel.IsEnabled = true;
                }
            }
            else
            {
                // Without a tuple, the data context itself is taken as the Retom channel. Checking
                // is then refused by unchecking the button, and unchecking detaches the channel
                // from its parent.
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
    }
}
