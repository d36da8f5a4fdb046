using RetDriver.Info;

namespace DranoVan.RetomConfig.View.RetomListDialogs
{
    /// <summary>
    /// Gives the device a free address in its network (found, or typed in) and checks the
    /// connection at it.
    /// </summary>
    public class ChangeAddressWizard : BaseWizard
    {
        public ChangeAddressWizard(Retom retom) : base(WizardTypeEnum.ChangeAddress, retom, null, false)
        {
        }
    }
}
