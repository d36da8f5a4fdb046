/*
 * A borderless WPF window hosts one piece of content, usually a DockingControl. It moves when the
 * header of its templated window part is dragged, resizes through eight edge and corner thumbs,
 * and saves and restores selected dependency properties as XML. The static Show overloads build
 * the window through CreateContainer, which sets the owner, size, position and caption before the
 * window is shown. OnApplyTemplate finds the named template parts and subscribes to them. Header
 * drags then reach OnHeaderDragDelta, which raises a routed event, moves the window unless that
 * event was handled, and forwards to HeaderDragDeltaEvent subscribers while docking is enabled.
 * OnContentChanged keeps the hosted DockingControl paired with this window by detaching the old
 * content and attaching the new.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;


namespace DranoVan.DockingControl
{
    /// <summary>
    /// Implements IXmlSerializable so a layout can store the window's chosen local property values,
    /// bindings included, and read them back onto a new instance.
    /// </summary>
    public class DockingWindow : Window, System.Xml.Serialization.IXmlSerializable
    {
        #region Constants

        /// <summary>
        /// These names must match the x:Name values in the control template. A part the template
        /// lacks leaves its field null, and the behaviour tied to that part is simply not wired.
        /// </summary>
        private const string PART_WindowControl = "PART_WindowControl";
        private const string PART_ThumbBottom = "PART_ThumbBottom";
        private const string PART_ThumbTop = "PART_ThumbTop";
        private const string PART_ThumbBottomRightCorner = "PART_ThumbBottomRightCorner";
        private const string PART_ThumbTopRightCorner = "PART_ThumbTopRightCorner";
        private const string PART_ThumbTopLeftCorner = "PART_ThumbTopLeftCorner";
        private const string PART_ThumbBottomLeftCorner = "PART_ThumbBottomLeftCorner";
        private const string PART_ThumbRight = "PART_ThumbRight";
        private const string PART_ThumbLeft = "PART_ThumbLeft";

        #endregion

        #region Protected Properties

        /// <summary>
        /// Returns the window itself, so every position change made through it lands on this
        /// window's own Left and Top.
        /// </summary>
        protected Window Container => this;

        #endregion


        #region Public Properties
        /// <summary> 
        /// Header of the Window.
        /// </summary> 
        public string Caption { get => (string)GetValue(CaptionProperty); set => SetValue(CaptionProperty, value); }

        /// <summary>
        /// Foreround for the caption.
        /// </summary>
        public System.Windows.Media.Brush CaptionForeground { get => (Brush)GetValue(CaptionForegroundProperty); set => SetValue(CaptionForegroundProperty, value); }

        /// <summary>
        /// Shadow brush for the caption.
        /// </summary>
        public Brush CaptionShadowBrush { get => (Brush)GetValue(CaptionShadowBrushProperty); set => SetValue(CaptionShadowBrushProperty, value); }

        /// <summary>
        /// Icon Image for the window.
        /// </summary>
        public ImageSource CaptionIcon { get => (ImageSource)GetValue(CaptionIconProperty); set => SetValue(CaptionIconProperty, value); }

        /// <summary>
        /// Style for the close button.
        /// </summary>
        public System.Windows.Style CloseButtonStyle { get => (System.Windows.Style)GetValue(CloseButtonStyleProperty); set => SetValue(CloseButtonStyleProperty, value); }

        /// <summary>
        /// ButtonRegionBackground for the ButtonRegion.
        /// </summary>
        public System.Windows.Media.Brush ButtonRegionBackground { get => (System.Windows.Media.Brush)GetValue(ButtonRegionBackgroundProperty); set => SetValue(ButtonRegionBackgroundProperty, value); }

        /// <summary>
        /// Background of the window.
        /// </summary>
        public Brush WindowBackground { get => (Brush)GetValue(WindowBackgroundProperty); set => SetValue(WindowBackgroundProperty, value); }

        /// <summary>
        /// BorderBrush of the window.
        /// </summary>
        public Brush WindowBorderBrush { get => (Brush)GetValue(WindowBorderBrushProperty); set => SetValue(WindowBorderBrushProperty, value); }

        /// <summary>
        /// Border Thickness of the window.
        /// </summary>
        public Thickness WindowBorderThickness { get => (Thickness)GetValue(WindowBorderThicknessProperty); set => SetValue(WindowBorderThicknessProperty, value); }

        /// <summary>
        /// For inactive window, this is the Background color. For active value, see WindowBackgroundProperty.
        /// </summary>
        public System.Windows.Media.Brush WindowInactiveBackground { get => (Brush)GetValue(WindowInactiveBackgroundProperty); set => SetValue(WindowInactiveBackgroundProperty, value); }

        /// <summary>
        /// For inactive window, this is the WindowOpacity value.
        /// </summary>
        public double WindowOpacity { get => (double)GetValue(WindowOpacityProperty); set => SetValue(WindowOpacityProperty, value); }

        /// <summary>
        /// Доступно ли докирование окна
        /// </summary>
        public bool DisableDocking
        {
            // This flag only decides whether header drag and mouse-up events are forwarded to
            // outside subscribers. Moving the window by its header still works while docking is
            // disabled.
            get { return (bool)GetValue(DisableDockingProperty); }
            set { SetValue(DisableDockingProperty, value); }
        }

        #endregion

        #region Routed Events
        /// <summary>
        /// Raised when the user drags the content region of the Window.
        /// </summary>
        public event EventHandler<DragDeltaEventArgs> HeaderDragDeltaEvent;

        /// <summary>
        /// Raised when the user releases the left mouse button while cursor over the content region of the Window.
        /// </summary>
        public event EventHandler<MouseButtonEventArgs> HeaderMouseLeftButtonUpEvent;

        #endregion

        #region Static Methods

        /// <summary>
        /// Creates and shows a new <see cref="DockingWindow" /> with the specified content.
        /// </summary>
        /// <param name="content">The object to host in the Container</param> 
        public static DockingWindow Show(object content)
        {
            // NaN for all four geometry values makes CreateContainer keep the default size and
            // centre the window on its owner or on the screen.
            return Show(null, content, double.NaN, double.NaN, double.NaN, double.NaN, false);
        }
        public static DockingWindow Show(Window parent, object content)
        {
            // Same as the content-only overload, but the given window becomes the owner instead of
            // the application's main window.
            return Show(parent, content, double.NaN, double.NaN, double.NaN, double.NaN, false);
        }
        public static DockingWindow Show(object content, double Left, double Top, double Width, double Height)
        {
            // A null parent makes CreateContainer fall back to Application.Current.MainWindow as
            // owner. The explicit Left, Top, Width and Height are applied only in pairs.
            return Show(null, content, Left, Top, Width, Height, false);
        }

        /// <summary>
        /// Shows the window modelessly and returns it at once. The caller keeps the instance to
        /// close it, subscribe to its events or serialize it.
        /// </summary>
        public static DockingWindow Show(Window parent, object content, double Left, double Top, double Width, double Height, bool AllowsTransparency = false)
        {
            // A browser-hosted application cannot open standalone top-level windows this way, so
            // the static path refuses outright rather than failing later.
            if (BrowserInteropHelper.IsBrowserHosted)
            {
                throw new InvalidOperationException("Static methods for DockingWindow are not available in XBAP. Use the instance Show methods instead.");
            }

            DockingWindow container = CreateContainer(parent, content, Left, Top, Width, Height, AllowsTransparency);
            container.Show();
            // Activate after Show brings the new floating window to the foreground and gives it
            // focus.
            container.Activate();

            return container;
        }

        #endregion

        #region Data

        /// <summary>
        /// Created in OnInitialized. The public DisplayResizeCursor, ResetCursor, Resize and Drag
        /// handlers delegate to it, so they rely on initialization having run.
        /// </summary>
        private WindowResizer _resizer = null;

        /// <summary>
        /// The template part that supplies the header, icon and close button events. It is kept so
        /// its handlers can be removed if the template is applied again.
        /// </summary>
        private WindowControlEx _windowControl = null;
        /// <summary>
        /// The DockingControl currently hosted, remembered so it can be detached when Content
        /// changes or is cleared.
        /// </summary>
        private DockingControl _content = null;

        /// <summary>
        /// Each thumb is stored so its DragDelta handler can be removed before a new template's
        /// thumb is looked up. This stops handlers from piling up across template changes.
        /// </summary>
        private Thumb _bottomThumb = null;
        private Thumb _topThumb = null;
        private Thumb _bottomRightThumb = null;
        private Thumb _topRightThumb = null;
        private Thumb _topLeftThumb = null;
        private Thumb _bottomLeftThumb = null;
        private Thumb _rightThumb = null;
        private Thumb _leftThumb = null;

        #endregion

        #region Constructor
        public DockingWindow()
        {
            // Merging the theme dictionary in the constructor makes the window's default styles
            // and template resolvable before the template is applied.
            Resources.MergedDictionaries.Add(new DranoVan.Windows.SharedResourceDictionary { Source = new Uri("/DranoVan;component/Themes/Generic.xaml", UriKind.RelativeOrAbsolute) });
            Resources.MergedDictionaries.Add(new DranoVan.Windows.LocalizationSharedResourceDictionary { Source = new Uri("/DranoVan;component/Windows/Resources/ru-RU/LocalizationDictionary.ru-RU.xaml", UriKind.RelativeOrAbsolute) });
            // WPF only accepts AllowsTransparency = true when WindowStyle is None, so the style is
            // set first.
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            // Manual sizing keeps the window from resizing itself to its content. Width and Height
            // come only from the caller or from the thumbs.
            SizeToContent = System.Windows.SizeToContent.Manual;

            InitHandlers();
        }
        private void InitHandlers()
        {
            // A class-level handler sees ButtonBase.Click bubbling up from any button inside the
            // window, including template buttons.
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(Button_Click));
        }
        #endregion

        #region static methods
        private static DockingWindow CreateContainer(Window parent, object content, double Left, double Top, double Width, double Height, bool AllowsTransparency = true)
        {
            // The window is built fully before it is shown, because AllowsTransparency and Owner
            // are properties WPF expects to be set before Show.
            DockingWindow container = new DockingWindow();
            container.AllowsTransparency = AllowsTransparency;
            container.Background = Brushes.Transparent;

            // The object cast forces a reference comparison with null whatever equality operators
            // might be in scope.
            if ((object)parent != null)
            {
                container.Owner = parent;
            }
            else
            {
                // Any exception raised while reading MainWindow or assigning it as owner is
                // swallowed, and the window then simply has no owner.
                try
                {
                    if ((object)Application.Current != null)
                        container.Owner = Application.Current.MainWindow;
                }
                catch
                {
                }
            }

            // Size is applied only when both values are numbers, and each is then skipped on its
            // own if negative. For example, Width=300 and Height=-1 sets only Width, while
            // Width=300 and Height=NaN sets neither.
            if (!double.IsNaN(Width) && !double.IsNaN(Height))
            {
                if (Width >= 0)
                    container.Width = Width;
                if (Height >= 0)
                    container.Height = Height;
            }

            // Position needs both coordinates. If either is NaN, the window is centred on its
            // owner if it has one, or otherwise on the screen.
            if (!double.IsNaN(Left) && !double.IsNaN(Top))
            {
                container.Top = Top;
                container.Left = Left;
            }
            else
            {
                if ((object)container.Owner != null)
                    container.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                else
                    container.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            // Assigning Content runs OnContentChanged. For a DockingControl this attaches the
            // control and copies its AllowsTransparency, replacing the value set above.
            container.Content = content;

            // A HeaderedContentControl is checked first. A DockingControl's Header is used only
            // when the content is not a HeaderedContentControl. Either header becomes the caption
            // through ToString.
            if (content is HeaderedContentControl hContentControl && hContentControl.Header != null)
                container.Caption = hContentControl.Header.ToString();
            else if (content is DockingControl windowControl && windowControl.Header != null)
                container.Caption = windowControl.Header.ToString();

            // Floating windows stay out of the taskbar. Cleanup is tied to Closed, and
            // OnContainerClosed removes this subscription before it detaches the content.
            container.ShowInTaskbar = false;
            container.Closed += container.OnContainerClosed;

            return container;
        }

        #endregion

        #region Event Methods

        /// <summary>
        /// Marks the incoming drag handled, then re-raises it as the Xceed WindowControl
        /// header-drag routed event from this window. Any handler that marks that copy handled
        /// stops the move. Subscribers to HeaderDragDeltaEvent still receive the original args
        /// unless docking is disabled.
        /// </summary>
        protected virtual void OnHeaderDragDelta(DragDeltaEventArgs e)
        {
            e.Handled = true;

            // A fresh args object keeps the handled state set by routed-event listeners separate
            // from the original e, which has already been marked handled.
            DragDeltaEventArgs args = new DragDeltaEventArgs(e.HorizontalChange, e.VerticalChange);
            args.RoutedEvent = Xceed.Wpf.Toolkit.Primitives.WindowControl.HeaderDragDeltaEvent;
            args.Source = this;
            RaiseEvent(args);

            if (!args.Handled)
            {
                if (Container == null)
                {
                    double left = 0;
                    // In right-to-left layout the horizontal change is mirrored. For example, with
                    // Left=100 and HorizontalChange=10, the new Left is 90 instead of 110.
                    if (FlowDirection == FlowDirection.RightToLeft)
                        left = Left - e.HorizontalChange;
                    else
                        left = Left + e.HorizontalChange;

                    Left = left;
                    Top += e.VerticalChange;
                }
                else
                {
                    double left = 0;
                    if (FlowDirection == FlowDirection.RightToLeft)
                        left = Container.Left - e.HorizontalChange;
                    else
                        left = Container.Left + e.HorizontalChange;

                    Container.Left = left;
                    Container.Top += e.VerticalChange;
                }
            }

            // Subscribers are told about every drag step after the window has already moved. This
            // lets them track the position, for example to show dock targets.
            if (!DisableDocking)
            {
                if (HeaderDragDeltaEvent != null)
                    HeaderDragDeltaEvent.Invoke(this, e);
            }
        }

        /// <summary>
        /// Forwards only. It does not mark the event handled, and it is silent while docking is
        /// disabled.
        /// </summary>
        protected virtual void OnHeaderMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (!DisableDocking)
            {
                if (HeaderMouseLeftButtonUpEvent != null)
                    HeaderMouseLeftButtonUpEvent.Invoke(this, e);
            }
        }

        /// <summary>
        /// A double-click on the header icon closes the window unless a handler of the re-raised
        /// routed event marks it handled. The re-raised args carry a zero timestamp and the left
        /// button.
        /// </summary>
        protected virtual void OnHeaderIconDoubleClicked(MouseButtonEventArgs e)
        {
            e.Handled = true;


            MouseButtonEventArgs args = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left);
            args.RoutedEvent = Xceed.Wpf.Toolkit.Primitives.WindowControl.HeaderIconDoubleClickedEvent;
            args.Source = this;
            RaiseEvent(args);

            if (!args.Handled)
            {
                Close();
            }
        }

        /// <summary>
        /// The close button always closes the window. No routed event is raised first that could
        /// veto it.
        /// </summary>
        protected virtual void OnCloseButtonClicked(RoutedEventArgs e)
        {
            e.Handled = true;
            Close();
        }

        /// <summary>
        /// Marks clicks from Button instances handled so they stop bubbling at this window. Other
        /// ButtonBase types pass through untouched.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button b = e.OriginalSource as Button;
            if (b == null)
                return;

            e.Handled = true;
        }

        /// <summary>
        /// Removes itself first, so the OnClosed call made later from OnClose does not run this
        /// handler again. Setting Content to null then triggers OnContentChanged, which detaches
        /// the hosted DockingControl.
        /// </summary>
        private void OnContainerClosed(object sender, EventArgs e)
        {
            Container.Closed -= OnContainerClosed;
            Container.Content = null;
            this.OnClose();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Collapses the window and raises the Closed notification a second time for any listeners
        /// still subscribed.
        /// </summary>
        private void OnClose()
        {
            this.Visibility = Visibility.Collapsed;
            OnClosed(EventArgs.Empty);
        }

        /// <summary>
        /// Each template part follows the same order: unsubscribe from the old instance, look up
        /// the new part, then subscribe if it exists. Reapplying a template therefore never leaves
        /// duplicate or stale handlers.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (_windowControl != null)
            {
                _windowControl.HeaderDragDelta -= WindowControl_HeaderDragDelta;
                _windowControl.HeaderIconDoubleClicked -= WindowControl_HeaderIconDoubleClicked;
                _windowControl.CloseButtonClicked -= WindowControl_CloseButtonClicked;
                _windowControl.HeaderMouseLeftButtonUp -= WindowControl_HeaderMouseLeftButtonUp;
            }
            _windowControl = this.GetTemplateChild(PART_WindowControl) as WindowControlEx;
            if (_windowControl != null)
            {
                _windowControl.HeaderDragDelta += WindowControl_HeaderDragDelta;
                _windowControl.HeaderIconDoubleClicked += WindowControl_HeaderIconDoubleClicked;
                _windowControl.CloseButtonClicked += WindowControl_CloseButtonClicked;
                _windowControl.HeaderMouseLeftButtonUp += WindowControl_HeaderMouseLeftButtonUp;
            }

            if (_bottomThumb != null)
                _bottomThumb.DragDelta -= ThumbBottom_DragDelta;
            _bottomThumb = Template.FindName(PART_ThumbBottom, this) as Thumb;
            if (_bottomThumb != null)
                _bottomThumb.DragDelta += ThumbBottom_DragDelta;

            if (_topThumb != null)
                _topThumb.DragDelta -= ThumbTop_DragDelta;
            _topThumb = Template.FindName(PART_ThumbTop, this) as Thumb;
            if (_topThumb != null)
                _topThumb.DragDelta += ThumbTop_DragDelta;

            if (_bottomRightThumb != null)
                _bottomRightThumb.DragDelta -= ThumbBottomRightCorner_DragDelta;
            _bottomRightThumb = Template.FindName(PART_ThumbBottomRightCorner, this) as Thumb;
            if (_bottomRightThumb != null)
                _bottomRightThumb.DragDelta += ThumbBottomRightCorner_DragDelta;

            if (_topRightThumb != null)
                _topRightThumb.DragDelta -= ThumbTopRightCorner_DragDelta;
            _topRightThumb = Template.FindName(PART_ThumbTopRightCorner, this) as Thumb;
            if (_topRightThumb != null)
                _topRightThumb.DragDelta += ThumbTopRightCorner_DragDelta;

            if (_topLeftThumb != null)
                _topLeftThumb.DragDelta -= ThumbTopLeftCorner_DragDelta;
            _topLeftThumb = Template.FindName(PART_ThumbTopLeftCorner, this) as Thumb;
            if (_topLeftThumb != null)
                _topLeftThumb.DragDelta += ThumbTopLeftCorner_DragDelta;

            if (_bottomLeftThumb != null)
                _bottomLeftThumb.DragDelta -= ThumbBottomLeftCorner_DragDelta;
            _bottomLeftThumb = Template.FindName(PART_ThumbBottomLeftCorner, this) as Thumb;
            if (_bottomLeftThumb != null)
                _bottomLeftThumb.DragDelta += ThumbBottomLeftCorner_DragDelta;

            if (_rightThumb != null)
                _rightThumb.DragDelta -= ThumbRight_DragDelta;
            _rightThumb = Template.FindName(PART_ThumbRight, this) as Thumb;
            if (_rightThumb != null)
                _rightThumb.DragDelta += ThumbRight_DragDelta;

            if (_leftThumb != null)
                _leftThumb.DragDelta -= ThumbLeft_DragDelta;
            _leftThumb = Template.FindName(PART_ThumbLeft, this) as Thumb;
            if (_leftThumb != null)
                _leftThumb.DragDelta += ThumbLeft_DragDelta;
        }

        /// <summary>
        /// These fallbacks apply when MinHeight or MinWidth is effectively zero, which is WPF's
        /// default, so an unconfigured window cannot be resized below 100 by 100.
        /// </summary>
        private double DefaultMinHeight => 100;
        private double DefaultMinWidth => 100;

        /// <summary>
        /// A positive delta moves the top edge down and shrinks the window, and a negative one
        /// grows it upward. For example, with Top=50, Height=300 and min 100, a delta of -80 is
        /// clamped to -50, giving Top 0 and Height 350. A delta of 250 is clamped to 200, giving
        /// Top 250 and Height 100.
        /// </summary>
        private void ChangeTopCoordinate(double top)
        {
            double minHeight = Math.Abs(MinHeight) > CalvaZa.Tools.GlobalConstants.epsilon ? MinHeight : DefaultMinHeight;
            // An automatic (NaN) height would turn the arithmetic below into NaN, so the current
            // rendered height is fixed first.
            if (double.IsNaN(Height))
                Height = ActualHeight;
            // The top edge cannot move above screen coordinate 0.
            if (Top + top < 0)
            {
                top = -Top;
            }
            // The minimum check applies only when shrinking, so growing is never capped by this
            // method.
            if (Math.Sign(top) > 0 && Height - top < minHeight)
            {
                top = Height - minHeight;
            }

            Top += top;
            Height -= top;
        }

        /// <summary>
        /// Only shrinking is clamped. For example, with Height=150 and min 100, a delta of -80
        /// becomes -50 and the height ends at 100. Positive deltas grow the window without an upper
        /// bound here.
        /// </summary>
        private void ChangeBottomCoordinate(double bottom)
        {
            double minHeight = Math.Abs(MinHeight) > CalvaZa.Tools.GlobalConstants.epsilon ? MinHeight : DefaultMinHeight;
            if (double.IsNaN(Height))
                Height = ActualHeight;
            if (Math.Sign(bottom) < 0 && Height + bottom < minHeight)
            {
                bottom = minHeight - Height;
            }

            Height += bottom;
        }

        /// <summary>
        /// Mirrors ChangeTopCoordinate on the horizontal axis. Left is clamped at 0, and a
        /// shrinking delta stops at the minimum width, so the right edge stays where it was.
        /// </summary>
        private void ChangeLeftCoordinate(double left)
        {
            double minWidth = Math.Abs(MinWidth) > CalvaZa.Tools.GlobalConstants.epsilon ? MinWidth : DefaultMinWidth;
            if (double.IsNaN(Width))
                Width = ActualWidth;
            if (Left + left < 0)
            {
                left = -Left;
            }
            if (Math.Sign(left) > 0 && Width - left < minWidth)
            {
                left = Width - minWidth;
            }

            Left += left;
            Width -= left;
        }

        /// <summary>
        /// Mirrors ChangeBottomCoordinate. For example, with Width=120 and min 100, a delta of -40
        /// becomes -20 and the width ends at 100.
        /// </summary>
        private void ChangeRightCoordinate(double right)
        {
            double minWidth = Math.Abs(MinWidth) > CalvaZa.Tools.GlobalConstants.epsilon ? MinWidth : DefaultMinWidth;
            if (double.IsNaN(Width))
                Width = ActualWidth;
            if (Math.Sign(right) < 0 && Width + right < minWidth)
            {
                right = minWidth - Width;
            }

            Width += right;
        }
        #endregion

        /// <summary>
        /// Keeps at most one DockingControl attached. The old one is detached before the new one is
        /// cast and attached. Content that is not a DockingControl leaves _content null, and
        /// nothing is attached.
        /// </summary>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);

            if (_content != null)
            {
                _content.DetachWindow(this);
            }

            _content = newContent as DockingControl;

            if (_content != null)
            {
                // WPF allows AllowsTransparency to change only before the window is first shown,
                // so a DockingControl must become the content before Show. CreateContainer follows
                // this order.
                AllowsTransparency = _content.AllowsTransparency;
                _content.AttachWindow(this);
                // Marks the hosted control as living in a floating window once it has been
                // attached.
                _content.IsWindow = true;
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            // The resizer is created before base.OnInitialized, so handlers of the Initialized
            // event can already use the resize and drag methods.
            _resizer = new WindowResizer(this);
            base.OnInitialized(e);
        }

        /// <summary>
        /// Each edge thumb maps to one Change*Coordinate call, which applies its own clamping.
        /// </summary>
        private void ThumbBottom_DragDelta(object sender, DragDeltaEventArgs e)
        {
            ChangeBottomCoordinate(e.VerticalChange);
        }

        private void ThumbTop_DragDelta(object sender, DragDeltaEventArgs e)
        {
            ChangeTopCoordinate(e.VerticalChange);
        }

        /// <summary>
        /// Corner thumbs combine the two edge adjustments. Each axis is clamped independently, so
        /// one axis can stop at its minimum while the other keeps moving.
        /// </summary>
        private void ThumbBottomRightCorner_DragDelta(object sender, DragDeltaEventArgs e)
        {
            ChangeRightCoordinate(e.HorizontalChange);
            ChangeBottomCoordinate(e.VerticalChange);
        }
        private void ThumbTopRightCorner_DragDelta(object sender, DragDeltaEventArgs e)
        {
            ChangeRightCoordinate(e.HorizontalChange);
            ChangeTopCoordinate(e.VerticalChange);
        }
        private void ThumbTopLeftCorner_DragDelta(object sender, DragDeltaEventArgs e)
        {
            ChangeLeftCoordinate(e.HorizontalChange);
            ChangeTopCoordinate(e.VerticalChange);
        }
        private void ThumbBottomLeftCorner_DragDelta(object sender, DragDeltaEventArgs e)
        {
            ChangeLeftCoordinate(e.HorizontalChange);
            ChangeBottomCoordinate(e.VerticalChange);
        }

        private void ThumbRight_DragDelta(object sender, DragDeltaEventArgs e)
        {
            ChangeRightCoordinate(e.HorizontalChange);
        }

        private void ThumbLeft_DragDelta(object sender, DragDeltaEventArgs e)
        {
            ChangeLeftCoordinate(e.HorizontalChange);
        }

        /// <summary>
        /// Template part events are routed through the protected virtual On* methods, so derived
        /// windows can change header, icon and close behaviour by overriding them.
        /// </summary>
        private void WindowControl_HeaderDragDelta(object sender, DragDeltaEventArgs e)
        {
            OnHeaderDragDelta(e);
        }

        private void WindowControl_HeaderIconDoubleClicked(object sender, MouseButtonEventArgs e)
        {
            OnHeaderIconDoubleClicked(e);
        }

        private void WindowControl_CloseButtonClicked(object sender, RoutedEventArgs e)
        {
            OnCloseButtonClicked(e);
        }

        private void WindowControl_HeaderMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OnHeaderMouseLeftButtonUp(e);
        }

        #region IXmlSerializable Members

        /// <summary>
        /// Returning null is the usual IXmlSerializable answer when no schema is provided.
        /// </summary>
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads back what WriteXml writes: one "DockingWindow.Property" element per value. A
        /// saved binding is bound again; the hosted control comes back as Content.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            // An empty wrapper element carries no properties, so nothing is applied. Otherwise
            // Read steps inside the wrapper, and the loop processes each child element.
            reader.MoveToContent();
            if (reader.IsEmptyElement)
                return;
            reader.Read();
            while (reader.MoveToContent() == System.Xml.XmlNodeType.Element)
            {
                // The prefix up to the first dot is dropped, so "DockingWindow.Caption" yields
                // "Caption". A name without a dot is used whole, because IndexOf returns -1 and -1
                // + 1 = 0. Any type prefix written by a subclass is accepted the same way.
                string name = reader.LocalName.Substring(reader.LocalName.IndexOf('.') + 1);
                // The value is loaded before the name is checked. An element whose name matches no
                // dependency property on this type is still read and then ignored.
                object value = CalvaZa.Tools.XML.XmlObjectReader.Load(reader);
                var descriptor = System.ComponentModel.DependencyPropertyDescriptor.FromName(name, GetType(), GetType());
                if (descriptor != null)
                {
                    // A stored binding is reattached as a live binding, so the property tracks its
                    // source again instead of holding a fixed value.
                    if (value is BindingBase binding)
                        BindingOperations.SetBinding(this, descriptor.DependencyProperty, binding);
                    else
                        SetValue(descriptor.DependencyProperty, value);
                }
                reader.Read();
            }
        }

        /// <summary>
        /// Walks only locally set values, not defaults or style values. Each value that passes the
        /// name filter becomes one element named "TypeName.Property", which ReadXml splits again at
        /// the dot.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            var localValueEnumerator = GetLocalValueEnumerator();
            while (localValueEnumerator.MoveNext())
            {
                // A property is written if the IsSerialize check accepts its name or if it is one
                // of the fixed names listed here.
                if (this.IsSerialize(localValueEnumerator.Current.Property.Name) || localValueEnumerator.Current.Property.Name.Equals("Caption") || localValueEnumerator.Current.Property.Name.Equals("Content") || localValueEnumerator.Current.Property.Name.Equals("Tag") ||
                localValueEnumerator.Current.Property.Name.Equals("Visible") || localValueEnumerator.Current.Property.Name.Equals("Top") || localValueEnumerator.Current.Property.Name.Equals("Left") || localValueEnumerator.Current.Property.Name.Equals("Width") ||
               localValueEnumerator.Current.Property.Name.Equals("Height") || localValueEnumerator.Current.Property.Name.Equals("IsEnabled") || localValueEnumerator.Current.Property.Name.Equals("DisableDocking"))
                {
                    // Values that serialize themselves are handed to the object writer, which
                    // presumably pairs with the loader in ReadXml.
                    if (localValueEnumerator.Current.Value is System.Xml.Serialization.IXmlSerializable)
                    {
                        writer.WriteStartElement(string.Format("{0}.{1}", GetType().Name, localValueEnumerator.Current.Property.Name));
                        CalvaZa.Tools.XML.XmlObjectWriter.Save(localValueEnumerator.Current.Value, writer);
                        writer.WriteEndElement();
                    }
                    else if (localValueEnumerator.Current.Value is System.Windows.Data.BindingExpression)
                    {
                        EditorHelper.Register<BindingExpression, BindingConvertor>();

                        var value = localValueEnumerator.Current.Value as System.Windows.Data.BindingExpression;
                        var binding = value.ParentBinding;

                        if (binding != null)
                        {
                            writer.WriteStartElement(string.Format("{0}.{1}", GetType().Name, localValueEnumerator.Current.Property.Name));
                            // The manager writes XAML directly into the open property element, so
                            // the markup ends up nested under "TypeName.Property".
                            System.Windows.Markup.XamlDesignerSerializationManager serManager = new System.Windows.Markup.XamlDesignerSerializationManager(writer);
                            serManager.XamlWriterMode = System.Windows.Markup.XamlWriterMode.Expression;
                            string ss = System.Windows.Markup.XamlWriter.Save(binding);
                            System.Windows.Markup.XamlWriter.Save(binding, serManager);
                            writer.WriteEndElement();
                        }
                    }
                    else if (localValueEnumerator.Current.Value is System.Windows.Data.MultiBindingExpression)
                    {
                        EditorHelper.Register<BindingExpression, BindingConvertor>();

                        var value = localValueEnumerator.Current.Value as System.Windows.Data.MultiBindingExpression;
                        var multiBinding = value.ParentMultiBinding;

                        if (multiBinding != null)
                        {
                            writer.WriteStartElement(string.Format("{0}.{1}", GetType().Name, localValueEnumerator.Current.Property.Name));
                            System.Windows.Markup.XamlDesignerSerializationManager serManager = new System.Windows.Markup.XamlDesignerSerializationManager(writer);
                            serManager.XamlWriterMode = System.Windows.Markup.XamlWriterMode.Expression;
                            System.Windows.Markup.XamlWriter.Save(multiBinding, serManager);
                            writer.WriteEndElement();
                        }
                    }
                    else if (localValueEnumerator.Current.Value is System.Windows.Expression)
                    {
                        EditorHelper.Register<BindingExpression, BindingConvertor>();

                        var value = localValueEnumerator.Current.Value as System.Windows.Expression;

                        System.Windows.Markup.ResourceReferenceExpressionConverter converter = new System.Windows.Markup.ResourceReferenceExpressionConverter();
                        System.Windows.Markup.MarkupExtension ext = converter.ConvertTo(value, typeof(System.Windows.Markup.MarkupExtension)) as System.Windows.Markup.MarkupExtension;

                        writer.WriteStartElement(string.Format("{0}.{1}", GetType().Name, localValueEnumerator.Current.Property.Name));
                        System.Windows.Markup.XamlDesignerSerializationManager serManager = new System.Windows.Markup.XamlDesignerSerializationManager(writer);
                        serManager.XamlWriterMode = System.Windows.Markup.XamlWriterMode.Expression;
                        System.Windows.Markup.XamlWriter.Save(ext, serManager);
                        writer.WriteEndElement();
                    }
                    else
                    {
                        EditorHelper.Register<BindingExpression, BindingConvertor>();

                        writer.WriteStartElement(string.Format("{0}.{1}", GetType().Name, localValueEnumerator.Current.Property.Name));
                        System.Windows.Markup.XamlDesignerSerializationManager serManager = new System.Windows.Markup.XamlDesignerSerializationManager(writer);
                        serManager.XamlWriterMode = System.Windows.Markup.XamlWriterMode.Expression;
                        // If the value cannot be written as XAML, its ToString text is stored
                        // instead. A null value is written as an empty string, because
                        // XamlWriter.Save rejects null.
                        try
                        {
                            System.Windows.Markup.XamlWriter.Save(localValueEnumerator.Current.Value, serManager);
                        }
                        catch
                        {
                            if (localValueEnumerator.Current.Value != null)
                                writer.WriteString(localValueEnumerator.Current.Value.ToString());
                            else
                                writer.WriteString("");
                        }
                        writer.WriteEndElement();
                    }
                }
            }
        }

        #endregion

        #region "WindowResizer"
        /// <summary>
        /// Mouse-event-shaped wrappers so template elements can hook up resizing and dragging
        /// directly. Each call delegates to the resizer created in OnInitialized.
        /// </summary>
        public void DisplayResizeCursor(object sender, MouseEventArgs e)
        {
            _resizer.displayResizeCursor(sender);
        }
        public void ResetCursor(object sender, MouseEventArgs e)
        {
            _resizer.resetCursor();
        }
        /// <summary>
        /// Forwards the element that raised the event, so the resizer can tell which border or grip
        /// was pressed.
        /// </summary>
        public void Resize(object sender, MouseButtonEventArgs e)
        {
            _resizer.resizeWindow(sender);
        }
        public void Drag(object sender, MouseButtonEventArgs e)
        {
            _resizer.dragWindow();
        }
        #endregion

        #region Dependency Properties
        /// <summary>
        /// Identifies the <see cref="Caption"/> dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty CaptionProperty = System.Windows.DependencyProperty.Register("Caption", typeof(string), typeof(DockingWindow), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Identifies the <see cref="CaptionForegroundProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CaptionForegroundProperty = DependencyProperty.Register("CaptionForeground", typeof(Brush), typeof(DockingWindow), new UIPropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="CaptionShadowBrushProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CaptionShadowBrushProperty = DependencyProperty.Register("CaptionShadowBrush", typeof(Brush), typeof(DockingWindow), new UIPropertyMetadata(new SolidColorBrush(Color.FromArgb(0xB3, 0xFF, 0xFF, 0xFF))));

        /// <summary>
        /// Identifies the <see cref="CaptionIconProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CaptionIconProperty = DependencyProperty.Register("CaptionIcon", typeof(ImageSource), typeof(DockingWindow), new UIPropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="CloseButtonStyleProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CloseButtonStyleProperty = DependencyProperty.Register("CloseButtonStyle", typeof(System.Windows.Style), typeof(DockingWindow), new UIPropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="ButtonRegionBackgroundProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ButtonRegionBackgroundProperty = DependencyProperty.Register("ButtonRegionBackground", typeof(System.Windows.Media.Brush), typeof(DockingWindow), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="WindowBackgroundProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty WindowBackgroundProperty = DependencyProperty.Register("WindowBackground", typeof(System.Windows.Media.Brush), typeof(DockingWindow), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="WindowBorderBrushProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty WindowBorderBrushProperty = DependencyProperty.Register("WindowBorderBrush", typeof(System.Windows.Media.Brush), typeof(DockingWindow), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="WindowBorderThicknessProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty WindowBorderThicknessProperty = DependencyProperty.Register("WindowBorderThickness", typeof(System.Windows.Thickness), typeof(DockingWindow), new PropertyMetadata(new Thickness(0.0)));

        /// <summary>
        /// Identifies the <see cref="WindowInactiveBackgroundProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty WindowInactiveBackgroundProperty = DependencyProperty.Register("WindowInactiveBackground", typeof(System.Windows.Media.Brush), typeof(DockingWindow), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="WindowOpacityProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty WindowOpacityProperty = DependencyProperty.Register("WindowOpacity", typeof(double), typeof(DockingWindow), new PropertyMetadata(1.0));

        /// <summary>
        /// Блокировка докирования
        /// </summary>
        public static readonly DependencyProperty DisableDockingProperty = DependencyProperty.Register("DisableDocking", typeof(bool), typeof(DockingWindow), new UIPropertyMetadata(false));
        #endregion
    }
}
