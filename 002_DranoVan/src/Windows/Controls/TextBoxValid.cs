using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DranoVan.Windows.Controls.ViewModel;

namespace DranoVan.Windows.Controls
{
    /// <summary>
    /// Text box for a validated value. The editing rules (range, mask, step, units) live in its
    /// TextBoxValidViewModel: the text is bound to the view model's ValueString, the value
    /// properties are passed to it, and the view model commits the value back through Value and
    /// SendValueChanged.
    /// </summary>
    public class TextBoxValid : TextBox
    {
        public enum EditTypeEnum
        {
            Numeric,
            Hex,
            Text,
        }

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(TextBoxValid),
            new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((TextBoxValid)d)._viewModel.Value = (double)e.NewValue));
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(double), typeof(TextBoxValid),
            new PropertyMetadata(double.NaN, (d, e) => ((TextBoxValid)d)._viewModel.MaxValue = (double)e.NewValue));
        public static readonly DependencyProperty StepValueProperty = DependencyProperty.Register("StepValue", typeof(double), typeof(TextBoxValid),
            new PropertyMetadata(1.0, (d, e) => ((TextBoxValid)d)._viewModel.Step = (double)e.NewValue));
        public static readonly DependencyProperty MeasureValueProperty = DependencyProperty.Register("MeasureValue", typeof(double), typeof(TextBoxValid),
            new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((TextBoxValid)d)._viewModel.MeasureValue = (double)e.NewValue));
        public static readonly DependencyProperty IsValidProperty = DependencyProperty.Register("IsValid", typeof(bool), typeof(TextBoxValid), new PropertyMetadata(true));
        public static readonly DependencyProperty SelectedProperty = DependencyProperty.Register("Selected", typeof(bool), typeof(TextBoxValid), new PropertyMetadata(false));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TextBoxValid));

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public double MaxValue
        {
            get => (double)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        public double StepValue
        {
            get => (double)GetValue(StepValueProperty);
            set => SetValue(StepValueProperty, value);
        }

        /// <summary>
        /// Units factor: the text shows Value / MeasureValue.
        /// </summary>
        public double MeasureValue
        {
            get => (double)GetValue(MeasureValueProperty);
            set => SetValue(MeasureValueProperty, value);
        }

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            set => SetValue(IsValidProperty, value);
        }

        /// <summary>
        /// Marks the current box of its TextBoxValidGroup.
        /// </summary>
        public bool Selected
        {
            get => (bool)GetValue(SelectedProperty);
            set => SetValue(SelectedProperty, value);
        }

        /// <summary>
        /// Raised when the view model commits a new Value.
        /// </summary>
        public event RoutedEventHandler ValueChanged
        {
            add => AddHandler(ValueChangedEvent, value);
            remove => RemoveHandler(ValueChangedEvent, value);
        }

        private readonly TextBoxValidViewModel _viewModel;
        private FrameworkElement _contentHost;

        public TextBoxValid()
        {
            _viewModel = new TextBoxValidViewModel { Parent = this };
            SetBinding(TextProperty, new Binding("ValueString") { Source = _viewModel, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });

            // The view model takes the template's content host as sender and finds this box
            // through its TemplatedParent. Keys and wheel are taken in the preview, before the
            // TextBox uses them to move the caret or scroll.
            PreviewTextInput += (s, e) => { if (_contentHost != null) _viewModel.PART_ContentHost_PreviewTextInput(_contentHost, e); };
            PreviewKeyDown += (s, e) => _viewModel.PART_ContentHost_KeyDown(_contentHost, e);
            PreviewKeyUp += (s, e) => _viewModel.PART_ContentHost_KeyUp(_contentHost, e);
            PreviewMouseWheel += (s, e) => _viewModel.PART_ContentHost_MouseWheel(_contentHost, e);
            LostFocus += (s, e) => _viewModel.PART_ContentHost_LostFocus(_contentHost, e);
            LostKeyboardFocus += (s, e) => _viewModel.PART_ContentHost_LostKeyboardFocus(_contentHost, e);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _contentHost = GetTemplateChild("PART_ContentHost") as FrameworkElement;
        }

        public void SendValueChanged()
        {
            RaiseEvent(new RoutedEventArgs(ValueChangedEvent, this));
        }
    }
}
