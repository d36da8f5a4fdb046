/*
 * Backs the TextBoxValid control with a stored Value, a displayed VisibleValue and the text
 * ValueString. These stay in step through the formula VisibleValue = Value * KValue / MeasureValue
 * and a shared _blockValueChange flag that stops each setter from echoing its change back. Values
 * outside MinValue..MaxValue are held as NotValidValue with IsValid false, and SetValue later
 * reports or clamps them before writing to the control. Typed characters go through
 * SetContextText, which edits the integer part in the TextBox text and the last integer digit plus
 * the fraction through a MaskedTextProvider built from FixedPoint. Holding the arrow or page keys,
 * or the mouse-down command, starts one background thread that steps Value until a stop call, key
 * release or window event ends it.
 */
using Microsoft.Win32;
using CalvaZa.NotifyPropertyChanged;
using CalvaZa.Tools;
using DranoVan.Windows.Base;
using DranoVan.Windows.Controls;
using DranoVan.Windows.Core;
using DranoVan.Windows.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Media;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DranoVan.Windows.Controls.ViewModel
{
    /// <summary>
    /// Parent must be assigned before many paths run, because the value setter, the key handlers
    /// and the text editing read it or _textBoxValid directly.
    /// </summary>
    public class TextBoxValidViewModel : ViewModelBase
    {
        #region Services

        private readonly ManualResetEvent _eUpEvent = null;
        private readonly ManualResetEvent _eDownEvent = null;
        private readonly AutoResetEvent _eProcUpEvent = null;
        private readonly AutoResetEvent _eProcDownEvent = null;
        /// <summary>
        /// _eStopEvent is signalled by StopValueChangeThread to wake the repeat thread out of its
        /// wait and end it; the thread answers on _eStopedEvent as it exits.
        /// </summary>
        private readonly AutoResetEvent _eStopEvent = null;
        private readonly AutoResetEvent _eStopedEvent = null;
        /// <summary>
        /// Holds the last value SetValue handled, so the range error box is shown once for each
        /// distinct invalid value rather than on every commit.
        /// </summary>
        private double? _set_value = null;

        [NoMagic]
        public MaskedTextProvider Provider{get{ return m_maskedTextProvider; } private set { m_maskedTextProvider = value; } }
        private MaskedTextProvider m_maskedTextProvider = null;
        /// <summary>
        /// digitsOnly matches any character other than a digit, comma, period or minus, so a single
        /// match marks numeric text as invalid; hexOnly also allows the letters a to f in either
        /// case.
        /// </summary>
        private static readonly Regex digitsOnly = new Regex(@"[^\d,\.\-]");
        private static readonly Regex hexOnly = new Regex(@"[^\d,\.a-fA-F\-]");
        /// <summary>
        /// Records that Value or NotValidValue moved since the last SetValue, letting SetValue skip
        /// the write when nothing changed and the control already agrees.
        /// </summary>
        private bool _isValueChanged = false;

        private readonly double epsilon = GlobalConstants.epsilon;

        #endregion Services

        /// <summary>
        /// Events start unsignalled, IsValid starts true, the unit list empty and MeasureValue 1,
        /// so the visible value equals Value * KValue until units are set. The mask provider is
        /// built last because it reads ValueString and FixedPoint, which start as "0" and 0 and
        /// give a one-digit mask.
        /// </summary>
        public TextBoxValidViewModel()
        {
            _eStopEvent = new AutoResetEvent(false);
            _eStopedEvent = new AutoResetEvent(false);
            _eProcUpEvent = new AutoResetEvent(false);
            _eProcDownEvent = new AutoResetEvent(false);

            _eUpEvent = new ManualResetEvent(false);
            _eDownEvent = new ManualResetEvent(false);
            IsValid = true;
            _measureItems = new System.Collections.ObjectModel.ObservableCollection<MeasuringNode>();
            _measureValue = 1.0;

            InitializeMaskedTextProvider();
        }

        #region Properties

        //validate
        public string this[string propertyName]
        {
            // Only ValueString is validated; an empty string means no error, and any other
            // property name throws ApplicationException.
            get {
                string result = null;
                switch (propertyName)
                {
                    case "ValueString":
                        result = ValidateValueString();
                        break;
                    default:
                        throw new ApplicationException("Unknown Property being validated on Product.");
                }
                return result;
            }
        }

        private double _value = double.NaN;
        /// <summary>
        /// The last value passed to Value, kept even when it was out of range so CheckMinMax and
        /// the bound setters can test it again.
        /// </summary>
        private double _saved_value = 0;
        private double _kValue = 1;

        /// <summary>
        /// Checks the raw text against the character set of the edit type, and Text always passes.
        /// For example "12a" fails in Numeric but passes in Hex.
        /// </summary>
        private string ValidateValueString()
        {
            MatchCollection mc;
            switch (_editType)
            {
                case TextBoxValid.EditTypeEnum.Numeric:
                    mc = digitsOnly.Matches(ValueString);
                    if (mc.Count > 0)
                        return "Not digital";
                    break;
                case TextBoxValid.EditTypeEnum.Hex:
                    mc = hexOnly.Matches(ValueString);
                    if (mc.Count > 0)
                        return "Not digital";
                    break;
            }
            return string.Empty;
        }

        /// <summary>
        /// Value is in real units; VisibleValue and ValueString are derived from it, never the
        /// other way round while _blockValueChange is raised.
        /// </summary>
        [NoMagic]
        public double Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Returns early when the value matches the stored one while valid, or matches the
                // held invalid value while invalid, so repeated assignments do no work.
                if ((IsValid && Numeric.IsEquals(_value, value)) || (!IsValid && Numeric.IsEquals(_notValidValue, value)))
                    return;

                // Stored before the range check because CheckMinMax reads _saved_value, not this
                // argument.
                _saved_value = value;

                if (!CheckMinMax())
                {
                    IsValid = false;
                    _isValueChanged = true;
                    // The rejected value is kept in visible units: with KValue 1 and MeasureValue
                    // 1000, an attempted 2500 becomes NotValidValue 2.5.
                    NotValidValue = value * _kValue / _measureValue;
                    // When out of range, _value keeps its last value unless the control already
                    // holds this number, in which case it is stored anyway; Parent must be set on
                    // this path since its Value is read.
                    if (!Numeric.IsEquals(value, Parent.Value))
                        return;
                }
                else
                {
                    IsValid = true;
                }

                _isValueChanged = true;
                _value = value;

                // The raised block makes the VisibleValue setter only reformat the text and not
                // convert back into Value, which would re-enter this setter. Example: Value 2500
                // with KValue 1 and MeasureValue 1000 shows 2.5.
                _blockValueChange = true;

                VisibleValue = _value * _kValue / _measureValue;

                _blockValueChange = false;
                Raise();
            }
        }

        /// <summary>
        /// Коэффициент преобразования между реальным значением и видимым.
        /// Visible_value = value * kValue
        /// </summary>
        public double KValue
        {
            get
            {
                return _kValue;
            }
            set
            {
                // Changes smaller than GlobalConstants.epsilon are ignored; otherwise the visible
                // value and both visible bounds are recomputed from the stored real values.
                if (_kValue != value)
                {
                    if (Math.Abs(_kValue - value) < GlobalConstants.epsilon)
                        return;
                    _kValue = value;
                    VisibleValue = _value * _kValue / _measureValue;
                    VisibleMinValue = _minValue * _kValue / _measureValue;
                    VisibleMaxValue = _maxValue * _kValue / _measureValue;
                    RaisePropertyChanged("KValue");
                }
            }
        }

        private double _stepValue = 1;

        public double Step
        {
            get
            {
                // A NaN step reads as 1, so the repeat loops and the wheel handler always move by
                // a number.
                if (double.IsNaN(_stepValue))
                    return 1;
                else
                    return _stepValue;
            }
            set
            {
                if (Step != value)
                {
                    _stepValue = value;
                    // The step is copied to the control's StepValue when they differ by more than
                    // 1e-9, keeping the control and this model in agreement.
                    if (Parent != null && Parent != null && Math.Abs(Parent.StepValue - _stepValue) > 1e-9)
                        Parent.StepValue = _stepValue;
                    RaisePropertyChanged("Step");
                }
            }
        }

        private int _fixedPoint = 0;

        public int FixedPoint
        {
            get
            {
                return _fixedPoint;
            }
            set
            {
                if (_fixedPoint != value)
                {
                    _fixedPoint = value;
                    // The mask is rebuilt first so the text set below matches the new number of
                    // fraction digits; the block flag is saved and restored rather than cleared,
                    // because this setter can run inside another that already holds it.
                    InitializeMaskedTextProvider();
                    bool block = _blockValueChange;
                    _blockValueChange = true;
                    // A negative FixedPoint means no rounding and the placeholder mask, so the
                    // value is shown with default formatting.
                    if (_fixedPoint >= 0)
                        ValueString = Roind(_visibleValue);
                    else
                        ValueString = _visibleValue.ToString();
                    _blockValueChange = block;
                    RaisePropertyChanged("FixedPoint");
                }
            }
        }

        private double _minValue = double.NaN;
        public double MinValue
        {
            get
            {
                return _minValue;
            }
            set
            {
                if (_minValue != value)
                {
                    _minValue = value;
                    // After the visible bound is updated, the last requested value is tested
                    // again, so widening a range can revive a value rejected earlier and narrowing
                    // it can mark the current one invalid.
                    VisibleMinValue = _minValue * _kValue / _measureValue;
                    RaisePropertyChanged("MinValue");
                    CheckMinMaxAndCorrectValue();
                }
            }
        }

        private double _visibleMinValue = double.NaN;

        /// <summary>
        /// Видимое минимальное значение
        /// </summary>
        public double VisibleMinValue
        {
            get { return _visibleMinValue; }
            private set
            {
                if (_visibleMinValue != value)
                {
                    _visibleMinValue = value;
                    RaisePropertyChanged("VisibleMinValue");
                }
            }
        }

        private double _maxValue = double.NaN;

        public double MaxValue
        {
            get
            {
                return _maxValue;
            }
            set
            {
                if (_maxValue != value)
                {
                    _maxValue = value;
                    // As with MinValue, the last requested value is tested again against the new
                    // upper bound.
                    VisibleMaxValue = _maxValue * _kValue / _measureValue;
                    RaisePropertyChanged("MaxValue");
                    CheckMinMaxAndCorrectValue();
                }
            }
        }

        private double _visibleMaxValue = double.NaN;

        /// <summary>
        /// Видимое максимальное значение
        /// </summary>
        public double VisibleMaxValue
        {
            get { return _visibleMaxValue; }
            private set
            {
                if (_visibleMaxValue != value)
                {
                    _visibleMaxValue = value;
                    RaisePropertyChanged("VisibleMaxValue");
                }
            }
        }

        private bool _rotateValue = false;

        /// <summary>
        /// Возможность циклического перехода при достижении своих границ
        /// </summary>
        public bool Rotate
        {
            get
            {
                return _rotateValue;
            }
            set
            {
                if (_rotateValue != value)
                {
                    _rotateValue = value;
                    RaisePropertyChanged("Rotate");
                }
            }
        }

        private TextBoxValid.EditTypeEnum _editType = TextBoxValid.EditTypeEnum.Numeric;
        public TextBoxValid.EditTypeEnum EditType
        {
            get
            {
                return _editType;
            }
            set
            {
                if (_editType != value)
                {
                    _editType = value;
                    RaisePropertyChanged("EditType");
                }
            }
        }

        private double _visibleValue = double.NaN;
        public double VisibleValue
        {
            get
            {
                return _visibleValue;
            }
            set
            {
                if (_visibleValue != value)
                {
                    // Differences below epsilon count as no change, which stops round trips
                    // through the unit formula from looping on rounding noise.
                    if (Math.Abs(_visibleValue - value) < GlobalConstants.epsilon)
                        return;
                    _visibleValue = value;

                    // The sign is tracked in _isNegation so the text editor can keep a leading
                    // minus; zero and values just below zero within epsilon count as not negative.
                    if (value > -GlobalConstants.epsilon)
                        _isNegation = false;

                    else
                        _isNegation = true;

                    // Without the block, this change came from the text, so it is converted back
                    // to real units by the inverse formula: visible 2.5 with KValue 1 and
                    // MeasureValue 1000 gives Value 2500. A result equal to the current Value
                    // within epsilon first marks the state valid, which also makes the Value
                    // setter treat the assignment as no change.
                    if (!_blockValueChange)
                    {
                        double newValue = _visibleValue / _kValue * _measureValue;
                        if (Math.Abs(newValue - Value) < GlobalConstants.epsilon)
                        {
                            IsValid = true;
                        }
                        Value = newValue;
                    }

                    // The text is written with the block raised so ValueString does not parse it
                    // back into VisibleValue; the previous block state is restored afterwards.
                    bool block = _blockValueChange;
                    _blockValueChange = true;

                    if (_fixedPoint >= 0)
                    {
                        // NaN and infinity skip Roind and are written with plain ToString.
                        if (!double.IsNaN(_visibleValue) && !double.IsInfinity(_visibleValue))
                            ValueString = Roind(_visibleValue);
                        else
                            ValueString = _visibleValue.ToString();
                    }
                    else
                    {
                        ValueString = _visibleValue.ToString();
                    }

                    _blockValueChange = block;

                    RaisePropertyChanged("VisibleValue");
                }
            }
        }

        //////////////////////////////////////////////////////////////////////////////////////////////

        private string _valueString = "0";
        [NoMagic]
        public string ValueString
        {
            get
            {
                return _valueString;
            }

            set
            {
                // The changing flag stops re-entry while this setter runs. When the VisibleValue
                // set below writes ValueString again, that write returns early, so the text the
                // user typed stays as typed and is not replaced by its rounded form.
                if (IsValueStringChanging || _valueString.Equals(value))
                    return;

                lock (_lockObject)
                {
                    IsValueStringChanging = true;
                }

                _valueString = value;

                if (!_blockValueChange)
                {
                    switch (_editType)
                    {
                        case TextBoxValid.EditTypeEnum.Numeric:
                            double doubleValue = 0;
                            // Parsing uses the current culture and NumberStyles.Any. VisibleValue
                            // changes only when the parsed number, formatted to FixedPoint digits,
                            // differs from the current one: with FixedPoint 2 and VisibleValue
                            // 1.2, typing "1.20" changes nothing, while "1.25" sets 1.25.
                            if (double.TryParse(_valueString, NumberStyles.Any, CultureInfo.CurrentCulture, out doubleValue))
                            {
                                if (_fixedPoint < 0 || !VisibleValue.ToString("F" + _fixedPoint).Equals(doubleValue.ToString("F" + _fixedPoint)))
                                    VisibleValue = doubleValue;
                            }
                            break;

                        // Hex and Text input is stored as text without any conversion to a number.
                        case TextBoxValid.EditTypeEnum.Hex:
                            break;

                        case TextBoxValid.EditTypeEnum.Text:
                            break;

                    }
                }
                lock (_lockObject)
                {

                    IsValueStringChanging = false;
                }
                RaisePropertyChanged(() => ValueString);
            }
        }

        private double _measureValue = double.NaN;
        /// <summary>
        /// Коэффициент единиц измерения.
        /// Формула преобразования VisibleValue = Value * KValue / MeasureValue
        /// </summary>
        public double MeasureValue
        {
            get
            {
                return _measureValue;
            }
            set
            {
                if (_measureValue != value)
                {
                    // A NaN measure means choose a unit: the list's default node, else its first
                    // node, else 1 when the list is empty or null. Selecting the node re-enters
                    // this setter with the node's measure, which now equals _measureValue, so
                    // nothing more happens.
                    double dblValue = value;

                    if (double.IsNaN(dblValue))
                    {
                        if (_measureItems != null && _measureItems.Count > 0)
                        {
                            var defaultEnumerator = _measureItems.Where(x =>x.IsDefault);

                            if (defaultEnumerator.Count() > 0)
                            {
                                _measureValue = defaultEnumerator.First().Measure;
                                SelectedMeasureNode = defaultEnumerator.First();
                            }
                            else
                            {
                                _measureValue = _measureItems.First().Measure;
                                SelectedMeasureNode = _measureItems.First();
                            }
                        }
                        else
                        {
                            _measureValue = 1;
                        }
                        RaisePropertyChanged("MeasureValue");
                    }
                    else
                    {
                        // A non-NaN measure is accepted only when it differs by at least epsilon
                        // and, if a unit list exists, matches one of its nodes; with nodes 1 and
                        // 1000, setting 500 is ignored.
                        if (Math.Abs(_measureValue - dblValue) < GlobalConstants.epsilon)
                            return;

                        if (_measureItems != null && _measureItems.Count > 0 && !_measureItems.Any(x => Math.Abs(x.Measure- dblValue) < GlobalConstants.epsilon))
                            return;


                        _measureValue = dblValue;

                        // The visible value and bounds are recomputed with the block raised, so
                        // the real value stays fixed and only its display changes: Value 2500
                        // shows 2500 at measure 1 and 2.5 at measure 1000.
                        _blockValueChange = true;

                        VisibleValue = _value * _kValue / _measureValue;
                        VisibleMinValue = _minValue * _kValue / _measureValue;
                        VisibleMaxValue = _maxValue * _kValue / _measureValue;

                        // The new measure is pushed to the control and its binding source is
                        // updated, so a bound unit value follows a change made through
                        // SelectedMeasureNode.
                        if (Parent != null && Parent != null && Math.Abs(Parent.MeasureValue - _measureValue) > GlobalConstants.epsilon)
                        {
                            Parent.MeasureValue = _measureValue;
                            var b = Parent.GetBindingExpression(TextBoxValid.MeasureValueProperty);
                            if (b != null)
                                b.UpdateSource();
                        }

                        // The matching node is selected so the chosen unit and the measure agree;
                        // its setter re-enters here with an equal value and does nothing.
                        if (_measureItems != null)
                        { 
                            foreach (var node in _measureItems)
                            {
                                if (Math.Abs(node.Measure - dblValue) < GlobalConstants.epsilon)
                                {
                                    SelectedMeasureNode = node;
                                    break;
                                }
                            }
                        }

                        _blockValueChange = false;

                        RaisePropertyChanged("MeasureValue");
                    }
                }
            }
        }

        private bool _isValid = true;
        public bool IsValid
        {
            get
            {
                return _isValid;
            }
            private set
            {
                if (_isValid != value)
                {
                    _isValid = value;
                    // The state is copied to the control's IsValid.
                    if (Parent != null)
                        Parent.IsValid = value;
                    RaisePropertyChanged("IsValid");
                }
            }
        }

        public string Error
        {
            get
            {
                // Built from the resource format with the held invalid value and the visible
                // bounds; empty while valid.
                return IsValid ? string.Empty : string.Format(LanguageResource.GetResource().TextBoxValid_Error_RangeError_Message, NotValidValue, VisibleMinValue, VisibleMaxValue);
            }
        }

        private double _notValidValue = double.NaN;
        public double NotValidValue
        {
            get
            {
                return _notValidValue;
            }
            private set
            {
                if (_notValidValue != value)
                {
                    if (Numeric.IsEquals(_notValidValue, value))
                        return;
                    _notValidValue = value;
                    // Marks the change for SetValue so the new invalid value is not skipped as
                    // unchanged.
                    _isValueChanged = true;                    
                    RaisePropertyChanged("NotValidValue");
                    NotValidVisibleValue = _notValidValue * _kValue;
                }
            }
        }

        private double _notValidVisibleValue = double.NaN;

        /// <summary>
        /// Невалидное значение на момент примитивного выхода за пределы диапазона
        /// </summary>
        public double NotValidVisibleValue
        {
            get { return _notValidVisibleValue; }
            private set
            {
                if (_notValidVisibleValue != value)
                {
                    _notValidVisibleValue = value;
                    RaisePropertyChanged("NotValidVisibleValue");
                }
            }
        }

        private string _measureString = "";

        [Magic]
        public IList<MeasuringNode> MeasureItems
        {
            get
            {
                return _measureItems;
            }
            set
            {
                // Replacing the list chooses a unit again through SetMeasureItems.
                if (_measureItems != value)
                {
                    _measureItems = value;
                    RaisePropertyChanged("MeasureItems");
                    SetMeasureItems();
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoOptimization)]
        private void SetMeasureItems()
        {
            // An empty or null list clears the selection without changing MeasureValue. A
            // selection still in the new list is kept; otherwise a node matching the current
            // measure wins, but only once the control has a non-NaN MeasureValue, and after that
            // the default node, then the first node.
            if (_measureItems == null || _measureItems.Count == 0)
            {
                SelectedMeasureNode = null;
            }
            else
            {
                if (_measureItems.Any(x => x == _selectedNode))
                    return;

                var enumerator = _measureItems.Where(x => Math.Abs(x.Measure - _measureValue) < GlobalConstants.epsilon);

                if (enumerator.Count() > 0 && Parent != null && !double.IsNaN(Parent.MeasureValue))
                {
                    SelectedMeasureNode = enumerator.First();
                }
                else
                {
                    enumerator = _measureItems.Where(x => x.IsDefault);

                    if (enumerator.Count() > 0)
                    {
                        SelectedMeasureNode = enumerator.First();
                    }
                    else
                    {
                        SelectedMeasureNode = _measureItems.First();
                    }
                }
            }
        }

        IList<MeasuringNode> _measureItems = null;
        MeasuringNode _selectedNode = null;
        public MeasuringNode SelectedMeasureNode
        {
            get
            {
                return _selectedNode;
            }
            set
            {
                // Setting null returns before raising PropertyChanged and leaves MeasureValue
                // alone; any other node drives MeasureValue, which ignores a measure not found in
                // the list.
                if (_selectedNode != value)
                {
                    _selectedNode = value;
                    if (_selectedNode == null)
                    {                        
                        return;
                    }

                    MeasureValue = _selectedNode.Measure;
                    RaisePropertyChanged("SelectedMeasureNode");
                }
            }
        }

        public string MeasureString
        {
            get
            {
                return _measureString;
            }
            set
            {
                if (_measureString != value)
                {
                    _measureString = value;
                    RaisePropertyChanged("MeasureString");
                }
            }
        }

        #endregion Properties

        #region Commands

        private RelayCommand _mouseDownCommand;
        public ICommand MouseDownCommand
        {
            get
            {
                if (_mouseDownCommand == null)
                {
                    // Created on first use and reused; CanMouseDownCommand always allows it.
                    _mouseDownCommand = new RelayCommand(
                        (param) => DoMouseDownCommand(param),
                        (param) => CanMouseDownCommand);
                }
                return _mouseDownCommand;
            }
        }
        /// <summary>
        /// The parameter names the direction and is compared after ToLower; an empty, non-string or
        /// unknown parameter does nothing. Each press starts the repeat thread with a step
        /// multiplier of 1.
        /// </summary>
        public void DoMouseDownCommand(object parameter)
        {
                    string parameterString = parameter as string;

                    if (string.IsNullOrEmpty(parameterString))
                        return;

                    switch (parameterString.ToLower())
                    {
                        case "up":
                            StartUpValue(Parent);
                            break;
                        case "down":
                            StartDownValue(Parent);
                            break;
                    }
        }
        public bool CanMouseDownCommand
        {
            get
            {
                return true;
            }
        }

        private RelayCommand _mouseUpCommand;
        public ICommand MouseUpCommand
        {
            get
            {
                if (_mouseUpCommand == null)
                {
                    _mouseUpCommand = new RelayCommand(
                        (param) => DoMouseUpCommand(param),
                        (param) => CanMouseUpCommand);
                }
                return _mouseUpCommand;
            }
        }
        /// <summary>
        /// Either direction calls the same stop routine, so releasing ends whichever repeat is
        /// running.
        /// </summary>
        public void DoMouseUpCommand(object parameter)
        {
                    string parameterString = parameter as string;

                    if (string.IsNullOrEmpty(parameterString))
                        return;

                    switch (parameterString.ToLower())
                    {
                        case "up":
                            StopUpValue();
                            break;
                        case "down":
                            StopDownValue();
                            break;
                    }
        }
        public bool CanMouseUpCommand
        {
            get
            {
                return true;
            }
        }

        #endregion Commands

        /// <summary>
        /// Проверить на попадание в диапазон допустимых значений
        /// </summary>
        /// <returns></returns>
        private bool CheckMinMax()
        {
            //определяем, какая граница больше
            if (Numeric.IsGreaterOrEquals(_maxValue, _minValue))
            {
                // In this branch a bound that is NaN does not limit the value, so only the bounds
                // that are set can reject it.
                if ((Numeric.IsLess(_saved_value, _minValue) && !double.IsNaN(_minValue)) ||
                        (Numeric.IsGreater(_saved_value, _maxValue) && !double.IsNaN(_maxValue)))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                // When the bounds are not in order, the value is rejected only if it lies at or
                // above MinValue and at or below MaxValue with both bounds set.
                if (Numeric.IsGreaterOrEquals(_saved_value, _minValue) &&
                        Numeric.IsLessOrEquals(_saved_value, _maxValue) && !double.IsNaN(_maxValue) && !double.IsNaN(_minValue))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Tests _saved_value against the current bounds again. In range, it is assigned again
        /// through Value and the state is marked valid; out of range, it is held in visible units
        /// as NotValidValue.
        /// </summary>
        private void CheckMinMaxAndCorrectValue()
        {
            if (CheckMinMax())
            {
                Value = _saved_value;
                IsValid = true;
            }
            else
            {
                NotValidValue = _saved_value * _kValue / _measureValue;
                IsValid = false;
            }
        }

        /// <summary>
        /// These flags keep the repeat loops running; StopValueChangeThread clears both.
        /// </summary>
        bool _bUpFlag = true;
        bool _bDownFlag = true;
        private readonly object _threadLockObj = new object();

        /// <summary>
        /// Raised while one setter writes another's derived value, so the written setter only
        /// updates display state and does not convert the value back; setters that may nest save
        /// and restore it.
        /// </summary>
        bool _blockValueChange = false;

        /// <summary>
        /// The single repeat thread. A new one is created only while this is null, so a second
        /// start while one runs only sets a flag.
        /// </summary>
        Thread _tThread = null;

        /// <summary>
        /// Subscribes to the window's Deactivated, GotFocus and PreviewMouseDown so that losing
        /// activation, a focus change or a press in the window stops the repeat. The window is
        /// looked up from Parent once and cached.
        /// </summary>
        public void StartDownValue(TextBoxValid texbox, double mult = 1)
        {
            lock (_threadLockObj)
            {
                _bDownFlag = true;

                if (Parent != null && _activate_window == null)
                    _activate_window = Window.GetWindow(Parent);

                if (_activate_window != null)
                {
                    _activate_window.Deactivated += _activate_window_Deactivated;
                    _activate_window.GotFocus += _activate_window_GotFocus;
                    _activate_window.PreviewMouseDown += _activate_window_PreviewMouseDown;
                }

                Stopwatch sw = new Stopwatch();

                if (_tThread == null)
                {
                    _eStopEvent.Reset();
                    _tThread = new Thread(() =>
                    {
                        // Each pass computes the step from the shared _value, applies it through
                        // Invoke and then waits. After the first step it waits 500 ms, so a short
                        // press moves once; after that it waits period minus the time the step
                        // took, at least 10 ms. A step taking 30 ms leaves a 70 ms wait.
                        int period = 100;
                        int count = 0;
                        int step = period;

                        while (_bDownFlag)
                        {
                            sw.Reset();
                            sw.Start();

                            double newValue = _value - Step * mult;
                            // Only when both bounds are set is the new value clamped to MinValue
                            // or, with Rotate, wrapped to one step below MaxValue: with bounds 0
                            // and 10, step 1 and value 0, Rotate gives 9.
                            if (!double.IsNaN(_minValue) && !double.IsNaN(_maxValue) && newValue < _minValue)
                            {
                                if (_rotateValue)
                                {
                                    newValue = _maxValue - Step;
                                }
                                else
                                {
                                    newValue = _minValue;
                                }
                            }
                            Invoke(() =>
                            {
                                Value = newValue;
                                SetValue(texbox);
                            });

                            _eProcDownEvent.Set();

                            sw.Stop();
                            step = period - sw.Elapsed.Milliseconds;
                            if (step <= 0)
                                step = 10;
                            // A signalled stop event ends the loop at once and answers on
                            // _eStopedEvent.
                            if (_eStopEvent.WaitOne((count == 0) ? 500 : step))
                            {
                                _eStopedEvent.Set();
                                return;
                            }

                            count++;

                            if (period > 100 && count*period > 1000)
                            {
                                count = 1;
                                period -= 50;
                            }
                        }

                        _eStopedEvent.Set();
                    });
                    _tThread.Start();
                }
            }
        }

        public void StopDownValue()
        {
            StopValueChangeThread();
        }

        /// <summary>
        /// Works like StartDownValue, but adds Step * mult and limits the result at MaxValue.
        /// </summary>
        public void StartUpValue(TextBoxValid texbox, double mult = 1)
        {
            lock (_threadLockObj)
            {
                _bUpFlag = true;

                if (Parent != null && _activate_window == null)
                    _activate_window = Window.GetWindow(Parent);

                if (_activate_window != null)
                {
                    _activate_window.Deactivated += _activate_window_Deactivated;
                    _activate_window.GotFocus += _activate_window_GotFocus;
                    _activate_window.PreviewMouseDown += _activate_window_PreviewMouseDown;
                }

                Stopwatch sw = new Stopwatch();

                if (_tThread == null)
                {
                    _eStopEvent.Reset();
                    _tThread = new Thread(() =>
                    {

                        int period = 100;
                        int step = period;
                        int count = 0;

                        while (_bUpFlag)
                        {
                            sw.Reset();
                            sw.Start();

                            double newValue = _value + Step * mult;
                            // With both bounds set, the value is clamped to MaxValue or, with
                            // Rotate, wrapped to one step above MinValue: bounds 0 and 10, step 1
                            // and value 10 give 11, which wraps to 1.
                            if (!double.IsNaN(_minValue) && !double.IsNaN(_maxValue) && newValue > _maxValue)
                            {
                                if (_rotateValue)
                                    newValue = _minValue + Step;
                                else
                                    newValue = _maxValue;
                            }

                            Invoke(() =>
                            {
                                Value = newValue;
                                SetValue(texbox);
                            });

                            _eProcDownEvent.Set();

                            sw.Stop();
                            step = period - sw.Elapsed.Milliseconds;
                            if (step <= 0)
                                step = 10;
                            if (_eStopEvent.WaitOne((count == 0) ? 500 : step))
                            {
                                _eStopedEvent.Set();
                                return;
                            }

                            count++;

                            if (period > 100 && count * period > 1000)
                            {
                                count = 1;
                                period -= 50;
                            }
                        }

                        _eStopedEvent.Set();

                    });
                    _tThread.Start();
                }
            }
        }

        /// <summary>
        /// Cached on the first start and kept; its handlers are removed on each stop.
        /// </summary>
        private System.Windows.Window _activate_window = null;

        /// <summary>
        /// A press anywhere in the window, a focus change in it or the window losing activation all
        /// stop the repeat.
        /// </summary>
        private void _activate_window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            StopValueChangeThread();
        }

        private void _activate_window_GotFocus(object sender, RoutedEventArgs e)
        {
            StopValueChangeThread();
        }

        private void _activate_window_Deactivated(object sender, EventArgs e)
        {
            StopValueChangeThread();
        }

        public void StopUpValue()
        {
            StopValueChangeThread();
        }

        /// <summary>
        /// Clears both loop flags, signals the thread to wake, and waits up to 500 ms for it to
        /// finish before aborting it. Any exception from that sequence is caught and ignored.
        /// Setting _tThread to null lets the next start create a fresh thread, and holding
        /// _threadLockObj keeps a start and a stop from interleaving.
        /// </summary>
        private void StopValueChangeThread()
        {
                    lock (_threadLockObj)
                    {
                        _bUpFlag = false;
                        _bDownFlag = false;

                        if (_tThread != null)
                        {
                            try
                            {
                                _eStopedEvent.Reset();
                                _eStopEvent.Set();

                                if (!_tThread.Join(500))
                                    _tThread.Abort();

                                _tThread = null;
                            }
                            catch { }
                        }

                        // Handlers are removed on every stop, so each later start subscribes them
                        // again.
                        if (_activate_window != null)
                        {
                            _activate_window.Deactivated -= _activate_window_Deactivated;
                            _activate_window.GotFocus -= _activate_window_GotFocus;
                            _activate_window.PreviewMouseDown -= _activate_window_PreviewMouseDown;
                        }
                    }
        }

        /// <summary>
        /// Input is swallowed when the sender is not a template part of a TextBoxValid or the box
        /// is read-only. With the placeholder mask (negative FixedPoint) the text box handles the
        /// input itself. Otherwise the event is marked handled and each character is applied
        /// through SetContextText.
        /// </summary>
        public void PART_ContentHost_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
                    FrameworkElement element = sender as FrameworkElement;
                    if (element == null)
                    {
                        e.Handled = true;
                        return;
                    }

                    TextBoxValid tBox = element.TemplatedParent as TextBoxValid;
                    if (tBox == null || tBox.IsReadOnly)
                    {
                        e.Handled = true;
                        return;
                    }

                    if (m_maskIsNull)
                    {
                        return;
                    }

                    e.Handled = true;

                    // Typing over a full selection starts the mask from empty, so the new
                    // character replaces the whole value.
                    if (!string.IsNullOrEmpty(_textBoxValid.SelectedText)
                    && !string.IsNullOrEmpty(_textBoxValid.Text) &&
                       _textBoxValid.SelectedText.Length == _textBoxValid.Text.Length)
                        Provider.Clear();

                    string chars = e.Text;
                    for (int index = 0; index < chars.Length; ++index)
                    {
                        char character = chars[index];
                        SetContextText(character);
                    }
        }

        /// <summary>
        /// Return commits the text through SetValue and selects it all. Up and Down start the
        /// repeat by one step, and PageUp and PageDown by ten steps. Key repeat sends further
        /// KeyDown events, which find the thread running and start no second one.
        /// </summary>
        public void PART_ContentHost_KeyDown(object sender, KeyEventArgs e)
        {
                    FrameworkElement element = sender as FrameworkElement;
                    if (element == null)
                        return;

                    TextBoxValid tBox = element.TemplatedParent as TextBoxValid;
                    if (tBox == null)
                        return;

                    if (Parent.IsReadOnly)
                        return;

                    switch (e.Key)
                    {
                        case Key.Return:
                            SetValue(tBox);
                            tBox.SelectAll();
                            tBox.ScrollToHome();
                            e.Handled = true;
                            break;
                        case Key.Up:
                            StartUpValue(tBox);
                            e.Handled = true;
                            break;
                        case Key.Down:
                            StartDownValue(tBox);
                            e.Handled = true;
                            break;
                        case Key.PageUp:
                            StartUpValue(tBox, 10);
                            e.Handled = true;
                            break;
                        case Key.PageDown:
                            StartDownValue(tBox, 10);
                            e.Handled = true;
                            break;

                    }
        }

        /// <summary>
        /// Releasing any of the four keys stops the repeat and selects the text again; other keys
        /// pass through unhandled.
        /// </summary>
        public void PART_ContentHost_KeyUp(object sender, KeyEventArgs e)
        {
                    FrameworkElement element = sender as FrameworkElement;
                    if (element == null)
                        return;

                    TextBoxValid tBox = element.TemplatedParent as TextBoxValid;
                    if (tBox == null)
                        return;

                    if (Parent.IsReadOnly)
                        return;

                    switch (e.Key)
                    {
                        case Key.Up:
                            StopUpValue();
                            tBox.SelectAll();
                            tBox.ScrollToHome();
                            e.Handled = true;
                            break;
                        case Key.Down:
                            StopDownValue();
                            tBox.SelectAll();
                            tBox.ScrollToHome();
                            e.Handled = true;
                            break;
                        case Key.PageUp:
                            StopUpValue();
                            tBox.SelectAll();
                            tBox.ScrollToHome();
                            e.Handled = true;
                            break;
                        case Key.PageDown:
                            StopDownValue();
                            tBox.SelectAll();
                            tBox.ScrollToHome();
                            e.Handled = true;
                            break;
                    }
        }

        /// <summary>
        /// Acts only while the control itself has focus and is editable. Each event moves one Step,
        /// not scaled by Delta, with the same clamp or wrap as the repeat loops, and then commits
        /// at once through SetValue.
        /// </summary>
        public void PART_ContentHost_MouseWheel(object sender, MouseWheelEventArgs e)
        {
                    FrameworkElement element = sender as FrameworkElement;
                    if (element == null)
                        return;

                    TextBoxValid tBox = element.TemplatedParent as TextBoxValid;
                    if (tBox == null)
                        return;

                    if (!Parent.IsFocused || Parent.IsReadOnly)
                        return;

                    if(e.Delta>0)
                    {
                        double newValue = _value + Step;
                        if (!double.IsNaN(_minValue) && !double.IsNaN(_maxValue) && newValue > _maxValue)
                        {
                            if (_rotateValue)
                                newValue = _minValue + Step;
                            else
                                newValue = _maxValue;

                        }
                        Value = newValue;
                        SetValue(tBox);
                    }
                    if (e.Delta < 0)
                    {
                        double newValue = _value - Step;
                        if (!double.IsNaN(_minValue) && !double.IsNaN(_maxValue) && newValue < _minValue)
                        {
                            if (_rotateValue)
                            {
                                newValue = _maxValue - Step;
                            }
                            else
                            {
                                newValue = _minValue;
                            }
                        }
                        Value = newValue;
                        SetValue(tBox);
                    }
                    e.Handled = true;
        }

        /// <summary>
        /// Both focus-loss events commit, so SetValue can run twice; its change checks stop the
        /// second run from writing or showing the error again.
        /// </summary>
        public void PART_ContentHost_LostFocus(object sender, EventArgs e)
        {
                    SetValueOnFocusLost(sender);
        }

        public void PART_ContentHost_LostKeyboardFocus(object sender, EventArgs e)
        {
                    SetValueOnFocusLost(sender);
        }

        /// <summary>
        /// Any running repeat is stopped first. An emptied ValueString is refilled from the current
        /// visible value, using the same formatting rules as the VisibleValue setter, and then
        /// SetValue commits.
        /// </summary>
        private void SetValueOnFocusLost(object sender)
        {
                    StopValueChangeThread();

                    FrameworkElement element = sender as FrameworkElement;
                    if (element == null)
                        return;

                    TextBoxValid tBox = element.TemplatedParent as TextBoxValid;
                    if (tBox == null)
                        return;

                    if (string.IsNullOrEmpty(ValueString))
                    {
                        if (_fixedPoint >= 0)
                        {
                            if (!double.IsNaN(_visibleValue) && !double.IsInfinity(_visibleValue))
                                ValueString = Roind(_visibleValue);
                            else
                                ValueString = _visibleValue.ToString();
                        }
                        else
                        {
                            ValueString = _visibleValue.ToString();
                        }
                    }
                    SetValue(tBox);
        }

        /// <summary>
        /// Pasted Unicode text is replayed as a text composition on the control, so it passes
        /// through PreviewTextInput and the mask like typed input, and the normal paste is
        /// cancelled. Non-text data is left to default handling.
        /// </summary>
        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            bool isText = e.SourceDataObject.GetDataPresent(DataFormats.UnicodeText, true);
            if (!isText)
                return;

            string text = e.SourceDataObject.GetData(DataFormats.UnicodeText) as string;
            TextCompositionManager.StartComposition(new TextComposition(InputManager.Current, _textBoxValid, text));
            e.Handled = true;
            e.CancelCommand();
        }

        /// <summary>
        /// Period and comma both count as decimal separators in every culture; the three extra
        /// characters count only when LocalizationClassBase.Language is ru-RU.
        /// </summary>
        private bool IsDecimalSeparatorChar(char c)
        {
            return (c == '.' || c == ',' || (LocalizationClassBase.Language == "ru-RU" && IsDecimalSeparatorRussianAdaptiveChar(c)));
        }

        private bool IsDecimalSeparatorRussianAdaptiveChar(char c)
        {
            return (c == '/' || c == 'б' || c == 'ю');
        }

        /// <summary>
        /// The text is split at the decimal separator. Everything before the last integer digit
        /// lives only in the TextBox text, while that digit, the separator and the fraction live in
        /// the mask. offset counts the text characters kept outside the mask: in "123.45" the
        /// separator is at index 3, offset is 2, "12" stays in the text and the provider holds
        /// "3.45".
        /// </summary>
        private void SetContextText(char char_to_set)
        {
            string syмвол = new string(char_to_set, 1);
            string textPart = _textBoxValid.Text.Substring(0, _textBoxValid.CaretIndex);
            int offset = _textBoxValid.CaretIndex;
            int caret_index = _textBoxValid.CaretIndex;
            int position = 0;
            string decimal_separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            bool updateProvider = true;

            // Caret after the separator: the character goes into the fraction, at the next
            // editable mask position from the caret's index within the mask. With the caret at 5
            // in "123.45", 5 - 2 = 3 is the mask index of the second fraction digit.
            if (textPart.Contains(decimal_separator))
            {
                offset = textPart.IndexOf(decimal_separator) - 1;
                position = GetNextCharacterPosition(_textBoxValid.CaretIndex - offset);
            }
            else if (_textBoxValid.Text.Substring(caret_index).StartsWith(decimal_separator))
            {
                // With the caret directly before the separator, the character goes into mask
                // position 0, the last integer digit.
                position = 0;
            }
            else
            {
                // Caret in the integer part away from the separator: the TextBox text is edited
                // directly and the mask only resynchronised, so the shared provider update below
                // is skipped.
                updateProvider = false;

                if (IsDecimalSeparatorChar(char_to_set))
                {
                    // A separator typed in the integer part puts 0 into mask position 0 when the
                    // text is empty or only a minus, moving the caret past it; otherwise the
                    // character before the caret becomes the mask's integer digit.
                    if (offset == 0 || (offset == 1 && _textBoxValid.Text == "-"))
                    {
                        Provider.Replace("0", 0);
                        caret_index += 1;
                    }
                    else
                    {
                        offset -= 1;
                        Provider.Replace(_textBoxValid.Text[offset], 0);
                    }
                }
                else
                {
                    // A minus is accepted only at the start of the text, where it toggles
                    // _isNegation; anywhere else it beeps.
                    if(char_to_set == '-')
                    {
                        if (caret_index != 0)
                        {
                            SystemSounds.Beep.Play();
                            return;
                        }

                        _isNegation = !_isNegation;
                        // With text and no selection, a missing minus is added when negation turns
                        // on; if the text already starts with a minus, the caret steps past it. A
                        // full selection is replaced by a lone minus.
                        if (!string.IsNullOrEmpty(_textBoxValid.Text) && string.IsNullOrEmpty(_textBoxValid.SelectedText))
                        {
                            if (_isNegation)
                            {
                                if (_textBoxValid.Text[0] != '-')
                                {
                                    _textBoxValid.Text = "-"+_textBoxValid.Text; 
                                    _textBoxValid.CaretIndex++;
                                    return;
                                }
                            }
                            if (_textBoxValid.Text[0] == '-')
                            {
                                _textBoxValid.CaretIndex++;
                                return;
                            }
                        }
                        else if (_textBoxValid.SelectionLength == _textBoxValid.Text.Length)
                        {
                            _textBoxValid.Text = "-";
                            _textBoxValid.CaretIndex++;
                            return;
                        }
                    }
                    else if (char.IsNumber(char_to_set))
                    {
                        // With Insert toggled and no selection, a digit overwrites the character
                        // at the caret or is appended at the end; otherwise any selection is
                        // deleted and the digit is inserted at the caret.
                        if (Keyboard.IsKeyToggled(Key.Insert) && _textBoxValid.SelectionLength == 0)
                        {
                            string str = _textBoxValid.Text;
                            if (offset >= str.Length)
                            {
                                _textBoxValid.Text = str + syмвол;
                            }
                            else
                            {
                                _textBoxValid.Text = str.Remove(offset, 1).Insert(offset, syмвол);

                            }
                        }
                        else
                        {
                            // A partial selection that contains the separator is refused with a
                            // beep.
                            if (_textBoxValid.SelectionLength != _textBoxValid.Text.Length && _textBoxValid.Text.Substring(_textBoxValid.SelectionStart, _textBoxValid.SelectionLength).Contains(decimal_separator))
                            {
                                SystemSounds.Beep.Play();
                                return;
                            }

                            if (_textBoxValid.SelectionStart >= 0 && _textBoxValid.SelectionLength > 0)
                                _textBoxValid.Text = _textBoxValid.Text.Remove(_textBoxValid.SelectionStart, _textBoxValid.SelectionLength);

                            _textBoxValid.Text = _textBoxValid.Text.Insert(offset, syмвол);
                        }

                        // After the edit, the mask's integer digit is resynchronised to the
                        // character before the separator, or to the last character when there is
                        // no separator.
                        if (_textBoxValid.Text.Contains(decimal_separator))
                        {
                            offset = _textBoxValid.Text.IndexOf(decimal_separator) - 1;
                            if(Provider!=null)
                                Provider.Replace(_textBoxValid.Text[offset], 0);
                        }
                        else
                        {
                            if(Provider!=null)
                                Provider.Replace(_textBoxValid.Text.Last(), 0);
                        }
                    }
                    else
                    {
                        // Any other character beeps and changes nothing.
                        SystemSounds.Beep.Play();
                        return;
                    }
                }
            }

            if (updateProvider)
            {
                // With a selection, TreatSelectedText removes the selected mask characters.
                // Without one, the mask is reloaded from the text starting at the last character
                // before the first period or comma, so it matches the TextBox before the new
                // character is placed.
                if (!TreatSelectedText(offset))
                {
                    int index = _textBoxValid.Text.TakeWhile(x => !IsDecimalSeparatorChar(x)).Count() - 1;
                    if (index >= 0) 
                        Provider.Set(_textBoxValid.Text.Substring(index));
                }

                // Overwrite mode, or typing at mask position 0, replaces the mask character;
                // otherwise the character is inserted, after the last assigned one is dropped when
                // the mask is full.
                if (Keyboard.IsKeyToggled(Key.Insert) || position == 0) 
                {
                    if (!Provider.Replace(syмвол, position))
                    {
                        // When the mask refuses a separator, a 0 is inserted first if the caret is
                        // at the start. The caret or offset is then adjusted from where the mask's
                        // separator sits relative to position, and a separator at or before
                        // position beeps. Other refused characters beep.
                        if (IsDecimalSeparatorChar(char_to_set))
                        {
                            if (_textBoxValid.CaretIndex == 0)
                                Provider.InsertAt("0", 0);
                            string display_string = Provider.ToDisplayString();
                            int new_point_position = display_string.IndexOf(decimal_separator);
                            if (new_point_position == position + 1)
                                offset = caret_index - 1;
                            else if (new_point_position > position + 1)
                                caret_index += new_point_position;
                            else
                            {
                                SystemSounds.Beep.Play();
                                return;
                            }
                        }
                        else
                        {
                            SystemSounds.Beep.Play();
                            return;
                        }
                    }
                }
                else
                {
                    if (Provider.MaskFull)
                        Provider.Remove();

                    if (!Provider.InsertAt(syмвол, position))
                    {
                        if (IsDecimalSeparatorChar(char_to_set))
                        {
                            if (_textBoxValid.CaretIndex == 0)
                                Provider.InsertAt("0", 0);
                            string display_string = Provider.ToDisplayString();
                            int new_point_position = display_string.IndexOf(decimal_separator);
                            if (new_point_position == position + 1)
                                offset = caret_index-1;
                            else if (new_point_position > position + 1)
                                caret_index += new_point_position;
                            else
                            {
                                SystemSounds.Beep.Play();
                                return;
                            }
                        }
                        else
                        {
                            SystemSounds.Beep.Play();
                            return;
                        }
                    }
                }

                // A character entered at the very start clears _isNegation.
                if (caret_index == 0 && _isNegation)
                    _isNegation = false;
            }

            // The caret ends one past where the character went; a typed separator then selects
            // everything after the separator.
            int caretIndex = caret_index + 1;
            RefreshText(caretIndex, offset);

            if (IsDecimalSeparatorChar(char_to_set))
            {
                _textBoxValid.SelectionStart = _textBoxValid.Text.IndexOf(decimal_separator) + 1;
                _textBoxValid.SelectionLength = _textBoxValid.Text.Length - _textBoxValid.SelectionStart;
            }
        }

        /// <summary>
        /// Used when writing ValueString and the bounds shown in the range error message.
        /// </summary>
        private string Roind(double value)
        {
            // The value is rounded to FixedPoint + 2 places, then truncated to FixedPoint places.
            // With FixedPoint 2, 1.2389 gives "1.23", while 1.23999 rounds to 1.2400 first and
            // gives "1.24". A FixedPoint below 0 turns masking off, so the value is not rounded.
            if (_fixedPoint < 0)
                return value.ToString();
            return (Math.Truncate(Math.Round(value, _fixedPoint + 2) * Math.Pow(10, _fixedPoint)) / Math.Pow(10, _fixedPoint)).ToString("F" + _fixedPoint);
        }

        /// <summary>
        /// Commits the edited value to the control. The first branch runs when the value is
        /// invalid, the bounds are in order and the held value lies outside the visible range.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoOptimization)]
        private void SetValue(TextBoxValid texbox)
        {
            if (!_isValid && (_maxValue - _minValue > -GlobalConstants.epsilon && (NotValidValue < VisibleMinValue - epsilon || NotValidValue > VisibleMaxValue + epsilon)))
            {
                // The error box appears only while the control is visible and only once for each
                // distinct invalid value, tracked in _set_value. Afterwards the control's current
                // Value, converted to visible units, is clamped into the visible range and
                // assigned to VisibleValue without the block, so it also flows back into Value and
                // its range check.
                if (Parent != null && Parent.IsVisible && (!_set_value.HasValue || !Numeric.IsEquals(_set_value.Value, NotValidValue)))
                {
                    _set_value = NotValidValue;
                    ILanguageResource r = LanguageResource.GetResource();
                    string textValid_Error_RangeError_Message = string.Format(r.TextBoxValid_Error_RangeError_Message, NotValidValue, Roind(VisibleMinValue), Roind(VisibleMaxValue));
                    Window parentWindow = Window.GetWindow(Parent);
                    Core.MessageBox.Show(parentWindow, textValid_Error_RangeError_Message, r.TextBoxValid_Error_RangeError_Header, MessageBoxButton.OK, MessageBoxImage.Error);
                    if (_textBoxValid.Value * _kValue / _measureValue < VisibleMinValue - epsilon)
                        VisibleValue = VisibleMinValue;
                    else if (_textBoxValid.Value * _kValue / _measureValue > VisibleMaxValue + epsilon)
                        VisibleValue = VisibleMaxValue;
                    else
                        VisibleValue = _textBoxValid.Value * _kValue / _measureValue;
                    // The control's Value is written and SendValueChanged called only when that
                    // Value is NaN or differs by more than epsilon, so listeners are not notified
                    // for an unchanged number.
                    if (double.IsNaN(texbox.Value) || Math.Abs(texbox.Value - VisibleValue) > epsilon)
                    {
                        texbox.Value = VisibleValue;
                        texbox.SendValueChanged();
                    }
                }
                _isValueChanged = false;
            }
            else
            {
                // Valid path: nothing is written when no change was recorded and the control
                // already holds Value within epsilon.
                _set_value = Value;
                if (!_isValueChanged && Math.Abs(texbox.Value - Value) < GlobalConstants.epsilon)
                    return;
                _isValueChanged = false;
                if (double.IsNaN(texbox.Value) || Math.Abs(texbox.Value - Value) > epsilon)
                {
                    texbox.Value = Value;
                    texbox.SendValueChanged();
                }
            }
        }

        /// <summary>
        /// Returns false when nothing is selected, so the caller reloads the mask from the text
        /// instead. Otherwise it removes the selected characters that fall in the mask part,
        /// converting text indexes to mask indexes by subtracting the index of the last integer
        /// digit. Selecting the 4 in "123.45" gives end 4 minus 2, and RemoveAt(2, 2) drops the 4
        /// from "3.45". It returns true even when the selection lies wholly in the text part.
        /// </summary>
        private bool TreatSelectedText(int offset)
        {
            int length1;
            if ((length1 = _textBoxValid.SelectionLength) <= 0)
                return false;
            int length2 = _textBoxValid.SelectionStart + length1 - 1;
            int num = _textBoxValid.Text.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) - 1;
            if (length2 > num && Provider != null)
                Provider.RemoveAt((_textBoxValid.SelectionStart < num) ? 0 : (_textBoxValid.SelectionStart - num), length2 - num);
            return true;
        }


        /// <summary>
        /// Finds the next editable mask position at or after the given index, skipping literals
        /// such as the separator; when there is none, the index itself is returned.
        /// </summary>
        private int GetNextCharacterPosition(int caretIndex)
        {
            int num1 = caretIndex;
            int num2 = Provider.FindEditPositionFrom(num1, true);
            if (num2 == -1)
                return num1;
            else
                return num2;
        }

        /// <summary>
        /// Rebuilds the TextBox text as the first offset characters of the current text followed by
        /// the mask text, then places the caret; an offset of 0 or less uses the mask text alone.
        /// </summary>
        private void RefreshText(int position, int offset)
        {
            if (offset > 0)
                SetText(_textBoxValid.Text.Substring(0, offset) + GetProviderText());
            else
                SetText(GetProviderText());
            _textBoxValid.CaretIndex = position;
        }

        /// <summary>
        /// Adds a leading minus while _isNegation is set and none is present; blank text becomes
        /// empty.
        /// </summary>
        private void SetText(string text)
        {
            if (_isNegation && !text.Contains('-'))
                text = '-' + text;
            _textBoxValid.Text = string.IsNullOrWhiteSpace(text) ? string.Empty : text;
        }


        /// <summary>
        /// Uses the display string once any mask position is assigned, otherwise the text without
        /// prompts or literals, and applies the box's CharacterCasing either way.
        /// </summary>
        private string GetProviderText()
        {
            return Provider.AssignedEditPositionCount > 0 ? HandleCharacterCasing(Provider.ToDisplayString()) : HandleCharacterCasing(Provider.ToString(false, false));
        }

        private string HandleCharacterCasing(string text)
        {
            switch (_textBoxValid.CharacterCasing)
            {
                case CharacterCasing.Lower:
                    return text.ToLower();
                case CharacterCasing.Upper:
                    return text.ToUpper();
            }
            return text;
        }

        bool _isNegation = false;
        [NoMagic]
        public TextBoxValid Parent { get { return _textBoxValid; } set { _textBoxValid = value; DataObject.AddPastingHandler(_textBoxValid, OnPaste); } }
        TextBoxValid _textBoxValid = null;
        /// <summary>
        /// True while FixedPoint is negative and the placeholder mask NullMaskString is in use;
        /// PreviewTextInput then leaves input to the TextBox.
        /// </summary>
        bool m_maskIsNull = true;
        static string NullMaskString = "<>";

        private readonly object _lockObject = new object();

        /// <summary>
        /// Read and written under _lockObject; blocks re-entry into the ValueString setter.
        /// </summary>
        private bool IsValueStringChanging = false;

        /// <summary>
        /// The mask is zero formatted with FixedPoint decimals and any comma replaced by a period,
        /// so FixedPoint 2 gives "0.00" whether the culture writes 0,00 or 0.00. That mask is one
        /// integer digit, the separator and two fraction digits. The current text, with any minus
        /// removed, is then loaded into the new mask.
        /// </summary>
        private void InitializeMaskedTextProvider()
        {
            string stringValue = string.IsNullOrEmpty(ValueString) ? ValueString : ValueString.Replace("-", "");
            string strFormat = null;
            if (_fixedPoint > -1)
                strFormat = 0.0.ToString("F" + _fixedPoint).Replace(',', '.');

            if (string.IsNullOrEmpty(strFormat))
            {
                m_maskedTextProvider = CreateMaskedTextProvider(NullMaskString);
                m_maskIsNull = true;
            }
            else
            {
                m_maskedTextProvider = CreateMaskedTextProvider(strFormat);
                m_maskIsNull = false;
            }

            // assign existing text
            if (!m_maskIsNull && stringValue != string.Empty)
            {
                // When the whole text does not fit, for example with more than one integer digit,
                // the part from the last integer digit on is loaded, cut to FixedPoint + 2
                // characters: with a period separator, "123.456" and FixedPoint 2 load "3.45".
                bool flag = m_maskedTextProvider.Add(stringValue);
                if (!flag)
                {
                    if (stringValue.Contains(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
                    {
                        int start = stringValue.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) - 1;
                        int length = stringValue.Length - start;
                        if (_fixedPoint == 0 && length > 1)
                            length = 1;
                        else if (_fixedPoint > 0 && length > _fixedPoint + 2)
                            length = _fixedPoint + 2;
                        flag = m_maskedTextProvider.Add(stringValue.Substring(start, length));
                    }
                }
            }
        }
        
        /// <summary>
        /// Uses the current culture, the prompt character '0' (which may also be typed), ASCII-only
        /// input, and '*' as the password character.
        /// </summary>
        private MaskedTextProvider CreateMaskedTextProvider(string mask)
        {
            return CreateMaskedTextProvider(mask, CultureInfo.CurrentCulture, true, '0', '*', true);
        }

        /// <summary>
        /// Literals are skipped on input and included, with prompts, in the output, so unfilled
        /// digits show as 0. A space resets its position, and typing the prompt character assigns
        /// it as input.
        /// </summary>
        protected virtual MaskedTextProvider CreateMaskedTextProvider(string mask, CultureInfo cultureInfo, bool allowPromptAsInput, char promptChar, char passwordChar, bool restrictToAscii)
        {
            return new MaskedTextProvider(mask, cultureInfo, allowPromptAsInput, promptChar, passwordChar, restrictToAscii)
            {
                ResetOnPrompt = false,
                ResetOnSpace = true,
                SkipLiterals = true,
                IncludeLiterals = true,
                IncludePrompt = true,
                IsPassword = false
            };
        }
    }
}
