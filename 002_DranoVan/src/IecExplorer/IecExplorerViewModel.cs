/*
 * Drives an IEC explorer that reads either a file source or a device source and reports the user's
 * choice as a semicolon-separated ReturnValue string. The constructor builds the data model and
 * file system, then starts both sources. Only the callback that matches sclMode applies the
 * initial selection through Initialize. FullPath switches ReturnValue entries between a form led
 * by the common logical-device prefix and a short form led by "*".
 */
using Dynamics.Frameworks.Relay.ComponentModel;
using System.Linq;
using System.Windows.Input;
using DranoVan.Windows.Base;
using System;

namespace DranoVan.IecExplorer
{
    public class IecExplorerViewModel : NotificationBaseObject
    {
        public IecExplorerViewModelOptions Options;
        /// <summary>
        /// Options must be assigned before this runs. File name and IP are copied only from the
        /// adapter type currently selected, so the other field keeps its old value. The logical
        /// device is copied in every selection mode except LogicalDevice.
        /// </summary>
        public void UpdateOptions()
        {
            if (DataModel.SelectedSourceAdapter is SclSourceAdapter)
                Options.FileName = ((SclSourceAdapter)DataModel.SelectedSourceAdapter).FileName;
            if (DataModel.SelectedSourceAdapter is IedSourceAdapter)
                Options.IpAddress = ((IedSourceAdapter)DataModel.SelectedSourceAdapter).IP;
            if (Options.SelectionMode != IecSelectionModes.LogicalDevice)
                Options.LogicalDevice = DataModel.SelectedLogicalDevice;
        }
        private bool _FullPath;
        public bool FullPath
        {
            get => _FullPath;
            set
            {
                // Entries are rewritten only when there is a selection and a data model; otherwise
                // only the flag is stored, as in the constructor, where ReturnValue is still
                // empty.
                if (!string.IsNullOrEmpty(ReturnValue))
                    if (DataModel != null)
                    {
                        string prefix = GetPrefix(DataModel.LogicalDeviceCollection);
                        // Without a common prefix the setter leaves here, so neither ReturnValue
                        // nor FullPath changes.
                        if (string.IsNullOrEmpty(prefix)) return;
                        string[] rvBits = ReturnValue.Split(';');
                        for (int i = 0; i < rvBits.Length; i++)
                        {
                            // With prefix "LD0/", true turns "*MMXU1.A" into "LD0/MMXU1.A" and
                            // false turns it back. Entries already in the requested form are
                            // skipped.
                            if (value)
                            {
                                if (rvBits[i].StartsWith(prefix)) continue;
                                if (rvBits[i].StartsWith("*")) rvBits[i] = rvBits[i].Substring(1);
                                rvBits[i] = prefix + rvBits[i];
                            }
                            else
                            {
                                if (!rvBits[i].StartsWith(prefix)) continue;
                                rvBits[i] = "*" + rvBits[i].Substring(prefix.Length);
                            }
                        }
                        ReturnValue = string.Join(";", rvBits);
                    }
                SetProperty(nameof(FullPath), value, ref _FullPath);
            }
        }

        /// <summary>
        /// A single name gets a trailing "/", so "LD0" gives "LD0/". Several names give their
        /// shared leading characters with no slash, so "IED1LD0" and "IED1LD1" give "IED1LD". The
        /// result is null for an empty array, when the first characters differ, or when the
        /// shortest name matches through its whole length, as with "LD" and "LD1".
        /// </summary>
        public static string GetPrefix(string[] logicalDevices)
        {
            if (logicalDevices.Length == 0)
                return null;
            if (logicalDevices.Length == 1)
                return logicalDevices[0] + "/";
            int min = logicalDevices[0].Length;
            for (int i = 1; i < logicalDevices.Length; i++)
                if(logicalDevices[i].Length < min)
                    min = logicalDevices[i].Length;
            for (int i = 0; i < min; i++)
            {
                char c = logicalDevices[0][i];
                for (int j = 1; j < logicalDevices.Length; j++)
                    if(logicalDevices[j][i] != c)
                    {
                        if (i == 0)
                            return null;
                        else
                        {
                            string prefix = logicalDevices[0].Substring(0, i);
                            return prefix;
                        }
                    }
            }
            return null;
        }

