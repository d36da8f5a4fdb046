// Stand-in for Xceed.Wpf.Toolkit.Primitives.WindowControl and WindowContainer: a content control
// with a window header whose parts (PART_HeaderThumb, PART_Icon, PART_CloseButton) raise the
// header events, and the canvas that hosts such windows.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit.Primitives
{
    /// <summary>
    /// Has no Caption, Left or Top properties in this stub, unlike Xceed's WindowControl, which
    /// keeps its own Caption, Left and Top; here a header drag moves nothing, and the part handlers
    /// only re-raise their input as this control's routed events, so a handler has to place it.
    /// </summary>
    [TemplatePart(Name = "PART_HeaderThumb", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_Icon", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_CloseButton", Type = typeof(ButtonBase))]
    public class WindowControl : ContentControl
    {
        public static readonly RoutedEvent HeaderDragDeltaEvent = EventManager.RegisterRoutedEvent(
            "HeaderDragDelta", RoutingStrategy.Bubble, typeof(DragDeltaEventHandler), typeof(WindowControl));
        public static readonly RoutedEvent HeaderIconDoubleClickedEvent = EventManager.RegisterRoutedEvent(
            "HeaderIconDoubleClicked", RoutingStrategy.Bubble, typeof(MouseButtonEventHandler), typeof(WindowControl));
        public static readonly RoutedEvent HeaderMouseLeftButtonUpEvent = EventManager.RegisterRoutedEvent(
            "HeaderMouseLeftButtonUp", RoutingStrategy.Bubble, typeof(MouseButtonEventHandler), typeof(WindowControl));
        public static readonly RoutedEvent CloseButtonClickedEvent = EventManager.RegisterRoutedEvent(
            "CloseButtonClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WindowControl));

        public event DragDeltaEventHandler HeaderDragDelta
        {
            add { AddHandler(HeaderDragDeltaEvent, value); }
            remove { RemoveHandler(HeaderDragDeltaEvent, value); }
        }

        public event MouseButtonEventHandler HeaderIconDoubleClicked
        {
            add { AddHandler(HeaderIconDoubleClickedEvent, value); }
            remove { RemoveHandler(HeaderIconDoubleClickedEvent, value); }
        }

        public event MouseButtonEventHandler HeaderMouseLeftButtonUp
        {
            add { AddHandler(HeaderMouseLeftButtonUpEvent, value); }
            remove { RemoveHandler(HeaderMouseLeftButtonUpEvent, value); }
        }

        public event RoutedEventHandler CloseButtonClicked
        {
            add { AddHandler(CloseButtonClickedEvent, value); }
            remove { RemoveHandler(CloseButtonClickedEvent, value); }
        }

        private Thumb _headerThumb;
        private FrameworkElement _icon;
        private ButtonBase _closeButton;

        public override void OnApplyTemplate()
        {
            if (_headerThumb != null)
            {
                _headerThumb.DragDelta -= HeaderThumb_DragDelta;
                _headerThumb.PreviewMouseLeftButtonUp -= HeaderThumb_MouseLeftButtonUp;
            }
            if (_icon != null) _icon.MouseLeftButtonDown -= Icon_MouseLeftButtonDown;
            if (_closeButton != null) _closeButton.Click -= CloseButton_Click;

            base.OnApplyTemplate();

            _headerThumb = GetTemplateChild("PART_HeaderThumb") as Thumb;
            _icon = GetTemplateChild("PART_Icon") as FrameworkElement;
            _closeButton = GetTemplateChild("PART_CloseButton") as ButtonBase;

            if (_headerThumb != null)
            {
                _headerThumb.DragDelta += HeaderThumb_DragDelta;
                _headerThumb.PreviewMouseLeftButtonUp += HeaderThumb_MouseLeftButtonUp;
            }
            if (_icon != null) _icon.MouseLeftButtonDown += Icon_MouseLeftButtonDown;
            if (_closeButton != null) _closeButton.Click += CloseButton_Click;
        }

        private void HeaderThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            e.Handled = true;
            RaiseEvent(new DragDeltaEventArgs(e.HorizontalChange, e.VerticalChange) { RoutedEvent = HeaderDragDeltaEvent, Source = this });
        }

        private void HeaderThumb_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            RaiseEvent(new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton) { RoutedEvent = HeaderMouseLeftButtonUpEvent, Source = this });
        }

        private void Icon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
                RaiseEvent(new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton) { RoutedEvent = HeaderIconDoubleClickedEvent, Source = this });
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(CloseButtonClickedEvent, this));
        }
    }

    /// <summary>
    /// The canvas on which WindowControls are placed by their Canvas.Left/Top.
    /// </summary>
    public class WindowContainer : Canvas
    {
    }
}
