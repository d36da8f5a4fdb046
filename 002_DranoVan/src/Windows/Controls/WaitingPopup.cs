/*
 * Shows a wait popup, built on Core.MessageBox, that carries either a list of driver command
 * entries with their progress or an arbitrary message. The factory methods create and initialise
 * the popup and attach it to an owner window. If that owner is not yet loaded or visible,
 * attachment is deferred until a one-shot Loaded or IsVisibleChanged handler fires. Show, Hide and
 * Close share one timer field and the _is_show flag. Hide and Close act after a delay on a
 * thread-pool timer, Show cancels whatever is pending, and the timer callbacks post the real work
 * to the application dispatcher.
 */
using RetDriver.Info;
using RetDriver.Server;
using DranoVan.Windows.Base;
using DranoVan.Windows.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Threading;
using System.Windows;

namespace DranoVan.Windows.Controls
{
    public class WaitingPopup : Core.MessageBox
    {
        [TemplatePart(Name = "PART_CancelButton", Type = typeof(System.Windows.Controls.Button))]
        [TemplatePart(Name = "PART_NoButton", Type = typeof(System.Windows.Controls.Button))]
        [TemplatePart(Name = "PART_OkButton", Type = typeof(System.Windows.Controls.Button))]
        [TemplateVisualState(Name = "OK", GroupName = "MessageBoxButtonsGroup")]
        [TemplatePart(Name = "PART_WindowControl", Type = typeof(Xceed.Wpf.Toolkit.Primitives.WindowControl))]
        [TemplatePart(Name = "PART_YesButton", Type = typeof(System.Windows.Controls.Button))]
        [TemplateVisualState(Name = "YesNo", GroupName = "MessageBoxButtonsGroup")]
        [TemplateVisualState(Name = "YesNoCancel", GroupName = "MessageBoxButtonsGroup")]
        [TemplateVisualState(Name = "OKCancel", GroupName = "MessageBoxButtonsGroup")]
        public class RetomCommandsListType : ViewModelBase
        {
            /// <summary>
            /// The wrapped pair. It is null only when a null tuple was converted implicitly, which
            /// is why Retom and Command check it.
            /// </summary>
            private readonly Tuple<DriverCommandsEnum, Retom> value;
            private double _progressPercentage = 0D;
            private bool _isHaveProgressEvent = false;

            /// <summary>
            /// Used only by the implicit conversion, so it stores whatever tuple it is given, null
            /// included.
            /// </summary>
            private RetomCommandsListType(Tuple<DriverCommandsEnum, Retom> value)
            {
                this.value = value;
            }

            /// <summary>
            /// Lets a Tuple of command and Retom be used wherever an entry is expected, for example
            /// when filling a list of entries.
            /// </summary>
            public static implicit operator RetomCommandsListType(Tuple<DriverCommandsEnum, Retom> value)
            {
                return new RetomCommandsListType(value);
            }

            /// <summary>
            /// Returns the stored tuple itself rather than a new one. An entry built from null
            /// gives back null.
            /// </summary>
            public static implicit operator Tuple<DriverCommandsEnum, Retom>(RetomCommandsListType record)
            {
                return record.value;
            }


