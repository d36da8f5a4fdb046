using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using DranoVan.RetomConfig.Base;
using DranoVan.RetomConfig.View.RetomListDialogs;
using DranoVan.RetomConfig.ViewModel;
using DranoVan.Tools;
using RetDriver.Info;
using RetDriver.Info.Base;
using RetDriver.Info.Extensions;
using static DranoVan.Windows.MainWindowCommands;

namespace DranoVan.RetomConfig.View
{
    /// <summary>
    /// The hardware settings window. One window is kept (Instance) and only hidden between uses:
    /// each ShowDialog loads a copy of the configuration into its view model, and OK applies it.
    /// Its tabs are the PART_*Tab resources, shown as the view model's TabItems.
    /// </summary>
    public partial class RetomConfigView : Window
    {
        public static readonly DependencyProperty OKCommandProperty = DependencyProperty.Register("OKCommand", typeof(ICommand), typeof(RetomConfigView));

        private readonly bool _manualMode;
        private readonly AnalogOutputsViewModel _analogOutputs = new AnalogOutputsViewModel();
        private readonly BinaryOutputsViewModel _binaryOutputs = new BinaryOutputsViewModel();
        private readonly DCOutputsViewModel _dcOutputs = new DCOutputsViewModel();

        public RetomConfigView(RetomConfigTabContent tabs, bool isReadOnly, bool manualMode, bool isAdvancedMode)
        {
            InitializeComponent();
            var localization = new LocalizationClass(Resources);
            localization.SetBaseResourcesDirectory("/DranoVan;component/RetomConfig/Resources");
            localization.LoadLanguage();
            _manualMode = manualMode;

            SetTabViewModel("PART_RetomGeneralTab", _dcOutputs);
            SetTabViewModel("PART_RetomAnalogOutputsTab", _analogOutputs);
            SetTabViewModel("PART_RetomAnalogInputsTab", new AnalogInputsViewModel());
            SetTabViewModel("PART_RetomBinaryInputsTab", new BinaryInputsViewModel());
            SetTabViewModel("PART_RetomBinaryOutputsTab", _binaryOutputs);
            SetTabViewModel("PART_IEC61850Tab", new IEC61850InfoViewModel());

            ViewModel = new RetomConfigViewModel { IsReadOnly = isReadOnly, IsAdvancedMode = isAdvancedMode, IsManualMode = manualMode };
            ViewModel.Parent = this;
            ViewModel.Content = tabs;
            DataContext = ViewModel;
            Closing += ViewModel.ClosingAction;
            Instance = this;
        }

        /// <summary>The last window made; MainWindowViewModel shows it again.</summary>
        public static RetomConfigView Instance { get; private set; }

        public RetomConfigViewModel ViewModel { get; private set; }

        public bool IsClosed { get; private set; }

        /// <summary>Set when the last showing applied changed settings.</summary>
        public bool IsDataChanged { get; set; }

        /// <summary>The configuration last applied by OK.</summary>
        public XElement XMLConfig { get; set; }

        public ICommand OKCommand
        {
            get { return (ICommand)GetValue(OKCommandProperty); }
            set { SetValue(OKCommandProperty, value); }
        }

        /// <summary>
        /// The tab shown; setting a tab that is not shown leaves the selection as it is.
        /// </summary>
        public RetomConfigTabContent SelectedTab
        {
            get
            {
                var tab = (PART_Tabs.SelectedItem as FrameworkElement)?.Tag;
                return tab is RetomConfigTabContent ? (RetomConfigTabContent)tab : ViewModel.SelectedTab;
            }
            set
            {
                var tab = PART_Tabs.Items.OfType<FrameworkElement>().FirstOrDefault(x => Equals(x.Tag, value));
                if (tab != null)
                    PART_Tabs.SelectedItem = tab;
            }
        }

        /// <summary>
        /// Limits the window to the given tabs and returns them.
        /// </summary>
        public RetomConfigTabContent ContentTabs(RetomConfigTabContent tabs)
        {
            ViewModel.Content = tabs;
            return ViewModel.Content;
        }

        /// <summary>
        /// Shows the live configuration on the given tab.
        /// </summary>
        public bool? ShowDialog(Window owner, RetomConfigTabContent selectedTab, bool isReadOnly, bool isAdvancedMode)
        {
            return ShowDialog(owner, () => ViewModel.LoadData(isReadOnly, selectedTab, isAdvancedMode, _manualMode));
        }

