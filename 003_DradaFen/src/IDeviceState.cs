namespace DradaFen
{
    /// <summary>
    /// The state of a device model: the device, its connection, the request in progress and its
    /// result, the last error and the control output (check point).
    /// </summary>
    public interface IDeviceState
    {
        DeviceInfo Device { get; }
        DeviceStatus Status { get; }
        RequestState Request { get; }
        InternalProcess Process { get; }
        InternalResult Result { get; }
        ProgressInfo Progress { get; }
        ErrorInfo Error { get; }
        uint CheckPointKey { get; }
        string CheckPointValue { get; }
    }

    /// <summary>
    /// Whether a request to the device is running
    /// </summary>
    public enum RequestState
    {
        Ready,
        InProgress
    }

    /// <summary>
    /// The operation the model is running
    /// </summary>
    public enum InternalProcess
    {
        Ready,
        Connecting,
        Disconnecting,
        Finding,
        ReadingCheckPoint,
        ReadingSetting,
        ReadingTestMode,
        WritingCheckPointKey,
        WritingCheckPointValue,
        WritingSetting
    }

    /// <summary>
    /// How the last operation ended
    /// </summary>
    public enum InternalResult
    {
        NoResult,
        Ok,
        Error
    }
}
