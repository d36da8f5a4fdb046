namespace CalvaZa.Log
{
    /// <summary>
    /// A pipe partner that takes the log lines of this program.
    /// </summary>
    public interface ILogPool
    {
        void LogWriteLine(string message, Logging.LogLevelEnum level);
    }
}
