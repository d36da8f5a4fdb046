/*
 * Status bar control whose dependency properties carry window state into the bar. ArchiveFileName
 * and IsRunning copy each new value into the RetStatusBarViewModel held as the DataContext of the
 * bar's first item. OnInitialized sets up localization and styles from a resource folder derived
 * from the type's namespace. It also binds TestProgressBar and ThreadStatus to same-named paths on
 * the inherited DataContext. OnApplyTemplate binds IsRunning to IsRetomRunning only when the
 * caller gave no value, so an explicit value or binding takes precedence.
 */
using DranoVan.Windows.Base;
using static DranoVan.Windows.MainWindowViewModel;
using System;
using System.Windows;
using System.Windows.Data;

namespace DranoVan.StatusBar
{
    /// <summary>
    /// Панель статуса диалогового окна
    ///     IsRunning - флаг индикации выполнения тестов
    /// </summary>
    public partial class RetStatusBar : System.Windows.Controls.Primitives.StatusBar
    {
        #region Fields
        /// <summary>
        /// Created in OnInitialized and null until then; it loads the language resources into this
        /// control's own Resources.
        /// </summary>
        protected DranoVan.Tools.LocalizationClass _Localization;
        /// <summary>
        /// Created in OnInitialized over the same Resources dictionary as the localization object.
        /// </summary>
        protected DranoVan.Tools.StyleClass _style = null;
        #endregion

        #region Dependency Properties

        /// <summary>
        /// Its default "..." is what the bar holds until a file name is assigned; the default alone
        /// does not invoke the change callback.
        /// </summary>
        public static readonly DependencyProperty ArchiveFileNameProperty = DependencyProperty.Register(nameof(ArchiveFileName), typeof(string), typeof(RetStatusBar),
            new FrameworkPropertyMetadata("...", new PropertyChangedCallback(OnArchiveFileNamePropertyChanged)));

        public string ArchiveFileName
        {
            get { return (string)GetValue(ArchiveFileNameProperty); }
            set { SetValue(ArchiveFileNameProperty, value); }
        }

        private static void OnArchiveFileNamePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var statusBar = source as RetStatusBar;
            // Changes that arrive before a DataContext exists are dropped, and nothing replays
            // them once one is set.
            if (statusBar == null || statusBar.DataContext == null)
                return;

            // Requires at least one item, with the first being a FrameworkElement; the view model
            // is read from that item's DataContext, not from the bar's own.
            var viewModel = (statusBar.Items[0] as FrameworkElement).DataContext as ViewModel.RetStatusBarViewModel;
            if (viewModel == null)
                return;
            // A non-string NewValue becomes null through the 'as' cast.
            viewModel.ArchiveFileName = e.NewValue as string;
        }

        /// <summary>
        /// This property, IsRetomCommandPullBusy, IsHarmonics and IsSyncInContact have no change
        /// callback, and nothing in this class reads them; they only hold values for bindings.
        /// </summary>
        public static readonly DependencyProperty IsAdvancedModeProperty = DependencyProperty.Register(nameof(IsAdvancedMode), typeof(bool?), typeof(RetStatusBar),
            new FrameworkPropertyMetadata());

        public bool? IsAdvancedMode
        {
            get { return (bool?)GetValue(IsAdvancedModeProperty); }
            set { SetValue(IsAdvancedModeProperty, value); }
        }

        public static readonly DependencyProperty IsRetomCommandPullBusyProperty = DependencyProperty.Register(nameof(IsRetomCommandPullBusy), typeof(bool?), typeof(RetStatusBar),
            new FrameworkPropertyMetadata());

        public bool? IsRetomCommandPullBusy
        {
            get { return (bool?)GetValue(IsRetomCommandPullBusyProperty); }
            set { SetValue(IsRetomCommandPullBusyProperty, value); }
        }

        public static readonly DependencyProperty IsHarmonicsProperty = DependencyProperty.Register(nameof(IsHarmonics), typeof(bool?), typeof(RetStatusBar),
            new FrameworkPropertyMetadata());

        public bool? IsHarmonics
        {
            get { return (bool?)GetValue(IsHarmonicsProperty); }
            set { SetValue(IsHarmonicsProperty, value); }
        }

        public static readonly DependencyProperty IsSyncInContactProperty = DependencyProperty.Register(nameof(IsSyncInContact), typeof(bool?), typeof(RetStatusBar),
            new FrameworkPropertyMetadata());

        public bool? IsSyncInContact
        {
            get { return (bool?)GetValue(IsSyncInContactProperty); }
            set { SetValue(IsSyncInContactProperty, value); }
        }

