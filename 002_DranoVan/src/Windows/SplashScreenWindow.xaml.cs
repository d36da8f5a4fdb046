/*
 * A splash window like SplashScreenMainWindow that fills in its name and icon from a MEF plugin.
 * The constructor sets the window style, then composes the window against a DirectoryCatalog
 * limited to the file name of the given or entry assembly. That lets the import on Plagin receive
 * the assembly's IApplicationPlugin export. From that plugin it sets the plugin culture from
 * LocalizationClassBase, converts a System.Drawing icon into a WPF image and copies the title, all
 * before InitializeComponent runs. Centring, Capture and LoadComplete work as in
 * SplashScreenMainWindow.
 */
using CalvaZa.Programms;
using CalvaZa.Tools;
using RetDriver.Info.Base;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DranoVan.Windows
{
    /// <summary>
    /// Interaction logic for SplashScreenWindow.xaml
    /// </summary>
    public partial class SplashScreenWindow : Window, ISplashScreen
    {
        [Category("Attributes")]
        [Description("Название программы")]
        public static readonly DependencyProperty AplicationNameProperty = DependencyProperty.Register("AplicationName", typeof(string), typeof(SplashScreenWindow), new PropertyMetadata(""));
        public string AplicationName
        {
            get { return (string)GetValue(AplicationNameProperty); }
            set { SetValue(AplicationNameProperty, value); }
        }

        [Category("Attributes")]
        [Description("Иконка")]
        public static readonly DependencyProperty AplicationIconProperty = DependencyProperty.Register("AplicationIcon", typeof(ImageSource), typeof(SplashScreenWindow), new PropertyMetadata(null));
        public ImageSource AplicationIcon
        {
            get { return (ImageSource)GetValue(AplicationIconProperty); }
            set { SetValue(AplicationIconProperty, value); }
        }

        /// <summary>
        /// One ObservableCollection is the registered default, shared by every instance that never
        /// assigns its own list.
        /// </summary>
        [Category("Attributes")]
        [Description("Тип прибора")]
        public static readonly DependencyProperty RetomTypesProperty = DependencyProperty.Register("RetomTypes", typeof(System.Collections.Generic.IList<RetomTypeEnum>), typeof(SplashScreenWindow), new PropertyMetadata(new ObservableCollection<RetomTypeEnum>()));
        public System.Collections.Generic.IList<RetomTypeEnum> RetomTypes
        {
            get { return (System.Collections.Generic.IList<RetomTypeEnum>)GetValue(RetomTypesProperty); }
            set { SetValue(RetomTypesProperty, value); }
        }

        [Category("Attributes")]
        [Description("Фоновый рисунок")]
        public static readonly DependencyProperty BackgroundImageProperty = DependencyProperty.Register("BackgroundImage", typeof(ImageSource), typeof(SplashScreenWindow), new PropertyMetadata(null));
        public ImageSource BackgroundImage
        {
            get { return (ImageSource)GetValue(BackgroundImageProperty); }
            set { SetValue(BackgroundImageProperty, value); }
        }

        [Category("Attributes")]
        [Description("Тип прибора")]
        public static readonly DependencyProperty RetomTypeProperty = DependencyProperty.Register("RetomType", typeof(RetomTypeEnum), typeof(SplashScreenWindow), new PropertyMetadata(RetomTypeEnum.None));
        public RetomTypeEnum RetomType
        {
            get { return (RetomTypeEnum)GetValue(RetomTypeProperty); }
            set { SetValue(RetomTypeProperty, value); }
        }

        /// <summary>
        /// Filled by globalContainer.Compose in the constructor. It stays null when there is no
        /// assembly or the composition is rejected.
        /// </summary>
        [Import(typeof(IApplicationPlugin))]
        private IApplicationPlugin Plagin { get; set; }

        public SplashScreenWindow()
            : this(null)
        {
        }
        /// <summary>
        /// The assembly whose file name selects what the parts catalog scans; it is the entry
        /// assembly when none is passed.
        /// </summary>
        private Assembly _assembly = null;
        public SplashScreenWindow(Assembly assembly)
        {
            // Configure the loaded when ready to show the splash screen
            this.ShowInTaskbar = false;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStyle = WindowStyle.None;
            this.Topmost = true;
            this.Loaded += (this.Window_Loaded);

            // Falls back to the entry assembly. If that is also null, composition is skipped and
            // only the XAML is loaded.
            _assembly = assembly ?? Assembly.GetEntryAssembly();

            if (_assembly == null)
            {
                InitializeComponent();
                return;
            }

            // Only the file name is kept, so the catalog looks in its '.' directory for a file
            // with that name, not at the assembly's own path.
            var name = Path.GetFileName(_assembly.Location);
            DirectoryCatalog catalog = new DirectoryCatalog(".", name);
            
            CompositionContainer globalContainer = new CompositionContainer(catalog);
            CompositionBatch batch = new CompositionBatch();
            // Adding this window as a part is what lets Compose set the private Plagin import.
            batch.AddPart(this);
            
            try
            {
                // Compose needs exactly one matching IApplicationPlugin export. If the composition
                // is rejected, the catch below runs, and every remaining line in this try is
                // skipped.
                globalContainer.Compose(batch);
                
                var lang = LocalizationClassBase.GetLanguage();
                // A null or empty language leaves the plugin culture unchanged.
                if (!String.IsNullOrEmpty(lang))
                {
                    Plagin.ApplicationCulture = new System.Globalization.CultureInfo(LocalizationClassBase.GetLanguage());
                }
                
                // Only a System.Drawing.Icon is converted: its handle becomes a BitmapSource the
                // size of the icon, so a 32×32 icon gives a 32×32 image. Any other icon object
                // leaves AplicationIcon null.
                if (Plagin.ApplicationIcon != null && Plagin.ApplicationIcon is System.Drawing.Icon)
                {
                    System.Drawing.Icon ico = (System.Drawing.Icon)Plagin.ApplicationIcon;
                    AplicationIcon = Imaging.CreateBitmapSourceFromHIcon(ico.Handle, new Int32Rect(0, 0, ico.Width, ico.Height), BitmapSizeOptions.FromEmptyOptions());
                }
                // The title may be any object; its ToString text becomes the displayed name.
                AplicationName = Plagin.ApplicationTitle.ToString();
                
            }
            catch(System.ComponentModel.Composition.ChangeRejectedException ex)
            {
                // A rejection is only written to the console; the window still initializes and
                // shows with its default values.
                Console.WriteLine(ex.Message);
            }
            // Runs last on this path, so the XAML loads after the plugin values are set; the early
            // return above loads it with no plugin values.
            InitializeComponent();
        }

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Centres the window on the primary screen from its declared Width and Height,
            // overriding CenterOwner; for example, a window 500 wide on a 1280 screen gets Left
            // 390.
            Left = (System.Windows.SystemParameters.PrimaryScreenWidth - this.Width) / 2;
            Top = (System.Windows.SystemParameters.PrimaryScreenHeight - this.Height) / 2;
        }

        public void Capture(string filePath)
        {
            this.Capture(filePath, new PngBitmapEncoder());
        }

        public void Capture(string filePath, BitmapEncoder encoder)
        {
            // Renders at 96 dpi into a bitmap whose size is Width and Height truncated to int,
            // then writes one frame. File.Create overwrites any existing file, and a reused
            // encoder collects extra frames.
            RenderTargetBitmap bitmap = new RenderTargetBitmap(
                (int)this.Width,
                (int)this.Height, 96d, 96d, System.Windows.Media.PixelFormats.Pbgra32);
            bitmap.Render(this);
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (Stream stream = File.Create(filePath))
            {
                encoder.Save(stream);
            }
        }

        public void AddMessage(string message)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
            }));
        }

        public void LoadComplete()
        {
            // Shuts down the dispatcher this window belongs to, which also ends any other windows
            // on that thread.
            this.Dispatcher.InvokeShutdown();
        }
    }
}
