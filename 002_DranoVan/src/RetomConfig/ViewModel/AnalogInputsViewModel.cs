/*
 * View model for the analog input channels of the current device model. It exposes the channel
 * list, a command that turns a channel on or off, and the oscilloscope on/off and time settings,
 * all read from and written to _retominfomodel. Every member handles a null model by returning a
 * default of -1, false or an empty list.
 */
using CalvaZa.NotifyPropertyChanged;
using RetDriver.Info;
using RetDriver.Info.Base;
using DranoVan.Windows.Base;
using System.Collections.Generic;
using System.Windows.Input;

namespace DranoVan.RetomConfig.ViewModel
{
    public class AnalogInputsViewModel : ChanelsBaseViewModel<VirtualAnalogInputInfo>
    {

        RelayCommand _isEnabledChanelCommand;
        public System.Windows.Input.ICommand IsEnabledChanelCommand
        {
            get
            {
                if (_isEnabledChanelCommand == null)
                {
                    // Created once on first access; CanIsEnabledChanel is always true, so the
                    // command can always run.
                    _isEnabledChanelCommand = new RelayCommand(
                        param => this.DoIsEnabledChanel(param),
                        param => this.CanIsEnabledChanel
                        );
                }
                return _isEnabledChanelCommand;
            }
        }
        /// <summary>
        /// Flips IsEnabled on the channel passed as the command parameter and ignores a parameter
        /// of any other type.
        /// </summary>
        public void DoIsEnabledChanel(object parameter)
        {
            VirtualAnalogInputInfo ai = parameter as VirtualAnalogInputInfo;
            if (ai == null) return;
            ai.IsEnabled = !ai.IsEnabled;
        }
        public bool CanIsEnabledChanel
        {
            get
            {
                return true;
            }
        }

        RelayCommand _oscilloscopeEnableCommand;
        public ICommand OscilloscopeEnableCommand
        {
            get
            {
                if (_oscilloscopeEnableCommand == null)
                {
                    _oscilloscopeEnableCommand = new RelayCommand(
                        param => this.DoOscilloscopeEnableCommand(param)
                        );
                }
                return _oscilloscopeEnableCommand;
            }
        }

        public void DoOscilloscopeEnableCommand(object paremeters)
        {
            // Unboxes the parameter, so a null or non-bool value throws; it writes the model
            // directly without raising IsOscilloscopeOn.
            bool isChecked = (bool)paremeters;
            if (_retominfomodel != null) 
                _retominfomodel.IsOscilloscopeOn = isChecked;
        }


        public double OscilloscopeTime
            {
            get {
                if (_retominfomodel == null)
                    return -1;
                else
                    return _retominfomodel.OscilloscopeTime;
                }
            set {
                // Compares with the getter, so with no model (getter -1) setting 5 still raises
                // the notification while the getter keeps returning -1. With a model the value is
                // also copied to each working device.
                if (OscilloscopeTime != value)
                    {
                    if (_retominfomodel != null)
                        {
                        _retominfomodel.OscilloscopeTime = value;
                        foreach (RetDriver.Info.Retom r in _retominfomodel.WorkingRetoms)
                            {
                            r.OscilloscopeTime = value;
                            }
                        }
                    RaisePropertyChanged("OscilloscopeTime");
                    }
                }
            }

        public bool? IsOscilloscopeOn
            {
            get {
                if (_retominfomodel == null)
                    return false;
                else
                    return _retominfomodel.IsOscilloscopeOn;
                }
            set {
                // A nullable comparison, so null and false differ and switching between them
                // counts as a change; the notification is raised only when a model is present.
                if (IsOscilloscopeOn != value)
                    {
                    if (_retominfomodel != null)
                        {
                        _retominfomodel.IsOscilloscopeOn = value;
                        RaisePropertyChanged("IsOscilloscopeOn");
                        }
                    }
                }
            }

        public override IInfo InfoModel
            {
            get { return base.InfoModel; }
            }

        public IList<AnalogInputInfo> Items
            {
            // Gives an empty collection when no model is set and otherwise the model's
            // VirtualAnalogInputChanels list itself.
            get { return _retominfomodel == null ? NotifyObservableCollection<AnalogInputInfo>.Empty() : _retominfomodel.VirtualAnalogInputChanels; }
            }
        }
    }
