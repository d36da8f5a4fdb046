/*
 * Holds the settings an IEC explorer is built from and normalizes them on construction, so two
 * sets describing the same source compare equal. Empty strings become null, a file name becomes an
 * absolute path, and IP parts lose leading zeros. Equals then compares all seven fields.
 */
using System.IO;

namespace DranoVan.IecExplorer
{
    public class IecExplorerViewModelOptions
    {
        public IecSelectionModes SelectionMode = IecSelectionModes.DataAttribute;
        public IecAttributeCategories AttributeCategory = IecAttributeCategories.FunctionalConstraint;
        public bool SclMode = false;
        public string FileName = null;
        public string IpAddress = null;
        public string LogicalDevice = null;
        public string ControlBlock = null;

        public IecExplorerViewModelOptions(
            IecSelectionModes selectionMode = IecSelectionModes.DataAttribute, 
            IecAttributeCategories attributeCategory = IecAttributeCategories.FunctionalConstraint, 
            bool sclMode = false, 
            string fileName = null, 
            string ipAddress = null, 
            string logicalDevice = null, 
            string controlBlock = null
            )
        {
            SelectionMode = selectionMode;
            AttributeCategory = attributeCategory;
            SclMode = sclMode;
            // GetFullPath resolves a relative name against the current directory, so the stored
            // value depends on it.
            if (string.IsNullOrEmpty(fileName))
                FileName = null;
            else
                FileName = Path.GetFullPath(fileName);
            if (string.IsNullOrEmpty(ipAddress))
                IpAddress = null;
            else
            {
                string[] ss = ipAddress.Split('.');
                for (int i = 0; i < ss.Length; i++)
                {
                    // A zero octet keeps one "0", also before a port: "00" gives "0", "0:102" stays.
                    string trimmed = ss[i].TrimStart('0');
                    ss[i] = trimmed.Length < ss[i].Length && (trimmed.Length == 0 || trimmed[0] == ':') ? "0" + trimmed : trimmed;
                }
                IpAddress = string.Join(".", ss);
            }
            if (string.IsNullOrEmpty(logicalDevice))
                LogicalDevice = null;
            else
                LogicalDevice = logicalDevice;
            if (string.IsNullOrEmpty(controlBlock))
                ControlBlock = null;
            else
                ControlBlock = controlBlock;
        }

        /// <summary>
        /// Strings are compared by value with ==. This is an overload, not an override of
        /// object.Equals, so it runs only when called with this type, and a null argument throws.
        /// </summary>
        public bool Equals(IecExplorerViewModelOptions viewModelOptions)
        {
            if (SelectionMode == viewModelOptions.SelectionMode)
                if (AttributeCategory == viewModelOptions.AttributeCategory)
                    if (SclMode == viewModelOptions.SclMode)
                        if (FileName == viewModelOptions.FileName)
                            if (IpAddress == viewModelOptions.IpAddress)
                                if (LogicalDevice == viewModelOptions.LogicalDevice)
                                    if (ControlBlock == viewModelOptions.ControlBlock)
                                        return true;
            return false;
        }
    }
}
