/*
 * An Application subclass that shows a splash window while the program starts and closes it on a
 * timer. The constructor takes the splash from SplashScreenWindowInstance and shows it by setting
 * IsShowSplashScreen. It keeps the splash out of MainWindow, so closing the splash does not end
 * the program under OnMainWindowClose. Two delayed actions close it: one queued at Loaded
 * priority, and one sent ten seconds later from the thread pool; both take the same lock and clear
 * the static _splash. The constructor also hooks four unhandled-exception sources that log, report
 * and rethrow, and MainWindowLoadedException removes them again.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using CalvaZa.Log;
using DranoVan.Tools;
using DranoVan.Windows.Base;

namespace DranoVan.Windows
{
    public class SplashApplication : Application
    {
        /// <summary>
        /// Static so that SplashScreen, SetAppName and the flag setter reach it without an
        /// instance. It is null before the constructor runs and again after either close action has
        /// run.
        /// </summary>
        private static ISplashScreen _splash = null;

        private readonly object _lockObject = new object();

        public static ISplashScreen SplashScreen
        {
            get { return _splash; }
        }

        public new static SplashApplication Current
        {
            get { return Application.Current as SplashApplication; }
        }

        public new Window MainWindow
        {
            get { return base.MainWindow; }
            set
            {
                // A SplashScreenWindow assigned through this property is ignored, so the splash
                // never becomes the window whose closing shuts the program down.
                if(value is SplashScreenWindow)return;
                base.MainWindow = value;
            }
        }

        private static bool _is_show_splash_screen = true;  //Disable splash screen (by default if it shown)
        public static bool IsShowSplashScreen
        {
            get { return _is_show_splash_screen; }
            set
            {
                _is_show_splash_screen = value;
                // Turning the flag on once a splash exists wires up ApplicationInitialize and
                // calls it at once, which shows and activates the splash. Setting it false only
                // stores the flag, and a later _applicationInitialize call then returns early.
                if (value && _splash != null)
                {
                    ApplicationInitialize = _applicationInitialize;
                    ApplicationInitialize(_splash);
                }
            }
        }

        public SplashApplication()
            : base()
        {
            // The splash is created first: WPF makes the first window the MainWindow, and the
            // line below clears it again. Setting the flag shows it.
            if (IsShowSplashScreen)
            {
                _splash = SplashScreenWindowInstance.Instance;
                // Setting the already-true flag is needed, because the setter is what shows the
                // splash.
                IsShowSplashScreen = true;
            }

            Current.MainWindow = null;

            // Because the splash is kept out of MainWindow, only closing the real main window ends
            // the program.
            ShutdownMode = ShutdownMode.OnMainWindowClose;

            // All four handlers stay attached until MainWindowLoadedException detaches them.
            DispatcherUnhandledException += UnhandledException;
            AppDomain.CurrentDomain.UnhandledException += UnhandledException;
            Dispatcher.UnhandledException += UnhandledException;
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += UnhandledException;

            if (SplashScreen != null)
            {
                // Queued items run once the dispatcher loop starts. At Loaded priority this one
                // runs after pending layout and render work, then blocks the UI thread for 500 ms
                // before closing the splash.
                Dispatcher.BeginInvoke
                (
                    new Action(() =>
                    {
                        Thread.Sleep(500);
                        lock (_lockObject)
                        {
                            // Both close paths take this lock and set _splash to null, so
                            // whichever runs second finds nothing to close.
                            if (_splash is Window)
                            {
                                (_splash as Window).Close();
                                _splash = null;
                            }
                        }
                    }
                        ),
                    DispatcherPriority.Loaded
                );

                // Fallback close: after 10 s on a pool thread it sends the same close to the
                // dispatcher, but only if shutdown has not begun.
                ThreadPool.QueueUserWorkItem
                (
                    new WaitCallback
                    (
                        state =>
                        {
                            Thread.Sleep(10000);
                            if (!Dispatcher.HasShutdownFinished && !Dispatcher.HasShutdownStarted)
                            {
                                Dispatcher.BeginInvoke(
                                    new Action(() =>
                                    {
                                        lock (_lockObject)
                                        {
                                            if (_splash is Window)
                                            {
                                                (_splash as Window).Close();
                                                _splash = null;
                                            }
                                        }
                                    }
                                     ));
                            }
                        }
                        )
                );
            }
        }

        internal delegate void ApplicationInitializeDelegate(ISplashScreen splashWindow);
        /// <summary>
        /// Stays null until IsShowSplashScreen is set to true while a splash is present.
        /// </summary>
        internal static ApplicationInitializeDelegate ApplicationInitialize = null;

        public static string AppName { get;set; }

        public static void SetAppName(string name)
        {
            AppName = name;
            // Pushes the name onto the splash only while it is still open; once the splash is
            // closed, only AppName holds the name.
            if (_splash != null) _splash.AplicationName = name;
        }

        private static void _applicationInitialize(ISplashScreen splashScreen)
        {
            // Re-checks the flag, so a call made after the flag was turned off shows nothing. A
            // splash that is not a Window is left untouched.
            if (!IsShowSplashScreen) return;
            // Показать заставку

            if (splashScreen is Window)
            {
                (splashScreen as Window).Show();
                (splashScreen as Window).Activate();
            }
        }

        /// <summary>
        /// Detaches the same four handlers the constructor attached; after this, exceptions go to
        /// the default WPF and runtime handling.
        /// </summary>
        internal void MainWindowLoadedException()
        {
            DispatcherUnhandledException -= UnhandledException;
            AppDomain.CurrentDomain.UnhandledException -= UnhandledException;
            Dispatcher.UnhandledException -= UnhandledException;
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException -= UnhandledException;
        }
        /// <summary>
        /// Each handler logs the exception under the sender's type, reports it to CrashReporter
        /// with a prefix naming its source, then throws a NotImplementedException that wraps the
        /// original.
        /// </summary>
        public static void UnhandledException(object sender, System.Threading.Tasks.UnobservedTaskExceptionEventArgs e)
        {
            Logging.LogWriteException(sender.GetType(), e.Exception);
            CrashReporter.ReportCrash(e.Exception, "UNOBSERVED:");
            throw new NotImplementedException(e.Exception.Message, e.Exception);
        }
        public static void UnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            Exception e = (Exception)args.ExceptionObject;
            Logging.LogWriteException(sender.GetType(), e);
            // Non-terminating exceptions are only logged; reporting and the rethrow happen only
            // when the runtime is already terminating.
            if (args.IsTerminating)
            {
                CrashReporter.ReportCrash(e, "UNHANDLED(TERMINATING):");
                throw new NotImplementedException(e.Message, e);

                //Эта функция обработчика исключения - перехватив необработанное исключения обеспечит запись информации об ошибке
                //после записи информации о исключении в лог приложение завершает свою работу
            }
        }
        public static void UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Logging.LogWriteException(sender.GetType(), e.Exception);
            CrashReporter.ReportCrash(e.Exception, "UNHANDLED:");
            throw new NotImplementedException(e.Exception.Message, e.Exception);
        }
    }
}
