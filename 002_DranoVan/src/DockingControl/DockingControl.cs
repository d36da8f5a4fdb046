/*
 * Hosts content that can sit docked in a SplitterGrid under a DockManager or float in its own
 * DockingWindow, and can write its locally set properties out as XAML-style XML. Close and float
 * requests arrive through lazily built RelayCommands or through two static RoutedCommands bound in
 * OnInitialized. Closing runs the cancellable Closing event and OnClosing, then removes the
 * control from its SplitterGrid and raises Closed. ShowAsWindow finds the splitter and manager in
 * the visual tree, detaches the control from its parent and hands it to DockingWindow.Show, and
 * CloseWindow undoes that. Presses, touches and window header drags are reported to the
 * DockManager held in ParentGrid, which drives the drag and drop.
 */
using DranoVan.Windows;
using DranoVan.Windows.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace DranoVan.DockingControl
{
    /// <summary>
    /// Класс - вкладка
    /// </summary>
    public class DockingControl : LocalizationControl, IDisposable, IXmlSerializable
    {
        /// <summary>
        /// Shared by every instance. They are created in the static constructor and bound per
        /// instance in OnInitialized, where both CanExecute handlers always allow execution.
        /// </summary>
        public static RoutedCommand StaticShowAsWindowCommand = null;
        public static RoutedCommand StaticCloseCommand = null;

        /// <summary>
        /// Rectangle for the floating window, kept for the life of the control. ShowAsWindow
        /// refills it from passed settings or from the on-screen bounds of the host, and otherwise
        /// leaves the last values in place.
        /// </summary>
        private readonly DockingWindowSettings _windowSettings = null;

        /// <summary>
        /// Built on first access. Each runs the same handler as its routed command, with the
        /// command parameter as sender and null event args, which neither handler reads.
        /// </summary>
        private ICommand _showAsWindowCommand = null;
        private ICommand _closeCommand = null;

        /// <summary>
        /// Pairs of namespace prefix (Key) and clr-namespace string (Value), kept in descending
        /// order of Value by FindIndex and GetKeyName. It lives as long as the control, so a
        /// namespace keeps its prefix across repeated WriteXml calls.
        /// </summary>
        private List<KeyValuePair<string, string>> _ns_list = null;

        public ICommand ShowAsWindowCommand
        {
            get
            {
                if (_showAsWindowCommand == null)
                {
                    _showAsWindowCommand = new RelayCommand(param => DoShowAsWindowCommand(param, null));
                }
                return _showAsWindowCommand;
            }
        }
        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    _closeCommand = new RelayCommand(param => DoCloseCommand(param, null));
                }

                return _closeCommand;
            }
        }

        /// <summary>
        /// Тип данных
        /// </summary>
        [Category("Docking Attributes")]
        [Description("Тип данных")]
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(Object), typeof(DockingControl), new FrameworkPropertyMetadata(""));
        public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(DockingControl), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty HideCloseButtonProperty = DependencyProperty.Register("HideCloseButton", typeof(bool?), typeof(DockingControl), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty IsHideHeaderProperty = DependencyProperty.Register("IsHideHeader", typeof(Boolean), typeof(DockingControl), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty HasHeaderProperty = DependencyProperty.Register("HasHeader", typeof(bool), typeof(DockingControl), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty IsWindowProperty = DependencyProperty.Register("IsWindow", typeof(bool), typeof(DockingControl), new FrameworkPropertyMetadata(false));

        [XmlSerializable()]
        public Object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        [XmlSerializable()]
        public DataTemplate HeaderTemplate
        {
            get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }

        [XmlSerializable()]
        public Boolean? HideCloseButton
        {
            get { return (Boolean?)GetValue(HideCloseButtonProperty); }
            set { SetValue(HideCloseButtonProperty, value); }
        }

        [XmlSerializable()]
        public Boolean IsHideHeader
        {
            get { return (Boolean)GetValue(IsHideHeaderProperty); }
            set { SetValue(IsHideHeaderProperty, value); }
        }

        [Bindable(false), Browsable(false)]
        public Boolean HasHeader => (Boolean)GetValue(HasHeaderProperty);

        [XmlSerializable()]
        public Boolean IsWindow
        {
            get { return (Boolean)GetValue(IsWindowProperty); }
            set { SetValue(IsWindowProperty, value); }
        }

        public static readonly DependencyProperty AllowsTransparencyProperty = DependencyProperty.Register("AllowsTransparency", typeof(Boolean), typeof(DockingControl), new FrameworkPropertyMetadata(true, AllowsTransparencyPropertyChangedCallback));

        private static void AllowsTransparencyPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The value reaches a window only when the control is already hosted in a
            // DockingWindow that is not yet shown, as WPF rejects the change after that.
            // Otherwise it is just stored and passed on by ShowAsWindow.
            DockingWindow window = Window.GetWindow(d) as DockingWindow;
            if (window == null || PresentationSource.FromVisual(window) != null)
            {
                return;
            }
            window.AllowsTransparency = (Boolean)e.NewValue;
        }

        [XmlSerializable()]
        public Boolean AllowsTransparency
        {
            get { return (Boolean)GetValue(AllowsTransparencyProperty); }
            set { SetValue(AllowsTransparencyProperty, value); }
        }

#region Реализация событий, использующихся для имитации контрола TabItem
        public event EventHandler Closed;

        public event CancelEventHandler Closing;

        static DockingControl()
        {
            // Points the default style key at this type, so the control takes its look from the
            // theme style keyed by DockingControl rather than from its base class.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DockingControl), new FrameworkPropertyMetadata(typeof(DockingControl)));
            StaticShowAsWindowCommand = new RoutedCommand();
            StaticCloseCommand = new RoutedCommand();
        }

        /// <summary>
        /// конструктор
        /// </summary>
        public DockingControl()
        {
            _windowSettings = new DockingWindowSettings();
        }

        protected override void OnInitialized(EventArgs e)
        {
            // The view model gets this control as its Parent, except a MainWindowViewModel, which
            // is left untouched. This happens before the base call and before the command bindings
            // below are added.
            if (DataContext != null && DataContext is ViewModelBase && !(DataContext is MainWindowViewModel))
            {
                ((ViewModelBase)DataContext).Parent = this;
            }
            base.OnInitialized(e);

            // Bindings are added per instance, so the static commands reach this control when
            // routed from its template or content.
            CommandBindings.Add(new CommandBinding(StaticCloseCommand, DoCloseCommand, CanClose));
            CommandBindings.Add(new CommandBinding(StaticShowAsWindowCommand, DoShowAsWindowCommand, CanShowAsWindow));
        }

        private void DoCloseCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // One args object goes first to Closing subscribers and then to OnClosing. A cancel
            // from a subscriber returns before OnClosing runs.
            CancelEventArgs args = new CancelEventArgs();

            if (Closing != null)
            {
                Closing(this, args);
                if (args.Cancel)
                {
                    return;
                }
            }

            OnClosing(args);

            if (args.Cancel)
            {
                return;
            }

            // Walks up the logical tree to the SplitterGrid holding this control. When an ancestor
            // sits in a SplitterGrid's template, its TemplatedParent is taken instead, because
            // template elements link to the grid through TemplatedParent rather than Parent.
            FrameworkElement element = Parent as FrameworkElement;
            var ss = element.TemplatedParent;

            while ((element is SplitterGrid) == false && element != null)
            {
                if (element.TemplatedParent != null && element.TemplatedParent is SplitterGrid)
                {
                    element = element.TemplatedParent as FrameworkElement;
                    break;
                }
                element = element.Parent as FrameworkElement;
            }

            // With no SplitterGrid found the close stops here. Closing subscribers and OnClosing
            // have already run, but Closed is not raised.
            if (element == null)
            {
                return;
            }

            ((SplitterGrid)element).Items.Remove(this);

            // Unloaded is raised by hand right after the removal, before Closed and OnClosed.
            RaiseEvent(new RoutedEventArgs(Control.UnloadedEvent));

            if (Closed != null)
            {
                Closed(this, new EventArgs());
            }

            OnClosed(new EventArgs());
		}

        private void CanClose(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void DoShowAsWindowCommand(object sender, ExecutedRoutedEventArgs e)
        {
            ShowAsWindow();
        }

        protected virtual void CanShowAsWindow(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Sets the DockManager that receives drag and drop calls. OnApplyTemplate and ShowAsWindow
        /// may also set it.
        /// </summary>
        public void SetParentGrid(DockManager grid)
        {
            this.ParentGrid = grid;
        }

        private DockingWindow _window = null;
        /// <summary>
        /// Returns the floating window only while IsWindow is true. ShowAsWindow sets IsWindow as
        /// its last step, and CloseWindow clears it.
        /// </summary>
        public DockingWindow GetWindow()
        {
            return (IsWindow == false ? null : _window);
        }
        private DockManager ParentGrid = null;
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Looks for the DockManager above this control, following TemplatedParent where there
            // is one and the logical Parent otherwise. If none is found, ParentGrid keeps whatever
            // SetParentGrid or ShowAsWindow gave it.
            DependencyObject t_par = this.Parent;
            while (t_par != null)
            {
                if (t_par is DockManager)
                {
                    break;
                }
                else if (t_par is FrameworkElement && (t_par as FrameworkElement).TemplatedParent != null)
                {
                    t_par = (t_par as FrameworkElement).TemplatedParent;
                }
                else
                    t_par = (t_par as FrameworkElement).Parent;
            }
            if(t_par is DockManager)
                this.ParentGrid = t_par as DockManager;

            // DockTitleName is the draggable title part of the template. A template without it
            // gets no press or touch drag.
            var dockTitle = this.GetTemplateChild("DockTitleName") as FrameworkElement;
            if (dockTitle != null)
            {
                dockTitle.MouseLeftButtonDown += dockTitle_MouseLeftButtonDown;
                dockTitle.TouchDown += dockTitle_TouchDown;
            }
        }

        void dockTitle_TouchDown(object sender, TouchEventArgs e)
        {
            // Removing before adding keeps TouchEnter subscribed only once, however many touches
            // came first.
            var dockTitle = this.GetTemplateChild("DockTitleName") as FrameworkElement;
            dockTitle.TouchEnter -= dockTitle_TouchEnter;
            dockTitle.TouchEnter += dockTitle_TouchEnter;
        }

        void dockTitle_TouchEnter(object sender, TouchEventArgs e)
        {
            // The drag starts once per touch. TouchEnter unsubscribes itself, and any pending
            // mouse-move subscription from a press is dropped, so the same gesture does not start
            // a second drag.
            var dockTitle = this.GetTemplateChild("DockTitleName") as FrameworkElement;
            dockTitle.TouchEnter -= dockTitle_TouchEnter;
            dockTitle.PreviewMouseMove -= dockTitle_PreviewMouseMove;
            if (this.ParentGrid != null)
                this.ParentGrid.OnDockingWindowDrag(this);
        }

        /// <summary>
        /// Each press subscribes to the next mouse move, once however many presses came before.
        /// The first move with the left button down unsubscribes again, so only one drag starts
        /// per press.
        /// </summary>
        void dockTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var dockTitle = this.GetTemplateChild("DockTitleName") as FrameworkElement;
            dockTitle.PreviewMouseMove -= dockTitle_PreviewMouseMove;
            dockTitle.PreviewMouseMove += dockTitle_PreviewMouseMove;
        }

        void dockTitle_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // A move with the button released keeps the subscription, so the drag waits for a
            // later move with the button held.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            var dockTitle = this.GetTemplateChild("DockTitleName") as FrameworkElement;
            dockTitle.PreviewMouseMove -= dockTitle_PreviewMouseMove;
            if (this.ParentGrid != null)
                this.ParentGrid.OnDockingWindowDrag(this);
        }

        /// <summary>
        /// Всплывающее окно
        /// </summary>
        public void ShowAsWindow(Window pWindow = null, DockManager manager = null, DockingWindowSettings windowSettings = null)
        {
            // Already floating, so the existing window is kept and nothing changes.
            if (_window != null)
                return;

            // The value is read before the control leaves its host, so it can be passed to
            // DockingWindow.Show unchanged.
            bool tr = this.AllowsTransparency;
            // The owner defaults to the window containing the parent, or to the application's main
            // window when the control has no parent.
            if(pWindow == null)
                pWindow = this.Parent != null ? Window.GetWindow(this.Parent) : Application.Current.MainWindow;
            Point size = new Point(0, 0);
            SplitterGrid ParentSplitter = null;
            // Walks the visual tree up from the parent to the nearest SplitterGrid.
            FrameworkElement FE = this.Parent as FrameworkElement;
            while (FE != null && !(FE is SplitterGrid))
            {
                FE = VisualTreeHelper.GetParent(FE) as FrameworkElement;
            }
            if (FE != null)
                ParentSplitter = (SplitterGrid)FE;
            // The manager search continues from the splitter. So with no SplitterGrid above the
            // control and no manager passed, manager stays null and the method returns below
            // without moving the control.
            if (manager == null)
            {
                while (FE != null && !(FE is DockManager))
                {
                    FE = VisualTreeHelper.GetParent(FE) as FrameworkElement;
                }
                manager = FE as DockManager;
            }
            DependencyObject t_dataObject = null;
            // Finds the nearest element whose DataContext is set, starting at the manager itself.
            // The window's DataContext is bound to that element later, so floating content keeps
            // the same context.
            FrameworkElement FE1 = manager;
            while (FE1 != null && FE1.DataContext == null)
            {
                FE1 = VisualTreeHelper.GetParent(FE1) as FrameworkElement;
            }
            if (FE1 != null)
                t_dataObject = FE1;

            // Passed settings give the rectangle directly. Otherwise the whole splitter is
            // measured, or this control when it has a parent but no splitter, using its top-left
            // corner in screen coordinates and its actual size. With neither, the previous
            // rectangle stays.
            if (windowSettings != null)
            {
                _windowSettings.Height = windowSettings.Height;
                _windowSettings.Width = windowSettings.Width;
                _windowSettings.Top = windowSettings.Top;
                _windowSettings.Left = windowSettings.Left;
            }
            else
            {
                FrameworkElement SizeReferensElement = null;
                if(ParentSplitter != null)
                {
                    SizeReferensElement = ParentSplitter;
                }
                else if (this.Parent != null)
                {
                    SizeReferensElement = this;
                }
                if (SizeReferensElement != null)
                {
                    _windowSettings.Left = SizeReferensElement.PointToScreen(size).X;
                    _windowSettings.Top = SizeReferensElement.PointToScreen(size).Y;
                    _windowSettings.Height = SizeReferensElement.ActualHeight;
                    _windowSettings.Width = SizeReferensElement.ActualWidth;
                }
            }

            // Without a manager no window can be created, so the control stays where it is.
            if (manager == null)
                return;

            // The control is detached from every kind of parent before DockingWindow.Show takes
            // it, because a WPF element can have only one logical parent.
            if (ParentSplitter != null)
            {
                ParentSplitter.Items.Remove(this);
            }

            if (this.Parent != null && typeof(ContentControl).IsAssignableFrom(this.Parent.GetType()))
            {
                ((ContentControl)this.Parent).Content = null;
            }

            if (this.Parent != null && typeof(ItemsControl).IsAssignableFrom(this.Parent.GetType()))
            {
                ((ItemsControl)this.Parent).Items.Remove(this);
            }

            // Writing back the value read earlier leaves it unchanged, so no change callback runs.
            // It does become a local value, which WriteXml enumerates.
            this.AllowsTransparency = tr;
            // A manager found or passed here also becomes the drag target, unless one was already
            // set.
            if (ParentGrid == null)
                ParentGrid = manager;
            _window = DockingWindow.Show(pWindow,
                                             this,
                                             _windowSettings.Left,
                                             _windowSettings.Top,
                                             _windowSettings.Width,
                                             _windowSettings.Height,
                                             tr);
            manager.AddWindowToList(_window);
            if (t_dataObject != null)
            {
                var binding = new System.Windows.Data.Binding()
                {
                    Source = t_dataObject,
                    Path = new PropertyPath("DataContext"),
                };
                _window.SetBinding(FrameworkElement.DataContextProperty, binding);
            }

            // The window's Closing and Closed are forwarded as this control's events. CloseWindow
            // unhooks them first, so a close from code raises neither.
            _window.Closing += _window_Closing;
            _window.Closed += _window_Closed;
            _window.Resources = manager.WindoswResources;

            IsWindow = true;
		}

        /// <summary>
        /// Forwards the window's Closed to this control's Closed subscribers and then to OnClosed,
        /// passing the window's event args.
        /// </summary>
        private void _window_Closed(object sender, EventArgs e)
        {
            if (Closed != null)
            {
                Closed(this, e);
            }
            OnClosed(e);
        }

        /// <summary>
        /// Shares the window's CancelEventArgs, so a cancel from Closing subscribers or OnClosing
        /// keeps the window open. As in DoCloseCommand, a subscriber's cancel skips OnClosing.
        /// </summary>
        private void _window_Closing(object sender, CancelEventArgs e)
        {
            if (Closing != null)
                Closing(this, e);
            if (e.Cancel)
            {
                return;
            }
            OnClosing(e);
        }

        /// <summary>
        /// Subscribes to the window's header drag and release, so a floating window's drag is
        /// reported to ParentGrid. DetachWindow removes the same handlers.
        /// </summary>
        internal void AttachWindow(DockingWindow window)
        {
            window.HeaderDragDeltaEvent += AttachedWindow_HeaderDragDeltaEvent;
            window.HeaderMouseLeftButtonUpEvent += AttachedWindow_HeaderMouseLeftButtonUpEvent;
        }

        internal void DetachWindow(DockingWindow window)
        {
            window.HeaderDragDeltaEvent -= AttachedWindow_HeaderDragDeltaEvent;
            window.HeaderMouseLeftButtonUpEvent -= AttachedWindow_HeaderMouseLeftButtonUpEvent;
        }

        void AttachedWindow_HeaderDragDeltaEvent(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // The cursor position comes from the native GetCursorPos in screen pixels rather than
            // from the drag offsets, so ParentGrid receives an absolute point.
            NativeMethods.POINT lpPoint;
            NativeMethods.GetCursorPos(out lpPoint);
            Point absPoint = new Point(lpPoint.X, lpPoint.Y);
            MouseEventArgs mouseEventArgs = new MouseEventArgs(Mouse.PrimaryDevice, 0);
            if (ParentGrid != null)
            {
                ParentGrid.OnDockingWindowDragMove(this, absPoint);
            }
        }

        void AttachedWindow_HeaderMouseLeftButtonUpEvent(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only a released button counts as a drop.
            if (ParentGrid != null && e.ButtonState == MouseButtonState.Released)
            {
                ParentGrid.OnDockingWindowDrop(this);
            }
        }

        /// <summary>
        /// Applies the same drop check to a header release that arrives through a direct call
        /// rather than through the attached window's event.
        /// </summary>
        internal void OnHeaderMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (ParentGrid != null && e.ButtonState == MouseButtonState.Released)
            {
                ParentGrid.OnDockingWindowDrop(this);
            }
        }

        public void CloseWindow()
        {
            // When ShowAsWindow did not create the window, a DockingWindow that is the direct
            // parent is closed instead.
            if (this._window == null)
                this._window = this.Parent as DockingWindow;
			if (_window != null)
			{
                // Unhooked before Close, so a close from code raises neither this control's
                // Closing nor Closed, and no subscriber can cancel it.
                _window.Closing -= _window_Closing;
                _window.Closed -= _window_Closed;

                // Clearing Content releases the control from the window, so it can be given a new
                // parent.
                _window.Content = null;
                _window.Close();
                DetachWindow(_window);
                // Unloaded is raised on the window by hand after it is closed and detached.
                _window.RaiseEvent(new RoutedEventArgs(Control.UnloadedEvent));
                _window = null;
            }

            // The title part is made visible and its row sized Auto again, whatever state they
            // were in while floating.
            var dockTitle = this.GetTemplateChild("DockTitleName") as UIElement;
            if (dockTitle != null)
            {
                dockTitle.Visibility = Visibility.Visible;
            }

            var dockTitleWindowGrid = this.GetTemplateChild("DockTitleNameDefinition") as RowDefinition;
            if (dockTitleWindowGrid != null)
            {
                dockTitleWindowGrid.Height = new GridLength(1, GridUnitType.Auto);
            }
            IsWindow = false;
        }

        protected virtual void OnClosed(EventArgs e)
        {
        }

        protected virtual void OnClosing(CancelEventArgs e)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~DockingControl()
        {
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
            }
        }
		#endregion

		#region Реализация IXmlSerializable
		/// <summary>
		/// IXmlSerializable callers expect null here.
		/// </summary>
		public XmlSchema GetSchema()
        {
            return null;
        }

        public virtual void ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            string elementName = reader.LocalName;
            bool isEmptyElement = reader.IsEmptyElement;

            if (reader.IsEmptyElement)
            {
                return;
            }
        }

        public virtual void WriteXml(XmlWriter writer)
        {
            // Makes two passes over the local values. The first declares a namespace prefix for
            // each property owned by a type this control is not, and must finish first because
            // XmlWriter accepts attributes only before any child element. The second writes each
            // value as a property element.
            LocalValueEnumerator local_enumerator = GetLocalValueEnumerator();
            Dictionary<DependencyProperty, string> dictionary = new Dictionary<DependencyProperty, string>();
            Type dockingType = this.GetType();

            while (local_enumerator.MoveNext())
            {
                // Both passes apply the same TestProperty filter, so they see the same set of
                // properties.
                if (false == TestProperty(local_enumerator.Current.Property))
                {
                    continue;
                }
                // Properties owned by this control's type, or by one of its bases, need no prefix.
                if (local_enumerator.Current.Property.OwnerType.IsInstanceOfType(this))
                {
                    continue;
                }
                // The namespace is written in XAML clr-namespace form, so an owner type in
                // namespace N of assembly A gives clr-namespace:N;assembly=A.
                string ns = string.Concat("clr-namespace:", local_enumerator.Current.Property.OwnerType.Namespace, ";assembly=", local_enumerator.Current.Property.OwnerType.Assembly.GetName().Name);
                string keyName = GetKeyName(ns);
                dictionary.Add(local_enumerator.Current.Property, keyName);
                writer.WriteAttributeString("xmlns", keyName, null, ns);
            }
            local_enumerator = GetLocalValueEnumerator();
            while (local_enumerator.MoveNext())
            {
                if (false == TestProperty(local_enumerator.Current.Property))
                {
                    continue;
                }

                // Bindings are saved as their Binding object in Expression mode, so the markup
                // written is the binding itself rather than its current value.
                if (local_enumerator.Current.Value is BindingExpression)
                {
                    BindingExpression bindingExpression = local_enumerator.Current.Value as BindingExpression;
                    Binding binding = bindingExpression.ParentBinding;

                    if (binding != null && WriteStartElement(writer, local_enumerator.Current.Property, dictionary))
                    {
                        XamlDesignerSerializationManager designerSerializationManager = new XamlDesignerSerializationManager(writer);
                        designerSerializationManager.XamlWriterMode = XamlWriterMode.Expression;

                        System.Windows.Markup.XamlWriter.Save(binding, designerSerializationManager);
                        writer.WriteEndElement();
                    }
                }
                else if (local_enumerator.Current.Value is System.Windows.Data.MultiBindingExpression)
                {
                    System.Windows.Data.MultiBindingExpression multiBindingExpression = local_enumerator.Current.Value as System.Windows.Data.MultiBindingExpression;
                    System.Windows.Data.MultiBinding multiBinding = multiBindingExpression.ParentMultiBinding;

                    if (multiBinding != null && WriteStartElement(writer, local_enumerator.Current.Property, dictionary))
                    {
                        XamlDesignerSerializationManager designerSerializationManager = new XamlDesignerSerializationManager(writer);
                        designerSerializationManager.XamlWriterMode = XamlWriterMode.Expression;

                        System.Windows.Markup.XamlWriter.Save(multiBinding, designerSerializationManager);
                        writer.WriteEndElement();
                    }
                }
                else if (local_enumerator.Current.Value is Expression)
                {
                    // Other expressions, such as resource references, are turned into a
                    // MarkupExtension by ResourceReferenceExpressionConverter before saving.
                    Expression expression = local_enumerator.Current.Value as Expression;
                    ResourceReferenceExpressionConverter expCode = new ResourceReferenceExpressionConverter();
                    MarkupExtension markupExtention = expCode.ConvertTo(expression, typeof(MarkupExtension)) as MarkupExtension;
                    if (WriteStartElement(writer, local_enumerator.Current.Property, dictionary))
                    {
                        XamlDesignerSerializationManager designerSerializationManager = new XamlDesignerSerializationManager(writer);
                        designerSerializationManager.XamlWriterMode = XamlWriterMode.Expression;

                        System.Windows.Markup.XamlWriter.Save(markupExtention, designerSerializationManager);
                        writer.WriteEndElement();
                    }
                }
                else
                {

                    EditorHelper.Register<BindingExpression, BindingConvertor>();

                    if (WriteStartElement(writer, local_enumerator.Current.Property, dictionary))
                    {
                        XamlDesignerSerializationManager designerSerializationManager = new XamlDesignerSerializationManager(writer);
                        designerSerializationManager.XamlWriterMode = XamlWriterMode.Expression;
                        try
                        {
                            // Values that XamlWriter cannot save fall back to ToString text, or to
                            // an empty string for null, so one value does not stop the whole
                            // write.
                            System.Windows.Markup.XamlWriter.Save(local_enumerator.Current.Value, designerSerializationManager);
                        }
                        catch
                        {
                            if (local_enumerator.Current.Value != null)
                                writer.WriteString(local_enumerator.Current.Value.ToString());
                            else
                                writer.WriteString("");
                        }
                        writer.WriteEndElement();
                    }
                }
            }
        }

        private bool TestProperty(DependencyProperty property)
        {
            // A property passes if the inherited IsSerialize check accepts it, or if it is named
            // DataContext, Tag, Visible or IsEnabled. Those names match whatever type owns the
            // property.
            if (true == this.IsSerialize(property.Name, property.OwnerType))
                return true;
            if (property.Name.Equals("DataContext"))
                return true;
            if (property.Name.Equals("Tag"))
                return true;
            if (property.Name.Equals("Visible"))
                return true;
            return property.Name.Equals("IsEnabled");
        }

        /// <summary>
        /// Returns the prefix already held for ns, or builds a new one from the list count. The
        /// count is written in base 25, lowest digit first, as the letters a to y: 0 gives a, 24
        /// gives y, 25 gives ab, 26 gives bb. Each count is used once, so a new prefix never
        /// repeats an older one.
        /// </summary>
        private string GetKeyName(string ns)
        {
            if (_ns_list == null)
            {
                _ns_list = new List<KeyValuePair<string, string>>();
            }
            int index = FindIndex(ns);
            if (index >= 0)
            {
                return _ns_list[index].Key;
            }
            else
            {
                StringBuilder keyName = new StringBuilder();
                int num = _ns_list.Count;
                do
                {
                    int num2 = num % 25;
                    keyName.Append(Convert.ToChar(num2 + 97));
                    num /= 25;
                }
                while (num > 0);
                // FindIndex returned the complement of the insertion point, so ~index restores it
                // and the list stays in descending order.
                _ns_list.Insert(~index, new KeyValuePair<string, string>(keyName.ToString(), ns));
                return keyName.ToString();
            }
        }

        /// <summary>
        /// Binary search over a list in descending order of Value, using culture-sensitive
        /// string.Compare. It returns the index on a match, otherwise the complement of where
        /// sourceUri belongs. For values y, m, c and sourceUri p: the middle m compares lower, so
        /// the search moves left to y, which compares higher and is the last candidate, giving ~1.
        /// Inserting there yields y, p, m, c.
        /// </summary>
        private int FindIndex(string sourceUri)
        {
            Debug.Assert(_ns_list != null);
            Debug.Assert(sourceUri != null);
            int min = 0;
            int max = _ns_list.Count - 1;
            while (min <= max)
            {
                int num = min + (max - min) / 2;
                KeyValuePair<string, string> pair = _ns_list[num];
                int num2 = string.Compare(pair.Value, sourceUri);
                if (num2 < 0)
                {
                    if (num == min)
                    {
                        return ~num;
                    }
                    max = num - 1;
                }
                else if (num2 > 0)
                {
                    if (num == max)
                    {
                        return ~(num + 1);
                    }
                    min = num + 1;
                }
                else
                {
                    return num;
                }
            }
            // Reached only for an empty list, where -1 is ~0, the insertion point at the front.
            return -1;
        }

        /// <summary>
        /// A property of this control's own type gets an element named after the runtime type, so a
        /// subclass named Tab writing Header gives Tab.Header. A foreign property is written as
        /// prefix:Owner.Name, with the namespace resolved from the prefix declared in the first
        /// pass. Returns false, writing nothing, when a foreign property has no prefix.
        /// </summary>
        private bool WriteStartElement(XmlWriter writer, DependencyProperty property, Dictionary<DependencyProperty, string> dictionary)
        {
            if (property.OwnerType.IsInstanceOfType(this))
            {
                writer.WriteStartElement(string.Format("{0}.{1}", this.GetType().Name, property.Name));
                return true;
            }
            else
            {
                string keyAttribute = null;
                if (dictionary.TryGetValue(property, out keyAttribute))
                {
                    writer.WriteStartElement(keyAttribute, string.Format("{0}.{1}", property.OwnerType.Name, property.Name), null);
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
