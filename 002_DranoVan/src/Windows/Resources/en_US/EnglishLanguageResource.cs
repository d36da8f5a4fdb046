/*
 * Supplies the English text for log messages, dialog titles and prompts through ILanguageResource.
 * Every property returns a fixed literal. Texts with {0}, {1} and {2} are composite format strings
 * that callers fill in, for example with string.Format, so their placeholder numbering must match
 * the Russian resource, which implements the same interface.
 */
namespace DranoVan.Windows.Resources.en_US
{
    /// <summary>
    /// Stateless: any instance returns the same strings, and adding a member to ILanguageResource
    /// requires adding it here too.
    /// </summary>
    internal class EnglishLanguageResource : ILanguageResource
    {
        /// <summary>
        /// The {0} slot takes the server being connected to; the three properties after this one
        /// use one slot the same way.
        /// </summary>
        public string Loging_ConnectedToServerMessage { get { return "Connected to server: {0}."; } }
        public string Loging_CanNOT_ConnectedToServerMessage { get { return "Can not connect to server: {0}."; } }
        /// <summary>
        /// The two "Debug Mode" texts describe the default-server case and keep the single {0}
        /// slot.
        /// </summary>
        public string Loging_ConnectedToDefaultServerMessage { get { return "Debug Mode: Connected to defualt server: {0}."; } }
        public string Loging_CanNOT_ConnectedToDefaultServerMessage { get { return "Debug Mode: Can not connect to defualt server: {0}."; } }
        /// <summary>
        /// Each parse message has an error partner on the next line; both take the raw string or
        /// parsed value in {0}.
        /// </summary>
        public string Loging_RetomTypeParse { get { return "Retom Type: {0}"; } }
        public string Loging_Error_RetomTypeParse { get { return "Can not parse retom type string: '{0}'."; } }
        public string Loging_RetomConnectionTypeParse { get { return "Retom connection type: {0}."; } }
        public string Loging_Error_RetomConnectionTypeParse { get { return "Can not parse retom connection type string: '{0}'."; } }
        public string Loging_PipeServerOK { get { return "Logging pipe is changed."; } }
        public string Loging_StartApplication { get { return "Low level init complite: Start Application."; } }
        public string Loging_CloseApplication { get { return "Close Application."; } }
        public string Loging_ApplicationLoadComplite { get { return "Application Loading Completed."; } }
        public string Loging_SetLanguage { get { return "Set '{0}' localization."; } }
        public string Loging_SetTemplate { get { return "Set template '{0}'."; } }

        /// <summary>
        /// The header is used as a title, while the message takes the value and the two bounds.
        /// </summary>
        public string TextBoxValid_Error_RangeError_Header { get { return "Range error."; } }
        /// <summary>
        /// For example, string.Format with 12, 0 and 10 gives "The value 12 is out of range:
        /// [0:10]."
        /// </summary>
        public string TextBoxValid_Error_RangeError_Message { get { return "The value {0} is out of range: [{1}:{2}]."; } }

        public string Error_Title { get { return "Error."; } }
        public string Help_NotFound { get { return "Help file '{0}' not found."; } }

        public string MainWindow_Exception { get { return "Program evaluation error"; } }
        /// <summary>
        /// The embedded \n splits the text into two lines in whatever control displays it.
        /// </summary>
        public string MainWindow_SelectDevice { get { return "No appliance has been selected for operation.\nSelect the appliance you want to work with."; } }
        public string MainWindow_SelectDevice_Title { get { return "A device has not been selected for operation."; } }
        public string MainWindow_DeviceSearching { get { return "Wait. Searching for available devices."; } }
        public string MainWindow_DeviceSearching_Title { get { return "Searching for RETOM"; } }
        /// <summary>
        /// {0} holds the device number; the other device prompts below use their single slot the
        /// same way.
        /// </summary>
        public string MainWindow_DeviceCheckConnection { get { return "Wait. Checking communication with the RETOM №{0}."; } }
        public string MainWindow_DeviceNotRespond_WaitReady { get { return "The device did not respond to the search request.\nWaiting for readiness."; } }
        public string MainWindow_WaitReady { get { return "Waiting for device availability"; } }
        public string MainWindow_RetomNotAvailable { get { return "RETOM is not available"; } }
        public string MainWindow_RetomNetProblem { get { return "Network problem"; } }
        public string MainWindow_RetomNotFound_ConnectOther { get { return "RETOME №{0} not found on the network. Connect to another device?"; } }
        public string MainWindow_RetomNotRespond_ChangeIP { get { return "RETOM №{0} does not respond, the IP address may not be correctly set. Assign a different IP address?"; } }
        public string MainWindow_RetomDublicateIP_ChangeIP { get { return "RETOM IP address #{0} conflicts with another device on the network. Assign a different IP address?"; } }
        public string MainWindow_RetomBusyByOtherProgram { get { return "RETOM №{0} is busy with another program."; } }
        public string MainWindow_CheckFirmareVersion { get { return "Checking the internal version of RETOM"; } }
        public string MainWindow_NeedUpdateRetomFirmware { get { return "It is necessary to update the internal software RETOM"; } }
        /// <summary>
        /// Needs three arguments in this order: the bracketed item, the current version and the
        /// recommended version; passing fewer makes string.Format throw FormatException.
        /// </summary>
        public string MainWindow_StartRetomFirmwareUpdate { get { return "The internal version of the RETOM device [{0}] {1} is less than the recommended {2}.\nStart RETOM update?"; } }
        public string MainWindow_FirmwareVersionLessThanRecommended { get { return "Firmware version less than recommended"; } }
        public string MainWindow_NotWaitResponce { get { return "Did not wait for a message turning on the device"; } }
        public string MainWindow_ProgramLoadingError { get { return "Errors occurred while loading the program."; } }

        /// <summary>
        /// Fault titles are plain text with no placeholders, except UnknownFault, which puts the
        /// fault in {0}.
        /// </summary>
        public string MainWindow_Fault_Title { get { return "Fault"; } }
        public string MainWindow_MmsFault_Title { get { return "Error on Mms logic"; } }
        public string MainWindow_SyncFault_Title { get { return "Error on Sync logic"; } }
        public string MainWindow_UnknownFault { get { return "Unknown fault: {0}"; } }

        /// <summary>
        /// Fixed sentences with no format slots, so they can be shown without formatting.
        /// </summary>
        public string IECComm_NotRetomFound { get { return "No RETOM test set found besides the IEC 61850 devices."; } }
        public string TM_9_ConnectionError { get { return "TM-9 connection error: each RETOM must sit in its own TM-9 slot."; } }
    }
}
