/*
 * Applies RetomDigitalItemsBehavor to digital inputs. It supplies a device's RetomDigitalInputs as
 * column items and calls UpdateRetom(null) whenever that device raises
 * RetomDigitalInputsActiveItemsChanged.
 */
using RetDriver.Info;
using System;
using System.Collections.Generic;

namespace DranoVan.RetomConfig.Base.DigitalInput
{
    public class RetomDigitalInputItemsBehavor : RetomDigitalItemsBehavor
    {
        #region Override methods

        protected override System.Collections.Generic.IEnumerable<RetDriver.Info.Base.IDigitalData> GetColumnItems(RetDriver.Info.Retom retom)
        {
            return retom.RetomDigitalInputs;
        }

        protected override void AttachRetomListeners(Retom retom)
        {
            retom.RetomDigitalInputsActiveItemsChanged += 
                Retom_RetomDigitalInputsActiveItemsChanged;
        }

        /// <summary>
        /// Each call removes one subscription of the same handler that AttachRetomListeners adds,
        /// so the two calls must be balanced.
        /// </summary>
        protected override void DetachRetomListeners(Retom retom)
        {
            retom.RetomDigitalInputsActiveItemsChanged -= 
                Retom_RetomDigitalInputsActiveItemsChanged;
        }

        private void Retom_RetomDigitalInputsActiveItemsChanged(object sender, EventArgs e)
        {
            UpdateRetom(null);
        }

        #endregion
    }
}
