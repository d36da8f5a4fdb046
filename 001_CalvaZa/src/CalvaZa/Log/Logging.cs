using System;
using System.IO;
using System.Reflection;
using CalvaZa.Tools;

namespace CalvaZa.Log
{
    /// <summary>
    /// The program's log: one file under <see cref="GlobalConstants.LogFileSubDir"/>, or the pipe
    /// partner set by <see cref="SetBasePool"/>.
    /// </summary>
    public static class Logging
    {
        public enum LogLevelEnum { LogLevelError, LogLevelPool, LogLevelOK, LogLevelNA, Debug, Info, Warning, Error, ERROR, Critical }

        static readonly object _lock = new object();
        static ILogPool _pool;

        /// <summary>
        /// Set while a line is handed to the pool, whose own log lines must not go back to it.
        /// </summary>
        [ThreadStatic]
        static bool _forwarding;

        /// <summary>
        /// The folder of the settings shared by all programs; the log folder lies below it.
        /// </summary>
        public static string AppGlobalSettingsPath { get; set; }

        public static string LogFilePath
        {
            get
            {
                string root = AppGlobalSettingsPath ?? Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string name = Assembly.GetEntryAssembly()?.GetName().Name ?? AppDomain.CurrentDomain.FriendlyName;
                return Path.Combine(root, GlobalConstants.LogFileSubDir, name + ".log");
            }
        }

        /// <summary>
        /// From now on the lines go to the pipe partner, which keeps the log of all programs.
        /// </summary>
        public static void SetBasePool(ILogPool pool)
        {
            _pool = pool;
        }

        /// <param name="needLocalization">the text was taken from the localized resources</param>
        public static void LogWriteLine(string message, LogLevelEnum level = LogLevelEnum.Info, bool needLocalization = false)
        {
            Write(null, message, level);
        }

        public static void LogWriteLine<TCaller>(string message, LogLevelEnum level)
        {
            Write(typeof(TCaller), message, level);
        }

        public static void LogWriteException(Exception ex)
        {
            Write(null, ex?.ToString(), LogLevelEnum.ERROR);
        }

        public static void LogWriteException<TCaller>(Exception ex)
        {
            Write(typeof(TCaller), ex?.ToString(), LogLevelEnum.ERROR);
        }

        public static void LogWriteException(Type caller, Exception ex)
        {
            Write(caller, ex?.ToString(), LogLevelEnum.ERROR);
        }

        static void Write(Type caller, string message, LogLevelEnum level)
        {
            string text = caller == null ? message : caller.Name + ": " + message;
            ILogPool pool = _pool;
            if (pool != null && !_forwarding && level != LogLevelEnum.LogLevelPool)
            {
                _forwarding = true;
                try
                {
                    pool.LogWriteLine(text, level);
                    return;
                }
                catch
                {
                    // the partner is gone: the line goes to this program's own file
                }
                finally
                {
                    _forwarding = false;
                }
            }

            try
            {
                string path = LogFilePath;
                lock (_lock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.AppendAllText(path, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}",
                        DateTime.Now, level, text, Environment.NewLine));
                }
            }
            catch
            {
                // a log that cannot be written must not stop the program
            }
        }
    }
}