        private ICommand _ConfirmSelection;

        public bool MultiSelect = true;

        private string _ReturnValue = string.Empty;

        /// <summary>
        /// Each source starts only if it exists and has a non-empty address. The file callback
        /// loads the logical-device list used by GetPrefix in either mode.
        /// </summary>
        public IecExplorerViewModel(IecSelectionModes selectionMode, IecAttributeCategories attributeCategory, bool sclMode, string fileName, string ipAddress, string logicalDevice = null, string controlBlock = null, bool fullPath = true)
        {
            FullPath = fullPath;
            DataModel = new IecDataModel();
            DataModel.ExplorerViewModel = this;
            FileSystem = new IecFileSystem(DataModel);
            DataModel.SelectedSelectionMode = selectionMode;
            SclSourceAdapter fileSource = DataModel.SourceAdapterCollection.OfType<SclSourceAdapter>().FirstOrDefault();
            IedSourceAdapter deviceSource = DataModel.SourceAdapterCollection.OfType<IedSourceAdapter>().FirstOrDefault();
            if (fileSource != null && !string.IsNullOrEmpty(fileName))
                fileSource.OpenAsync(fileName, () =>
                {
                    if (fileSource.IsValid == true)
                    {
                        DataModel.LogicalDeviceCollection = fileSource.ModelExplorer.GetLogicalDevices();
                        fileSource.SelectAssociatedIED(logicalDevice);
                        if (sclMode) Initialize(selectionMode, attributeCategory, logicalDevice, controlBlock);
                    }
                });
            if (deviceSource != null && !string.IsNullOrEmpty(ipAddress))
                deviceSource.ConnectAsync(ipAddress, () =>
                {
                    if (!sclMode && deviceSource.IsConnected == true)
                    {
                        Initialize(selectionMode, attributeCategory, logicalDevice, controlBlock);
                    }
                });
            DataModel.SelectedSourceAdapter = !sclMode ? (IecSourceAdapter)deviceSource : fileSource;
        }

        /// <summary>
        /// The control block is selected only if CategoryElementCollection, read after the category
        /// is set, contains it; otherwise the current element stays.
        /// </summary>
        private void Initialize(IecSelectionModes objectSelectionMode, IecAttributeCategories attributeCategory, string logicalDevice = null, string controlBlock = null)
        {
            DataModel.SelectedLogicalDevice = logicalDevice;
            DataModel.SelectedAttributeCategory = attributeCategory;
            if (DataModel.CategoryElementCollection == null)
                return;
            int ceIndex = Array.IndexOf(DataModel.CategoryElementCollection, controlBlock);
            if (ceIndex < 0) return;
            DataModel.SelectedCategoryElement = controlBlock;
        }

        public IecDataModel DataModel { get; private set; }
        public IecFileSystem FileSystem { get; private set; }

        public string ReturnValue
        {
            get => _ReturnValue;
            set => SetProperty(nameof(ReturnValue), value, ref _ReturnValue);
        }

        /// <summary>
        /// Gets the confirm the selection.
        /// </summary>
        /// <returns>The confirm the selection.</returns>
        public ICommand ConfirmSelection
        {
            get
            {
                // Created on first read and then reused; it runs only for a non-empty string
                // argument.
                _ConfirmSelection =
                    _ConfirmSelection ?? new RelayCommand((value) => ConfirmSelectionExecute(value),
                                                          (value) => ConfirmSelectionCanExecute(value));
                return _ConfirmSelection;
            }
        }

        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        public void ConfirmSelectionExecute(object value)
        {
            ReturnValue = value as string;
        }

        /// <summary>
        /// Defines the method that determines whether the command can execute in its current state.
        /// </summary>
        public bool ConfirmSelectionCanExecute(object value)
        {
            return !string.IsNullOrEmpty(value as string);
        }
    }
}
