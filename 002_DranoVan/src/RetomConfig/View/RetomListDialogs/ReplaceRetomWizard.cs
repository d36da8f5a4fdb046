/*
 * Defines a wizard preset to the replace-Retom type, passing the device and info through to
 * BaseWizard, and a Wizard extension that jumps to any page while leaving the current page's own
 * navigation settings unchanged.
 */
using System.Windows;
using Xceed.Wpf.Toolkit;

namespace DranoVan.RetomConfig.View.RetomListDialogs
{
    public class ReplaceRetomWizard : BaseWizard
    {
        public ReplaceRetomWizard(RetDriver.Info.Retom replaceRetom, RetDriver.Info.Base.IInfo retomInfo, bool set_new_retom_default_settings = true) : base(WizardTypeEnum.ReplaceRetom, replaceRetom, retomInfo, set_new_retom_default_settings)
        {
        }
    }

    public static class WizardPageEx
    {
        /// <summary>
        /// Afegeix una nova pagina al wizard i es situa en aquesta
        /// </summary>
        /// <param name="nextPage"></param>
        public static void GoPage(this Wizard wizard, WizardPage nextPage)
        {
            WizardPage currentPage = wizard.CurrentPage;
            WizardPage currentNextPage = wizard.CurrentPage.NextPage;

            bool? currentCanSelectNextPage = wizard.CurrentPage.CanSelectNextPage;
            // Forced true so the NextPage command runs even on a page that blocks moving on; the
            // saved value is put back afterwards.
            wizard.CurrentPage.CanSelectNextPage = true;

            wizard.CurrentPage.NextPage = nextPage;
            // This link is not undone, so Back from the new page returns to the page it was
            // reached from.
            nextPage.PreviousPage = wizard.CurrentPage;
            WizardCommands.NextPage.Execute(null, wizard);


            //restore values
            currentPage.NextPage = currentNextPage;
            currentPage.CanSelectNextPage = currentCanSelectNextPage;
        }
    }
}
