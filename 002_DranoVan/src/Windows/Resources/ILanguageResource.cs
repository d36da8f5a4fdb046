/*
 * Internal set of read-only message texts, grouped by prefix: Loging_ for log entries,
 * TextBoxValid_ and Error_ for validation and error dialogs, Help_ for missing help, and
 * MainWindow_ for device handling messages. Implementations return the text, and the interface
 * decides only which messages exist.
 */
namespace DranoVan.Windows.Resources
{
    /// <summary>
    /// Описывает все методы доступа к инофрмационным сообщениям приложения
    /// </summary>
    internal interface ILanguageResource
    {
        /// <summary>
        /// Connection and parse entries come in pairs: one for success, and a CanNOT_ or Error_
        /// variant for failure.
        /// </summary>
        string Loging_ConnectedToServerMessage { get; }
        string Loging_CanNOT_ConnectedToServerMessage { get; }
        string Loging_ConnectedToDefaultServerMessage { get; }
        string Loging_CanNOT_ConnectedToDefaultServerMessage { get; }
        string Loging_RetomTypeParse { get; }
        string Loging_Error_RetomTypeParse { get; }
        string Loging_RetomConnectionTypeParse { get; }
        string Loging_Error_RetomConnectionTypeParse { get; }

        /// <summary>
        /// Entries logged over the life of the application, from pipe server start to close.
        /// </summary>
        string Loging_PipeServerOK { get; }
        string Loging_StartApplication { get; }
        string Loging_CloseApplication { get; }
        string Loging_ApplicationLoadComplite { get; }
        string Loging_SetLanguage { get; }
        string Loging_SetTemplate { get; }

        /// <summary>
        /// Header and message of the range error shown by text box validation.
        /// </summary>
        string TextBoxValid_Error_RangeError_Header { get; }
        string TextBoxValid_Error_RangeError_Message { get; }
        string Error_Title { get; }
        string Help_NotFound { get; }

        //IMainWindow
        string MainWindow_Exception { get; }
        /// <summary>
        /// Prompts and titles for selecting, searching and checking a device, each message paired
        /// with its title.
        /// </summary>
        string MainWindow_SelectDevice { get; }
        string MainWindow_SelectDevice_Title { get; }
        string MainWindow_DeviceSearching { get; }
        string MainWindow_DeviceSearching_Title { get; }
        string MainWindow_DeviceCheckConnection { get; }
        string MainWindow_DeviceNotRespond_WaitReady { get; }
        string MainWindow_WaitReady { get; }

        #region Message
        /// <summary>
        /// Messages for network, IP, busy device and firmware problems, followed by fault dialog
        /// titles and a generic unknown fault.
        /// </summary>
        string MainWindow_RetomNotAvailable { get; }
        string MainWindow_RetomNetProblem { get; }
        string MainWindow_RetomNotFound_ConnectOther { get; }
        string MainWindow_RetomNotRespond_ChangeIP { get; }
        string MainWindow_RetomDublicateIP_ChangeIP { get; }
        string MainWindow_RetomBusyByOtherProgram { get; }
        string MainWindow_CheckFirmareVersion { get; }
        string MainWindow_NeedUpdateRetomFirmware { get; }
        string MainWindow_StartRetomFirmwareUpdate { get; }
        string MainWindow_FirmwareVersionLessThanRecommended { get; }
        string MainWindow_NotWaitResponce { get; }
        string MainWindow_ProgramLoadingError { get; }
        string MainWindow_Fault_Title { get; }
        string MainWindow_MmsFault_Title { get; }
        string MainWindow_SyncFault_Title { get; }
        string MainWindow_UnknownFault { get; }
        /// <summary>
        /// Start refusals: no test set besides IEC 61850 devices, or a TM-9 slot fault.
        /// </summary>
        string IECComm_NotRetomFound { get; }
        string TM_9_ConnectionError { get; }
        #endregion
    }
}
