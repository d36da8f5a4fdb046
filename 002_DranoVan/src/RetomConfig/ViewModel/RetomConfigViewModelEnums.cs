/*
 * Choices for the configuration view model: the add-on type, a network status result, and whether
 * a value is a bound or a ratio.
 */
namespace DranoVan.RetomConfig.ViewModel
{
    public enum AdditionsEnum
    {
        Auto,
        Ret10,
        RetTN,
        Ret64_32,
        Ret61850
    }

    public enum CommunicationNetStatus
    {
        /// <summary>
        /// NA is 0, so an unset status reads as NA.
        /// </summary>
        NA,
        OK,
        DuplicateIP,
        IpNotInRange,
        RetomIP_IsNotSubnet,
        ClientIP_IsNotSubnet,
        Retom_IsOffline,
        StatusIsUpdating
    }

    public enum ValueTypeEnum
    {
        Minimum,
        Maximum,
        Ratio
    }
}
