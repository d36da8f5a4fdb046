/*
 * A borderless, topmost splash window whose name, description, version, trademark, icon,
 * background and device-type values are dependency properties, so its XAML can bind to them. The
 * constructor sets the window style before InitializeComponent, and the Loaded handler then
 * centres the window on the primary screen. Capture renders the window into an image file, and
 * LoadComplete shuts down the dispatcher that owns the window.
 */
using CalvaZa.Programms;
using CalvaZa.Tools;
using RetDriver.Info.Base;
using System;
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
    /// Interaction logic for SplashScreenMainWindow.xaml
    /// </summary>
    public partial class SplashScreenMainWindow : Window, ISplashScreen
    {
        /// <summary>
        /// Each string property defaults to an empty string rather than null, so its bindings show
        /// nothing until a value is set.
        /// </summary>
        [Category("Attributes")]
        [Description("Название программы")]
        public static readonly DependencyProperty AplicationNameProperty = DependencyProperty.Register("AplicationName", typeof(string), typeof(SplashScreenMainWindow), new PropertyMetadata(""));
        public string AplicationName
        {
            get { return (string)GetValue(AplicationNameProperty); }
            set { SetValue(AplicationNameProperty, value); }
        }

        public static readonly DependencyProperty AplicationDescriptionProperty = DependencyProperty.Register("AplicationDescription", typeof(string), typeof(SplashScreenMainWindow), new PropertyMetadata(""));
        public string AplicationDescription
        {
            get { return (string)GetValue(AplicationDescriptionProperty); }
            set { SetValue(AplicationDescriptionProperty, value); }
        }

        public static readonly DependencyProperty AplicationVersionProperty = DependencyProperty.Register("AplicationVersion", typeof(string), typeof(SplashScreenMainWindow), new PropertyMetadata(""));
        public string AplicationVersion
        {
            get { return (string)GetValue(AplicationVersionProperty); }
            set { SetValue(AplicationVersionProperty, value); }
        }

        public static readonly DependencyProperty AplicationTrademarkProperty = DependencyProperty.Register("AplicationTrademark", typeof(string), typeof(SplashScreenMainWindow), new PropertyMetadata(""));
        public string AplicationTrademark
        {
            get { return (string)GetValue(AplicationTrademarkProperty); }
            set { SetValue(AplicationTrademarkProperty, value); }
        }

        [Category("Attributes")]
        [Description("Иконка")]
        public static readonly DependencyProperty AplicationIconProperty = DependencyProperty.Register("AplicationIcon", typeof(ImageSource), typeof(SplashScreenMainWindow), new PropertyMetadata(null));
        public ImageSource AplicationIcon
        {
            get { return (ImageSource)GetValue(AplicationIconProperty); }
            set { SetValue(AplicationIconProperty, value); }
        }

        /// <summary>
        /// The default list is created once, at registration, so every window that never sets
        /// RetomTypes shares the same ObservableCollection. Assign a new list before changing items
        /// for one window.
        /// </summary>
        [Category("Attributes")]
        [Description("Тип прибора")]
        public static readonly DependencyProperty RetomTypesProperty = DependencyProperty.Register("RetomTypes", typeof(System.Collections.Generic.IList<RetomTypeEnum>), typeof(SplashScreenMainWindow), new PropertyMetadata(new System.Collections.ObjectModel.ObservableCollection<RetomTypeEnum>()));
        public System.Collections.Generic.IList<RetomTypeEnum> RetomTypes
        {
            get { return (System.Collections.Generic.IList<RetomTypeEnum>)GetValue(RetomTypesProperty); }
            set { SetValue(RetomTypesProperty, value); }
        }

        [Category("Attributes")]
        [Description("Фоновый рисунок")]
        public static readonly DependencyProperty BackgroundImageProperty = DependencyProperty.Register("BackgroundImage", typeof(ImageSource), typeof(SplashScreenMainWindow), new PropertyMetadata(null));
        public ImageSource BackgroundImage
        {
            get { return (ImageSource)GetValue(BackgroundImageProperty); }
            set { SetValue(BackgroundImageProperty, value); }
        }
        
        /// <summary>
        /// Unlike RetomTypes, this holds a single value, which is None until set.
        /// </summary>
        [Category("Attributes")]
        [Description("Тип прибора")]
        public static readonly DependencyProperty RetomTypeProperty = DependencyProperty.Register("RetomType", typeof(RetomTypeEnum), typeof(SplashScreenMainWindow), new PropertyMetadata(RetomTypeEnum.None));
        public RetomTypeEnum RetomType
        {
            get { return (RetomTypeEnum)GetValue(RetomTypeProperty); }
            set { SetValue(RetomTypeProperty, value); }
        }

        /// <summary>
        /// Delegates to the assembly overload with null.
        /// </summary>
        public SplashScreenMainWindow()
            : this(null)
        {
        }

        public SplashScreenMainWindow(Assembly assembly)
        {
            // Configure the loaded when ready to show the splash screen
            this.ShowInTaskbar = false;
            // CenterOwner is overridden once the window loads, because Window_Loaded then sets
            // Left and Top directly.
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStyle = WindowStyle.None;
            this.Topmost = true;

            // Hooked before InitializeComponent, so the handler is in place before the window can
            // load.
            this.Loaded += (this.Window_Loaded);
            InitializeComponent();
        }

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Centres the window on the primary screen from its declared size: a 600×400 window on
            // a 1920×1080 screen gets Left 660 and Top 340. This needs Width and Height set to
            // numbers, not Auto.
            Left = (System.Windows.SystemParameters.PrimaryScreenWidth - this.Width) / 2;
            Top = (System.Windows.SystemParameters.PrimaryScreenHeight - this.Height) / 2;
        }

        public void Capture(string filePath)
        {
            this.Capture(filePath, new PngBitmapEncoder());
        }

        public void Capture(string filePath, BitmapEncoder encoder)
        {
            // The bitmap size is Width and Height truncated to whole pixels at 96 dpi, so a window
            // 600.7 units wide yields a bitmap 600 pixels wide.
            RenderTargetBitmap bitmap = new RenderTargetBitmap(
                (int)this.Width,
                (int)this.Height, 96d, 96d, System.Windows.Media.PixelFormats.Pbgra32);
            bitmap.Render(this);
            // The frame is appended to the encoder passed in, so reusing an encoder adds one frame
            // per call. File.Create replaces any existing file at filePath.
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
            // Stops the dispatcher that owns this window, which ends message processing for every
            // window on that thread, not just this one.
            this.Dispatcher.InvokeShutdown();
        }
    }
}
