/*
 * Internal command identifiers, mostly Get/Set pairs plus server and search signals. Values follow
 * declaration order from 0, so inserting a member shifts every later value.
 */
namespace DranoVan.Threading.Communication.Enums
{
    internal enum BasePoolCommands
    {
        LogWriteLine,
        SetLocalization,
        GetLocalization,
        SetTemplate,
        GetTemplate,
        GetRetomConfig,
        SetRetomConfig,
        GetRetomDriverGUID,
        CreateRetomDriver,
        RemoveRetomDriverInstance,
        IsMaster,
        CheckAccess,
        Release,
        GetAdvancedMode,
        SetAdvancedMode,
        CheckProgrammRun,
        ServerIsBusy,
        ServerIsFree,
        StartFind,
        StopFind,
        GetLogPath,
        SetStatusInfo,
        GetStatusInfo
    }
}
