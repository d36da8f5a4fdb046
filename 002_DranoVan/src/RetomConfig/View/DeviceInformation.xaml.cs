using DranoVan.RetomConfig.ViewModel;
using DranoVan.Tools;
using DranoVan.Windows;

namespace DranoVan.RetomConfig.View
{
    /// <summary>
    /// Shows the type, serial number and software versions of the working device.
    /// </summary>
    public partial class DeviceInformation : RetWindow
    {
        public DeviceInformation()
        {
            InitializeComponent();
            var localization = new LocalizationClass(Resources);
            localization.SetBaseResourcesDirectory("/DranoVan;component/RetomConfig/Resources");
            localization.LoadLanguage();
            DataContext = new DeviceInformationVM();
        }
    }
}