        /// <summary>
        /// Shows the given configuration with the grouping of one device preset as asked.
        /// </summary>
        public bool? ShowDialog(Window owner, InfoBase retomInfo, SinglHardwareSettingsParam parameters, bool isReadOnly, bool isAdvancedMode)
        {
            return ShowDialog(owner, () => ViewModel.LoadData(isReadOnly, parameters.SelectedTab, isAdvancedMode, _manualMode, retomInfo, parameters));
        }

        private bool? ShowDialog(Window owner, Action load)
        {
            if (owner != this && owner != null && owner.IsLoaded)
                Owner = owner;
            IsDataChanged = false;
            load();
            return ShowDialog();
        }

        protected override void OnClosed(EventArgs e)
        {
            IsClosed = true;
            ViewModel.Dispose();
            base.OnClosed(e);
        }

        private void SetTabViewModel(string key, InfoModelViewModel viewModel)
        {
            var menu = (MenuItemsControl)((TabItem)Resources[key]).Content;
            viewModel.Parent = menu;
            menu.DataContext = viewModel;
        }

        #region Devices

        private Retom SelectedDevice => (LogicalTreeHelper.FindLogicalNode((TabItem)Resources["PART_RetomFinderTab"], "PART_Devices") as ListView)?.SelectedItem as Retom;

        private void AddDevice_Click(object sender, RoutedEventArgs e)
        {
            using (var wizard = new AddNewRetomWizard(true, ViewModel.CopyOfInfoModel.WorkingRetoms, ViewModel.CopyOfInfoModel) { Owner = this })
                wizard.ShowDialog();
        }

        private void ReplaceDevice_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedDevice == null)
                return;
            using (var wizard = new ReplaceRetomWizard(SelectedDevice, ViewModel.CopyOfInfoModel, false) { Owner = this })
                wizard.ShowDialog();
        }

        private void ChangeAddress_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedDevice != null)
                using (var wizard = new ChangeAddressWizard(SelectedDevice) { Owner = this })
                    wizard.ShowDialog();
        }

        private void Associate_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedDevice != null)
                using (var wizard = new AssociateWisard(SelectedDevice) { Owner = this })
                    wizard.ShowDialog();
        }

        /// <summary>
        /// The device leaves the edited configuration together with its channels.
        /// </summary>
        private void RemoveDevice_Click(object sender, RoutedEventArgs e)
        {
            var retom = SelectedDevice;
            var info = ViewModel.CopyOfInfoModel;
            if (retom == null)
                return;
            info.VirtualAnalogOutputChanels.DeleteRetomChanels(retom.RetomAnalogOutputChanels, SourceTypeEnum.Command, true);
            info.VirtualAnalogInputChanels.DeleteRetomChanels(retom.RetomAnalogInputChanels, true);
            info.VirtualDigitalInputs.DeleteRetomChanels(retom.RetomDigitalInputs, true);
            info.VirtualDigitalOutputs.DeleteRetomChanels(retom.RetomDigitalOutputs, true);
            info.WorkingRetoms.Remove(retom);
        }

        #endregion

        #region Channels

        /// <summary>
        /// A limit typed in for one analog output is set on it.
        /// </summary>
        private void Value_LostFocus(object sender, RoutedEventArgs e)
        {
            SetValue((TextBox)sender, _analogOutputs.SetValueCommand);
        }

        /// <summary>
        /// The limit of the channel goes to its whole group or to all channels.
        /// </summary>
        private void ValueMenu_Click(object sender, RoutedEventArgs e)
        {
            var item = (MenuItem)sender;
            var box = (TextBox)((ContextMenu)item.Parent).PlacementTarget;
            SetValue(box, _analogOutputs.SetValueCommand);
            SetValue(box, Equals(item.Tag, "Group") ? _analogOutputs.SetValueToGroupCommand : _analogOutputs.SetValueToAllCommand);
        }

        private static void SetValue(TextBox box, ICommand command)
        {
            double value;
            var chanel = box.DataContext as VirtualAnalogOutputInfo;
            if (chanel != null && double.TryParse(box.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
            {
                var parameter = new ValueItemStruct
                {
                    ValueType = (ValueTypeEnum)Enum.Parse(typeof(ValueTypeEnum), (string)box.Tag),
                    AnalogData = chanel.Magnitude,
                    Value = value
                };
                if (command.CanExecute(parameter))
                    command.Execute(parameter);
            }
            box.GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
        }

        private void Trigger_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _binaryOutputs.ComboBox_SelectionChanged(sender, e);
        }

        private void AuxDCValue_LostFocus(object sender, RoutedEventArgs e)
        {
            var chanel = ((FrameworkElement)sender).DataContext;
            if (_dcOutputs.ValueChangeCommand.CanExecute(chanel))
                _dcOutputs.ValueChangeCommand.Execute(chanel);
        }

        #endregion
    }
}
