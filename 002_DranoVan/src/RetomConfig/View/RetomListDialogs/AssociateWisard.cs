using RetDriver.Info;

namespace DranoVan.RetomConfig.View.RetomListDialogs
{
    /// <summary>
    /// Binds the device to this computer, freeing it first when another computer holds it.
    /// </summary>
    public class AssociateWisard : BaseWizard
    {
        public AssociateWisard(Retom retom) : base(WizardTypeEnum.Associate, retom, null, false)
        {
        }
    }
}
