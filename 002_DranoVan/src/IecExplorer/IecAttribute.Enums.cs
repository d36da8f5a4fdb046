/*
 * Two enums used by the IEC explorer, where each member is marked localizable and carries a
 * Description text. IecSelectionModes shares four entries with IecAttributeCategories but replaces
 * FunctionalConstraint and DataSet with DataAttribute and LogicalDevice.
 */
using System.ComponentModel;
using System.Windows.Markup;
using DranoVan.Tools;


namespace DranoVan.IecExplorer
{
    public enum IecAttributeCategories
    {
        [Localizable(true)]
        [Description("FunctionalConstraint")]
        FunctionalConstraint,
        [Localizable(true)]
        [Description("ManufacturingReport")]
        ManufacturingReport,
        [Localizable(true)]
        [Description("SubstationEvent")]
        SubstationEvent,
        [Localizable(true)]
        [Description("MulticastSampledValue")]
        MulticastSampledValue,
        [Localizable(true)]
        [Description("UnicastSampledValue")]
        UnicastSampledValue,
        [Localizable(true)]
        [Description("DataSet")]
        DataSet
    }

    public enum IecSelectionModes
    {
        [Localizable(true)]
        [Description("DataAttribute")]
        DataAttribute,
        [Localizable(true)]
        [Description("ManufacturingReport")]
        ManufacturingReport,
        [Localizable(true)]
        [Description("SubstationEvent")]
        SubstationEvent,
        /// <summary>
        /// The member name is MulicastSampledValue while its Description reads
        /// MulticastSampledValue, so code that matches by name and code that matches by description
        /// see different strings.
        /// </summary>
        [Localizable(true)]
        [Description("MulticastSampledValue")]
        MulicastSampledValue,
        [Localizable(true)]
        [Description("UnicastSampledValue")]
        UnicastSampledValue,
        [Localizable(true)]
        [Description("LogicalDevice")]
        LogicalDevice
    }
}
