/*
 * Runs the association step of the wizard for one device and reports the outcome back to the page.
 * Entering the page starts DoAssociation on a worker thread. That thread may first ask the user to
 * confirm, then starts a second thread that counts seconds down into Progress and asks RetomFind
 * to associate the device. For the Retom61850 type with finder plugins loaded, it also listens for
 * a search message confirming the association. The result goes to the page's IsOK and Expression
 * on the UI thread, and the page's Command is then executed. Leaving the page signals _stop_wait,
 * and Reload restarts the work.
 */
using Dbg = System.Diagnostics;
using RetDriver.Info.Find;
using RetDriver.Info;
using System;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using DranoVan.RetomConfig.Base;
using DranoVan.Windows.Base;
using System.Threading;
using DranoVan.RetomConfig.Resources;
using System.Linq;
using System.Windows.Input;
using System.Diagnostics;

namespace DranoVan.RetomConfig.View.RetomListDialogs.Pages
{
    /// <summary>
    /// Interaction logic for ChangeAssociationWizardPage.xaml
    /// </summary>
    public partial class ChangeAssociationWizardPage : WizardPage
    {
        #region DependencyProperties

        public static readonly DependencyProperty DeviceProperty = DependencyProperty.Register("Device", typeof(Retom),
        typeof(ChangeAssociationWizardPage));
        /// <summary>
        /// Nullable: null when the user declined, true on success, false on timeout or failure.
        /// </summary>
        public static readonly DependencyProperty IsOKProperty = DependencyProperty.Register("IsOK", typeof(bool?),
        typeof(ChangeAssociationWizardPage));
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand),
        typeof(ChangeAssociationWizardPage));
        /// <summary>
        /// Holds the exception that ended the association, if any.
        /// </summary>
        public static readonly DependencyProperty ExpressionProperty = DependencyProperty.Register("Expression", typeof(Exception),
        typeof(ChangeAssociationWizardPage));

        #endregion

        #region Properties

        public Retom Device
        {
            get { return (Retom)GetValue(DeviceProperty); }
            set { SetValue(DeviceProperty, value); }
        }

        public bool? IsOK
        {
            get { return (bool?)GetValue(IsOKProperty); }
            set { SetValue(IsOKProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public Exception Expression
        {
            get { return (Exception)GetValue(ExpressionProperty); }
            set { SetValue(ExpressionProperty, value); }
        }

        /// <summary>
        /// Assigned by the view model itself when the page is entered; until then Reload does
        /// nothing.
        /// </summary>
        internal ChangeAssociationWizardPageVM ViewModel { get; set; }

        #endregion

        public ChangeAssociationWizardPage()
        {
            InitializeComponent();
        }

        public void Reload()
        {
            if (ViewModel != null)
                ViewModel.Reload();
        }
    }

    public class ChangeAssociationWizardPageVM : DranoVan.Windows.Base.ViewModelBase
    {
        /// <summary>
        /// Worker running DoAssociation. It is null when idle and is cleared by the worker itself
        /// when it ends.
        /// </summary>
        private Thread _association_thread = null;
        /// <summary>
        /// Countdown thread started by DoAssociation.
        /// </summary>
        private Thread _association_wait_thread = null;
        /// <summary>
        /// Manual reset, so once set it stays set until WizzardPage_Enter resets it. While set, it
        /// ends both the countdown and the plugin wait.
        /// </summary>
        private readonly ManualResetEvent _stop_wait = new ManualResetEvent(false);
        /// <summary>
        /// Guards reads and clears of the two thread fields across the UI thread and the workers.
        /// </summary>
        private readonly object _lockObject = new object();
        /// <summary>
        /// Serves both as the countdown length and as the timeout for the plugin confirmation for
        /// this device type.
        /// </summary>
        private int _retom61850AssociationWaitTimeMs = 15000;

        public ChangeAssociationWizardPageVM() : base()
        {

        }

        public void WizzardPage_Enter(object sender, RoutedEventArgs e)
        {
            if (Parent is ChangeAssociationWizardPage)
                ((ChangeAssociationWizardPage)Parent).ViewModel = this;

            // Only one worker runs at a time; a second Enter while one is running does nothing.
            if (_association_thread == null)
            {
                _stop_wait.Reset();
                _association_thread = new Thread(new ThreadStart(DoAssociation));
                _association_thread.Start();
            }
        }

        public void WizzardPage_Leave(object sender, RoutedEventArgs e)
        {
            _stop_wait.Set();
            Thread th;
            lock (_lockObject)
            {
                th = _association_thread;
            }

            if (th != null)
            {
                // Gives the worker one second to notice _stop_wait before aborting it.
                // DoAssociation catches the resulting abort exception and does nothing with it.
                if (!th.Join(1000))
                    th.Abort();
                _association_thread = null;
            }
        }

        /// <summary>
        /// Stops any running association before WizzardPage_Enter starts a fresh one.
        /// </summary>
        public void Reload()
        {
            WizzardPage_Leave(null, null);
            WizzardPage_Enter(null, null);
        }

        private void DoAssociation()
        {
            var parent = Parent as ChangeAssociationWizardPage;
            var is_ok = 0;
            try
            {
                if (Device.Type == RetDriver.Info.Base.RetomTypeEnum.Retom61850)
                {
                    var res = MessageBoxResult.No;
                    // The confirmation box runs on the UI thread, so the worker blocks on Invoke
                    // until the user answers.
                    Invoke(new Action(() =>
                    {
                        res = Windows.Core.MessageBox.Show(Parent != null ? Window.GetWindow(Parent as DependencyObject) : null,
                        RetomConfigLocalization.ChangeAssociationWizardPageVM.BindMessage.GetValue(null),
                        RetomConfigLocalization.ChangeAssociationWizardPageVM.BindTitle.GetValue(null), MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                    }));
                    // Declining clears Progress, reports IsOK as null and still executes Command
                    // with the page.
                    if (res == MessageBoxResult.No)
                    {
                        Progress = "";
                        if (parent != null)
                            parent.Dispatcher.Invoke(new Action(() =>
                            {
                                parent.IsOK = null;
                                if (Command != null)
                                    Command.Execute(parent);
                            }));

                        return;
                    }
                }

                // Countdown length is 15 s for Retom61850 and 10 s for every other type.
                if (_association_wait_thread == null)
                {
                    _association_wait_thread = new Thread(new ParameterizedThreadStart(WaitAssociation));
                    _association_wait_thread.Start(
                        Device.Type == RetDriver.Info.Base.RetomTypeEnum.Retom61850 ?
                        _retom61850AssociationWaitTimeMs :
                        10000);
                }

                RetomFind.SetAssocciation(Device);

                // Other types, or no finder plugins, skip the confirmation wait. is_ok then stays
                // 0, so a SetAssocciation call that returns without throwing counts as success.
                if (Device.Type == RetDriver.Info.Base.RetomTypeEnum.Retom61850 &&
                    FinderPlugin.Instance != null &&
                    FinderPlugin.Instance.FinderPlugins.Any())
                {
                    var waite_set_association = new System.Threading.AutoResetEvent(false);

                    var handler = new EventHandler<RetomSearchEventHandlerArg>((s, e) =>
                    {
                        // A message counts only when it matches this device's serial and type, and
                        // only when IsAssociated is true or null.
                        if (e.RetomSN == Device.RetomSN && e.RetomType == Device.Type)
                        {
                            if (e.IsAssociated != false)
                                waite_set_association.Set();
                        }
                    });

                    try
                    {
                        foreach (var finder in FinderPlugin.Instance.FinderPlugins)
                        {
                            finder.OnRetomSearchMessageResive += handler;
                            finder.StartSearchRetoms();
                        }

                        // WaitAny returns 0 when the confirmation arrives, 1 when _stop_wait was
                        // set, or WaitHandle.WaitTimeout after 15000 ms with neither.
                        is_ok = WaitHandle.WaitAny(new WaitHandle[]
                        {
                            waite_set_association,
                            _stop_wait
                        }, _retom61850AssociationWaitTimeMs);
                    }
                    finally
                    {
                        // Handlers are removed and searches stopped even when the wait throws, so
                        // the plugins stop calling this handler.
                        foreach (var finder in FinderPlugin.Instance.FinderPlugins)
                        {
                            finder.OnRetomSearchMessageResive -= handler;
                            finder.StopSearchRetoms();
                        }
                    }
                }

                // Ends the countdown early once the outcome is known, then joins that thread so
                // its field is clear before the next run.
                _stop_wait.Set();
                Thread th;
                lock (_lockObject)
                {
                    th = _association_wait_thread;
                }
                if (th != null)
                {
                    th.Join();
                    _association_wait_thread = null;
                }

                // A stop from Leave (1) reports nothing. Otherwise 0 reports success and the
                // timeout value reports failure.
                if (parent != null && is_ok != 1)
                    parent.Dispatcher.Invoke(new Action(() =>
                    {
                        parent.IsOK = is_ok == 0;
                        if (Command != null)
                            Command.Execute(parent);
                    }));
            }
            catch (ThreadAbortException)
            {

            }
            catch (Exception ex)
            {
                // Any other failure stops and joins the countdown the same way, then gives the
                // page IsOK false with the exception in Expression.
                _stop_wait.Set();

                var wait_th = _association_wait_thread;
                if (wait_th != null)
                {
                    wait_th.Join();
                    _association_wait_thread = null;
                }

                _association_thread = null;
                if (parent != null)
                    parent.Dispatcher.Invoke(new Action(() =>
                    {
                        parent.IsOK = false;
                        parent.Expression = ex;
                        if (Command != null)
                            Command.Execute(parent);
                    }));
            }
            finally
            {
                // Cleared under the lock on every exit, so WizzardPage_Enter can start a new
                // worker afterwards.
                lock (_lockObject)
                {
                    _association_thread = null;
                }
            }
        }

        private void WaitAssociation(object timeMs)
        {
            try
            {
                // For 15000 ms this gives 15, and the loop shows 15 down to 0: sixteen ticks of up
                // to one second each.
                var timeSec = (int)timeMs / 1000;
                for (int i = timeSec; i >= 0; i--)
                {
                    Progress = i.ToString();
                    // Returns at once when _stop_wait is set instead of waiting out the rest of
                    // the second.
                    if (_stop_wait.WaitOne(1000))
                        return;
                }

                Progress = 0.ToString();
            }
            finally
            {
                // Cleared on every exit so that a later DoAssociation starts a new countdown.
                lock (_lockObject)
                {
                    _association_wait_thread = null;
                }
            }
        }

        [Dbg::DebuggerBrowsable(Dbg::DebuggerBrowsableState.Never)]
        private Retom _Device = null;
        public Retom Device
        {
            get => _Device;
            set
            {
                if (_Device != value)
                {
                    _Device = value;
                    RaisePropertyChanged("Device");
                }
            }
        }

        [Dbg::DebuggerBrowsable(Dbg::DebuggerBrowsableState.Never)]
        private DranoVan.Windows.Base.RelayCommand _Command = null;
        /// <summary>
        /// Executed with the page as its argument once an outcome has been written.
        /// </summary>
        public DranoVan.Windows.Base.RelayCommand Command
        {
            get => _Command;
            set
            {
                if (_Command != value)
                {
                    _Command = value;
                    RaisePropertyChanged("Command");
                }
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _Progress = null;
        /// <summary>
        /// Seconds left, as text, or empty after the user declines; written from the worker
        /// threads.
        /// </summary>
        public string Progress { get => _Progress; set { if (_Progress != value) { _Progress = value; RaisePropertyChanged("Progress"); } } }
        public override object Parent => base.Parent;
    }
}