        /// <summary>
        /// A null default lets OnApplyTemplate tell that no value was ever given and attach its
        /// fallback binding.
        /// </summary>
        public static readonly DependencyProperty IsRunningProperty = DependencyProperty.Register(nameof(IsRunning), typeof(bool?), typeof(RetStatusBar),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnIsRunningPropertyChanged)));

        public bool? IsRunning
        {
            get { return (bool?)GetValue(IsRunningProperty); }
            set { SetValue(IsRunningProperty, value); }
        }

        private static void OnIsRunningPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var statusBar = source as RetStatusBar;
            if (statusBar == null || statusBar.DataContext == null)
                return;

            var viewModel = (statusBar.Items[0] as FrameworkElement).DataContext as ViewModel.RetStatusBarViewModel;
            if (viewModel == null)
                return;
            // Null and both bool values pass through unchanged, so the view model can also show an
            // unknown state.
            viewModel.IsRunning = e.NewValue as bool?;
        }

        /// <summary>
        /// Bound in OnInitialized to the DataContext's ProgressBar path, not set directly.
        /// </summary>
        public static readonly DependencyProperty TestProgressBarProperty = DependencyProperty.Register(nameof(TestProgressBar), typeof(TestProgressBar), typeof(RetStatusBar),
            new FrameworkPropertyMetadata());
        public TestProgressBar TestProgressBar
        {
            get { return (TestProgressBar)GetValue(TestProgressBarProperty); }
            set { SetValue(TestProgressBarProperty, value); }
        }

        public static readonly DependencyProperty ThreadStatusProperty = DependencyProperty.Register(nameof(ThreadStatus), typeof(MainThreadStatus), typeof(RetStatusBar),
            new FrameworkPropertyMetadata());
        public MainThreadStatus ThreadStatus
        {
            get { return (MainThreadStatus)GetValue(ThreadStatusProperty); }
            set { SetValue(ThreadStatusProperty, value); }
        }

        #endregion

        #region Constructors
        public RetStatusBar()
            : base()
        {
            InitializeComponent();
        }
        #endregion

        #region Override
        protected override void OnInitialized(EventArgs e)
        {
            // GetType() is used, so a derived status bar builds the path from its own namespace.
            // The first segment is taken as the assembly name. For example,
            // "DranoVan.StatusBar" gives "/DranoVan;component/StatusBar/Resources".
            var thisType = this.GetType();
            // Получение namespace сборки класса
            var classNamespace = thisType.Namespace.Split('.');

            // The first namespace segment becomes the assembly in the pack path, and the remaining
            // segments become folders.
            var source = $"/{classNamespace[0]};component/";
            for (var i = 1; i < classNamespace.Length; i++)
                source += classNamespace[i] + "/";
            source += "Resources";


            // Инициализация локализации
            _Localization = new DranoVan.Tools.LocalizationClass(this.Resources);
            // Must follow the creation of _Localization and come before LoadLanguage below, which
            // runs after the directory is set.
            _Localization.SetBaseResourcesDirectory(source);
            // Инициализация стилей
            _style = new DranoVan.Tools.StyleClass(this.Resources);


            _Localization.LoadLanguage();
            // Applies a template taken from the static LocalizationClassBase.Template with the
            // flag set to true.
            _Localization.SetTemplate(CalvaZa.Tools.LocalizationClassBase.Template, true);

            //Biding of TestProgressBar

                var binding = new Binding
                {
                    Path = new PropertyPath("ProgressBar")
                };
                // A binding with no Source resolves against the DataContext, so the property stays
                // at its default until the bar inherits a DataContext that has ProgressBar.
                this.SetBinding(TestProgressBarProperty, binding);

            //Biding of ThreadStatus
                var threadStatusBinding = new Binding
                {
                    Path = new PropertyPath("ThreadStatus")
                };
                // Same DataContext-relative binding for the ThreadStatus path.
                this.SetBinding(ThreadStatusProperty, threadStatusBinding);
            //-----------
            base.OnInitialized(e);
        }

        /// <summary>
        /// Обработчик применения шаблона
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The base template logic runs first, before the IsRunning fallback is decided.
            base.OnApplyTemplate();

            // If XAML sets IsRunning or binds it, a local entry exists and nothing changes. On a
            // later template re-application, the binding made here is itself a local entry, so it
            // is not replaced.
            if (!IfSetLocalValue(this, IsRunningProperty) && !IsRunning.HasValue)
            {
                var isRetomRunningBinding = new Binding { Path = new PropertyPath("IsRetomRunning") };
                SetBinding(IsRunningProperty, isRetomRunningBinding);
            }
        }

        /// <summary>
        /// возвращает состояние проверки свойства, заданного локально
        /// </summary>
        private static bool IfSetLocalValue(DependencyObject d, DependencyProperty dp)
        {
            // Enumerates only locally set entries, bindings included; values coming from styles or
            // inheritance are not listed.
            var localValueEnumerator = d.GetLocalValueEnumerator();
            while (localValueEnumerator.MoveNext())
                if (localValueEnumerator.Current.Property == dp)
                    return true;
            return false;
        }
        #endregion

    }
}
