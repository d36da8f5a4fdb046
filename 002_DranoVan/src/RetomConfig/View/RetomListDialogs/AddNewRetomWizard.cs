using System.Collections.Generic;
using RetDriver.Info;
using RetDriver.Info.Base;

namespace DranoVan.RetomConfig.View.RetomListDialogs
{
    /// <summary>
    /// Adds a found (or typed in) device to the working devices; a device already among them is
    /// refused.
    /// </summary>
    public class AddNewRetomWizard : BaseWizard
    {
        public AddNewRetomWizard(bool setNewRetomDefaultSettings, IEnumerable<Retom> workingRetoms, IInfo retomInfo)
            : base(WizardTypeEnum.AddNewRetom, null, retomInfo, setNewRetomDefaultSettings)
        {
            ViewModel.WorkingRetoms = workingRetoms;
        }
    }
}
