using System;
using System.Runtime.InteropServices;
using CalvaZa.Log;

namespace DranoVan.Diagnostics
{
    /// <summary>
    /// One step of work written to a log when it ends: the message with the OK status, or with
    /// the error status when the step is left by an exception.
    /// </summary>
    public sealed class LogMessage : IDisposable
    {
        private readonly string _message;
        private readonly string _errorStatus;
        private readonly ILogPool _log;
        private readonly string _okStatus;

        public LogMessage(string message, string errorStatus, ILogPool log, string okStatus)
        {
            _message = message;
            _errorStatus = errorStatus;
            _log = log;
            _okStatus = okStatus;
        }

        public void Dispose()
        {
            bool failed = Marshal.GetExceptionPointers() != IntPtr.Zero;
            string line = _message + ": " + (failed ? _errorStatus : _okStatus);
            Logging.LogLevelEnum level = failed ? Logging.LogLevelEnum.Error : Logging.LogLevelEnum.Info;
            if (_log != null) _log.LogWriteLine(line, level);
            else Logging.LogWriteLine(line, level);
        }
    }
}
