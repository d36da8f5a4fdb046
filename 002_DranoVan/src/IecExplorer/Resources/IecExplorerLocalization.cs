/*
 * Static paired English and Russian display names for the IED device and SCL file model sources.
 */
using CalvaZa.Resources;

namespace DranoVan.IecExplorer.Resources
{
    internal class IecExplorerLocalization
    {
        public static readonly LocalizationString IedModelName = LocalizationString.Create("IED device", "Устройство IED");
        public static readonly LocalizationString SclModelName = LocalizationString.Create("SCL file", "Файл SCL");
    }
}
