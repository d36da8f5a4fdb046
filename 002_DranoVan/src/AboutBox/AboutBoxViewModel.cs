/*
 * Supplies the about window's data and also acts as an IApplicationPlugin. The constructor picks
 * the given assembly or the entry assembly, builds a MEF catalog over that one file name and
 * composes itself, which fills the Plagin import. The icon, title and version getters return the
 * plugin's values when the import was satisfied. Otherwise they fall back to the executing
 * assembly's icon, the main window title and the entry assembly's version. EmailUri combines a
 * mail address from a resource dictionary with subject and body text.
 */
using System;
using System.Windows;
using System.Drawing;
using System.Reflection;
using System.Windows.Interop;
using System.Windows.Media;
//
using System.IO;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.Windows.Media.Imaging;
//
using CalvaZa.Tools;
using DranoVan.Windows.Base;
using CalvaZa.Programms;
using System.Globalization;
//
namespace DranoVan.AboutBox
{
    class AboutBoxViewModel : ViewModelBase, IApplicationPlugin
    {
        #region Field

        private Assembly _applicationAssembly;
        private CultureInfo _applicationCulture;
        private bool _isRunning;
        private IntPtr _mainWindowHandle;
        private Process _process;

        private readonly Assembly _assembly = null;
        #endregion

        #region CTOR

        public AboutBoxViewModel(Assembly assembly = null)
        {
            //
            _assembly = assembly ?? Assembly.GetEntryAssembly();
            //
            string log_fn = Path.GetFileName(_assembly.Location);
            // The directory is relative to the current working directory, and the search pattern
            // is the assembly's file name, so only that file is scanned; for an entry assembly
            // App.exe only App.exe in the working directory is searched.
            DirectoryCatalog catalog_pr = new DirectoryCatalog(".", log_fn);
            CompositionContainer container_pr = new CompositionContainer(catalog_pr);
            //
            CompositionBatch batch_pr = new CompositionBatch();
            //
            batch_pr.AddPart(this);
            //
            try
            {
                // If composition is rejected, the message goes to the console and Plagin stays
                // null, so the plugin-forwarding getters below use their fallbacks.
                container_pr.Compose(batch_pr);
            }
            catch (System.ComponentModel.Composition.ChangeRejectedException ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        #endregion

        #region Public

        public object ApplicationIcon
        {
            get
            {
                if (Plagin != null)
                    return Plagin.ApplicationIcon;

                else
                    return Icon.ExtractAssociatedIcon(Assembly.GetExecutingAssembly().Location);
            }
        }

        public ImageSource ImageSource
        {
            get
            {
                // A non-null value that is not an Icon makes this cast throw, and a null value
                // yields null. The bitmap covers the whole icon: for example, a 32 by 32 icon
                // gives the rect 0,0,32,32.
                var icon = (Icon)ApplicationIcon;
                if (icon == null) return null;
                return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, new Int32Rect(0, 0, icon.Width, icon.Height), BitmapSizeOptions.FromEmptyOptions());
            }
        }

        public object ApplicationTitle
        {
            get
            {
                if (Plagin != null)
                    return Plagin.ApplicationTitle;
                else
                    return Application.Current.MainWindow.Title;
            }
        }

        public Assembly ApplicationAssembly
        {
            get
            {
                return _applicationAssembly;
            }
            set
            {
                // The setters in this class raise PropertyChanged only when the value actually
                // changes.
                if (_applicationAssembly != value)
                {
                    _applicationAssembly = value;

                    RaisePropertyChanged("ApplicationAssembly");
                }
            }
        }

        public CultureInfo ApplicationCulture
        {
            get
            {
                return _applicationCulture;
            }
            set
            {
                if (_applicationCulture != value)
                {
                    _applicationCulture = value;

                    RaisePropertyChanged("ApplicationCulture");
                }
            }
        }

        /// <summary>
        /// The fallback reads the entry assembly, not the one passed to the constructor, so the two
        /// can differ.
        /// </summary>
        public Version ApplicationVersionInformation
        {
            get
            {
                if (Plagin != null)
                    return Plagin.ApplicationVersionInformation;
                else
                    return Assembly.GetEntryAssembly().GetName().Version;
            }
        }

        public void ApplicationRun()
        {
        }

        public bool CanSupportLanguage(string lang)
        {
            return true;
        }

        public bool IsRunning
        {
            get { return _isRunning; }
            set
            {
                if (_isRunning != value)
                {
                    _isRunning = value;

                    RaisePropertyChanged("IsRunning");
                }
            }
        }
        public bool CanRun
        {
            get
            {
                return true;
            }
        }

        public Uri EmailUri
        {
            get
            {
                string executingAssemblyName = Assembly.GetExecutingAssembly().GetName().Name;

                // The dictionary is loaded anew on each read, and its RetAboutBox_email entry must
                // be a Uri or the cast throws.
                ResourceDictionary diksionary = new ResourceDictionary() { Source = new Uri($"{executingAssemblyName};component/AboutBox/Resources/DefaultTheme.xaml", UriKind.Relative) };
                Uri uri_email = (Uri)diksionary["RetAboutBox_email"];

                return new Uri(uri_email.ToString() + "?subject="
                                                    + _assembly.GetName().Name
                                                    + "&body=" + "Programm: " + _assembly.GetName().Name
                                                    + "\nVersion: " + ApplicationVersionInformation.ToString() + "\n");
            }
        }

        public IntPtr MainWindowHandle
        {
            get
            {
                return _mainWindowHandle;
            }
        }

        public Process Process
        {
            get { return _process; }
            private set
            {
                if (_process != value)
                {
                    _process = value;

                    RaisePropertyChanged("Process");
                }
            }
        }
        #endregion

        #region Private

        /// <summary>
        /// Filled only by the composition in the constructor, and it expects exactly one
        /// IApplicationPlugin export.
        /// </summary>
        [Import(typeof(IApplicationPlugin))]
        IApplicationPlugin Plagin { get; set; }
        #endregion

        #region IApplicationPlugin

        public object ApplicationCategory
        {
            get { return null; }
        }
        #endregion
    }
}