            /// <summary>
            /// Always builds a fresh tuple, so value is never null for entries made here.
            /// </summary>
            public RetomCommandsListType(DriverCommandsEnum command, Retom retom)
            {
                value = new Tuple<DriverCommandsEnum, Retom>(command, retom);
            }
            public Retom Retom
            {
                get
                {
                    if (value != null) return value.Item2;
                    else return null;
                }
            }
            public DriverCommandsEnum Command
            {
                get
                {
                    if (value != null) return value.Item1;
                    else return default(DriverCommandsEnum);
                }
            }
            /// <summary>
            /// Notifies bindings only when the flag actually changes; setting the same value again
            /// is silent.
            /// </summary>
            public bool IsHaveProgressEvent
            {
                get => _isHaveProgressEvent;
                set
                {
                    if (_isHaveProgressEvent != value)
                    {
                        _isHaveProgressEvent = value;
                        RaisePropertyChanged(() => IsHaveProgressEvent);
                        RaisePropertyChanged(nameof(IsHaveProgressEvent));
                    }
                }
            }
            /// <summary>
            /// Same change guard as the flag above: setting 50 twice notifies only on the first
            /// call.
            /// </summary>
            public double ProgressPercentage
            {
                get => _progressPercentage;
                set
                {
                    if (_progressPercentage != value)
                    {
                        _progressPercentage = value;
                        RaisePropertyChanged(() => ProgressPercentage);
                        RaisePropertyChanged(nameof(ProgressPercentage));
                    }
                }
            }
        }
        /// <summary>
        /// Dependency properties backing the command, Retom, entry list and message so a template
        /// can bind to them. All but DriverCommand, which defaults to eDC_NONE, default to null.
        /// </summary>
        public static readonly DependencyProperty DriverCommandProperty = DependencyProperty.Register("DriverCommand", typeof(DriverCommandsEnum), typeof(WaitingPopup), new FrameworkPropertyMetadata(DriverCommandsEnum.eDC_NONE));
        public static readonly DependencyProperty RetomCommandProperty = DependencyProperty.Register("RetomCommand", typeof(Retom), typeof(WaitingPopup), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        public static readonly DependencyProperty RetomCommandsListProperty = DependencyProperty.Register("RetomCommandsList", typeof(IList<RetomCommandsListType>), typeof(WaitingPopup), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(object), typeof(WaitingPopup), new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        public DriverCommandsEnum DriverCommand
        {
            get => (DriverCommandsEnum)GetValue(DriverCommandProperty);
            set => SetValue(DriverCommandProperty, value);
        }
        public Retom RetomCommand
        {
            get => (Retom)GetValue(RetomCommandProperty);
            set => SetValue(RetomCommandProperty, value);
        }
        public IList<RetomCommandsListType> RetomCommandsList
        {
            get => (IList<RetomCommandsListType>)GetValue(RetomCommandsListProperty);
            set => SetValue(RetomCommandsListProperty, value);
        }
        public object Message
        {
            get => GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }


        static WaitingPopup()
        {
            // Makes the control pick up the default style registered for WaitingPopup rather than
            // the base message box style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WaitingPopup), new FrameworkPropertyMetadata(typeof(WaitingPopup)));
        }


        public WaitingPopup()
        {
            // Timing starts at construction; Close stops the stopwatch.
            this._stop_watch.Restart();
        }

        /// <summary>
        /// Builds a popup captioned Waiting with the command name as content, owned by the
        /// application's main window, and activates it.
        /// </summary>
        public static WaitingPopup ShowMessage(DriverCommandsEnum command, Retom retom)
        {
            WaitingPopup popup = new WaitingPopup()
            {
                Caption = "Waiting",
                MessageContent = command.ToString(),
                Visibility = Visibility.Visible,
            };
            popup.Owner = Application.Current.MainWindow;
            popup.Activate();
            return popup;
        }

        /// <summary>
        /// Whether showing has been requested. It is false while attachment to the owner is
        /// deferred, set by Show, cleared by CompliteHide, and read by the deferred handlers and by
        /// the dispatched hide.
        /// </summary>
        private bool _is_show = true;
        private readonly Stopwatch _stop_watch = new Stopwatch();
        /// <summary>
        /// One-shot timer shared by Close (1000 ms, CompliteWaite) and Hide (2000 ms,
        /// CompliteHide). Whichever callback fires takes it out with Interlocked.Exchange, and Show
        /// disposes it to cancel a pending action.
        /// </summary>
        private Timer _timer = null;

        private Window _owner = null;
        /// <summary>
        /// These handlers are kept in fields so each one can remove itself from the owner after its
        /// first call.
        /// </summary>
        private RoutedEventHandler _loaded_parent_routed_event = null;
        private DependencyPropertyChangedEventHandler _visible_parent_routed_event = null;

        /// <summary>
        /// Creates a popup for a list of command entries. With no owner it is attached and
        /// activated at once; otherwise attachment may wait for the owner as below.
        /// </summary>
        public static WaitingPopup ShowMessage(IList<RetomCommandsListType> retomCommandsList, Window ovner = null)
        {
            WaitingPopup window = new WaitingPopup()
            {
                RetomCommandsList = retomCommandsList,
                Visibility = Visibility.Visible,
                _owner = ovner
            };

            // Initialises with empty text and caption, an OK button, the asterisk image and no
            // default result. The caption is replaced on the next line.
            window.InitializeMessageBox(ovner, "", "", MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.None);

            // Stores a resource reference for the key RetomInfo_WatchDog_Title in Caption, the
            // same kind of value a DynamicResource sets, so the caption follows that resource.
            window.SetValue(CaptionProperty, Activator.CreateInstance(Type.GetType("System.Windows.ResourceReferenceExpression, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35"), "RetomInfo_WatchDog_Title"));

            if (ovner != null)
            {
                // Owner not loaded yet: return now and finish on its first Loaded event. _is_show
                // is reset so the popup appears then only if Show was called in the meantime.
                if (!ovner.IsLoaded)
                {
                    window._is_show = false;
                    window._loaded_parent_routed_event = (object s, RoutedEventArgs e) =>
                    {
                        window.Owner = ovner;
                        window.Activate();
                        ovner.Loaded -= window._loaded_parent_routed_event;
                        if (window._is_show) window.Show();
                    };

                    ovner.Loaded += window._loaded_parent_routed_event;
                    return window;
                }
                // Owner loaded but hidden: the same deferral, keyed on its next visibility change.
                if (!ovner.IsVisible)
                {
                    window._is_show = false;

                    window._visible_parent_routed_event = (object s, DependencyPropertyChangedEventArgs e) =>
                    {
                        ovner.IsVisibleChanged -= window._visible_parent_routed_event;
                        window.Owner = ovner;
                        window.Activate();
                        if (window._is_show) window.Show();
                    };
                    ovner.IsVisibleChanged += window._visible_parent_routed_event;
                    return window;
                }
            }
            // No owner, or an owner that is loaded and visible: attach and activate at once.
            window.Owner = ovner;
            window.Activate();
            return window;
        }
        /// <summary>
        /// Same flow as the list overload, but carrying an arbitrary message. A non-empty title
        /// overrides the resource caption with a fixed string.
        /// </summary>
        public static WaitingPopup ShowMessage(Window ovner, object message, string title = null)
        {
            WaitingPopup window = new WaitingPopup()
            {
                Message = message,
                Visibility = Visibility.Visible,
                _owner = ovner,
            };

            window.InitializeMessageBox(ovner, "", "", MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.None);

            window.SetValue(CaptionProperty, Activator.CreateInstance(Type.GetType("System.Windows.ResourceReferenceExpression, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35"), "RetomInfo_WatchDog_Title"));
            if (!string.IsNullOrEmpty(title)) window.Caption = title;

            if (ovner != null)
            {
                if (!ovner.IsLoaded)
                {
                    window._is_show = false;
                    window._loaded_parent_routed_event = (object s, RoutedEventArgs e) =>
                    {
                        ovner.Loaded -= window._loaded_parent_routed_event;
                        window.Owner = ovner;
                        window.Activate();
                        if (window._is_show) window.Show();
                    };

                    ovner.Loaded += window._loaded_parent_routed_event;
                    return window;
                }
                if (!ovner.IsVisible)
                {
                    window._is_show = false;

                    window._visible_parent_routed_event = (object s, DependencyPropertyChangedEventArgs e) =>
                    {
                        window.Owner = ovner;
                        window.Activate();
                        ovner.IsVisibleChanged -= window._visible_parent_routed_event;
                        if (window._is_show) window.Show();
                    };
                    ovner.IsVisibleChanged += window._visible_parent_routed_event;
                    return window;
                }
            }
            window.Owner = ovner;
            window.Activate();
            return window;
        }
        public void Close(bool isAwaite = true)
        {
            if (_timer != null)
            {
                _timer.Dispose();
            }
            // Schedules CompliteWaite once after 1000 ms, with Timeout.Infinite disabling repeats.
            // This replaces any pending Hide.
            _timer = new Timer(CompliteWaite, null, 1000, Timeout.Infinite);
            this._stop_watch.Stop();
        }
        private void CompliteWaite(object state)
        {
            // Clears the shared field atomically and disposes the timer it took, so later Show or
            // Hide calls start with no pending timer.
            Interlocked.Exchange(ref _timer, null)?.Dispose();

            // The timer callback runs on a thread-pool thread, so closing is posted to the UI
            // dispatcher.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // With a hosting container, closing that container ends the popup. Otherwise the
                // control collapses itself and raises its closed notification directly.
                if (Container != null)
                {
                    Container.Close();
                }
                else
                {
                    Visibility = Visibility.Collapsed;
                    OnClosed(EventArgs.Empty);
                }
            }));
        }
        /// <summary>
        /// Declared with new, so calls through a base-typed reference skip this logic. It cancels
        /// any pending Hide or Close and records the request. It shows only when loaded and the
        /// owner is absent or visible; otherwise a deferred owner handler shows the popup later.
        /// </summary>
        public new void Show()
        {
            if (_timer != null)
            {
                _timer.Dispose();
            }
            _timer = null;
            _is_show = true;
            if (this.IsLoaded && (this._owner == null || this._owner.IsVisible)) base.Show();
        }
        /// <summary>
        /// Acts only while Visible. If a timer is already pending, it just moves that timer to 2000
        /// ms from now and keeps its callback. For example, Close at 0 s followed by Hide at 0.5 s
        /// means CompliteWaite still runs, at 2.5 s.
        /// </summary>
        public void Hide()
        {
            if (Visibility == Visibility.Visible)
            {
                if (_timer != null)
                {
                    _timer.Change(2000, Timeout.Infinite);
                }
                else
                {
                    _timer = new Timer(CompliteHide, null, 2000, Timeout.Infinite);
                }
            }
        }
        private void CompliteHide(object state)
        {
            // Clears the timer and the show request on the timer thread, and skips dispatching
            // when there is no application or dispatcher.
            Interlocked.Exchange(ref _timer, null)?.Dispose();
            _is_show = false;
            if (Application.Current != null && Application.Current.Dispatcher != null)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Rechecked on the UI thread: a Show issued after the flag was cleared sets it
                    // back, which cancels this hide.
                    if (!_is_show) base.Hide();
                }));
            }
        }
    }
}
