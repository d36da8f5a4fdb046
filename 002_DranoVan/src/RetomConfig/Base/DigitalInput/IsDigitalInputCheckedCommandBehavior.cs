/*
 * Links a ToggleButton to one device digital input and one virtual digital-input group. The data
 * context is a three-item tuple: the virtual group, the device input, and an advanced-mode flag.
 * The button shows checked when the device input's parent has the same GUID as the virtual group.
 * The button's command runs after the button toggles. When it reads checked, it moves the device
 * input into the group, replacing any other input from the same device. When it reads unchecked,
 * it detaches the input from its parent. The fields are reloaded each time DataContextChanged
 * fires.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using DranoVan.RetomConfig.Converters.BinaryInputsConverters;
using DranoVan.Windows.Base;
using RetDriver.Info;
using RetDriver.Info.Base;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace DranoVan.RetomConfig.Base.DigitalInput
{
    public class IsDigitalInputCheckedCommandBehavior :
        Behavior<ToggleButton>
    {
        #region Fields

        private readonly RelayCommand _command = null;

        #endregion

        #region Private Fields

        /// <summary>
        /// Содержит входы ВСВ
        /// </summary>
        private DigitalInputInfo _virtualDiscreteInput = null;

        /// <summary>
        /// Содержит входы РЭТОМ
        /// </summary>
        private DigitalInputInfo _retomDiscreteInput = null;

        /// <summary>
        /// Если включен отображает расширенный вид
        /// </summary>
        private bool _isAdvancedMode = false;

        #endregion

        #region Constructor

        public IsDigitalInputCheckedCommandBehavior()
        {
            // Every execution of the command, with any parameter, goes to DoCommand.
            _command = 
                new RelayCommand(param => this.DoCommand(param));
        }

        #endregion

        #region Override Methods

        protected override void OnAttached()
        {
            this.AssociatedObject.Command = _command;
            this.AssociatedObject.DataContextChanged += (sender, e) =>
            { InitDataContext(e.NewValue); };

            // The check state is recomputed whenever visibility changes, from the same GUID
            // comparison used in InitDataContext.
            AssociatedObject.IsVisibleChanged += (sender, e) =>
            {
                if (_retomDiscreteInput != null &&
                    _virtualDiscreteInput != null)
                    AssociatedObject.IsChecked =
                        _retomDiscreteInput.Parent != null &&
                        _virtualDiscreteInput.GUID.Equals(_retomDiscreteInput.Parent.GUID);       
            };

            InitDataContext(AssociatedObject.DataContext);

            

            base.OnAttached();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Item3 must be a boxed bool, or the cast throws. If either input is missing, IsChecked
        /// keeps its previous value and no group is listened to.
        /// </summary>
        private void InitDataContext(object value)
        {
            // The button listens to the group of its current data context alone.
            if (_virtualDiscreteInput != null)
                _virtualDiscreteInput.CollectionChanged -= _virtualDiscreteInput_CollectionChanged;

            if (value is Tuple<object, object, object>)
            {
                var tuple = (Tuple<object, object, object>)value;

                _virtualDiscreteInput = tuple.Item1 as DigitalInputInfo;
                _retomDiscreteInput = tuple.Item2 as DigitalInputInfo;
                _isAdvancedMode = (bool)tuple.Item3;

                if (_virtualDiscreteInput != null && _retomDiscreteInput != null)
                {
                    AssociatedObject.IsChecked =
                            _retomDiscreteInput.Parent != null &&
                            _virtualDiscreteInput.GUID.Equals(_retomDiscreteInput.Parent.GUID);
                    _virtualDiscreteInput.CollectionChanged += _virtualDiscreteInput_CollectionChanged;

                }

            }
            else
            {
                // The advanced-mode flag is left as it was. With both inputs null, DoCommand falls
                // back to treating the data context itself as the device input.
                _virtualDiscreteInput = null;
                _retomDiscreteInput = null;
            }
        }

        /// <summary>
        /// IsChecked is updated only while the device input's parent is this group instance; it
        /// then reflects whether the group still contains the input.
        /// </summary>
        void _virtualDiscreteInput_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_virtualDiscreteInput != null && _retomDiscreteInput != null)
            {
                if (_virtualDiscreteInput == _retomDiscreteInput.Parent)
                    AssociatedObject.IsChecked = _virtualDiscreteInput.Contains(_retomDiscreteInput);
            }
        }

        /// <summary>
        /// ToggleButton changes IsChecked before it runs its command, so isSetted holds the state
        /// the user has just chosen.
        /// </summary>
        public void DoCommand(object param)
        {
            bool isSetted = AssociatedObject.IsChecked == true;
            
            if (_virtualDiscreteInput != null && _retomDiscreteInput != null)
            {
                // The input is removed from its current parent first, so this command leaves it in
                // at most one group.
                if (_retomDiscreteInput.Parent != null)
                    _retomDiscreteInput.Parent.Remove(_retomDiscreteInput);

                if (isSetted)
                {
                    // The matches are copied into a list before removal, because removing items
                    // while enumerating the group would break the enumeration. Example: if the
                    // group holds input 3 of device X and input 5 of X is checked, input 3 is
                    // removed and input 5 is added.
                    var parents =
                    _virtualDiscreteInput.Where(x => x.ParentRetom != null &&
                        x.ParentRetom.Equals(_retomDiscreteInput.ParentRetom)).ToList();

                    foreach (var parent in parents)
                    {
                        _virtualDiscreteInput.Remove(parent);

                    }

                    _virtualDiscreteInput.Add(_retomDiscreteInput);
                    _retomDiscreteInput.IsEnabled = true;
                }
            }
            else
            {
                // This mode can only detach an input. A click that checks the button is reverted
                // at once, and a click that unchecks it removes the input from its parent.
                _retomDiscreteInput = AssociatedObject.DataContext as DigitalInputInfo;

                if (_retomDiscreteInput != null)
                {
                    if (isSetted)
                    {
                        AssociatedObject.IsChecked = false;
                    }
                    else
                    {
                        if (_retomDiscreteInput.Parent != null)
                            _retomDiscreteInput.Parent.Remove(_retomDiscreteInput);
                    }
                }
            }
        }

        #endregion

        private static
            IsCheckedConverter _converter = new IsCheckedConverter();

    }
}
