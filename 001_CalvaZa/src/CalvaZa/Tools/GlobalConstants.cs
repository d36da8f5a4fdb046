/*
 * Holds process-wide values: a settings path set at run time, the 1e-7 tolerance Numeric compares
 * doubles with, a 50 Hz frequency, limits, a log sub-folder, and a check for the WPF UI thread.
 */
using System;
using System.Windows;
using System.Threading;

namespace CalvaZa.Tools
{
    public static class GlobalConstants
    {
        static public String AppSystemSettingsPath { get; set; }

        #region Numeric constants

        public static readonly double epsilon = 0.0000001;
        public static readonly double zero_epsilon = 0.00000000000000000001;
        public static readonly double Freq = 50; // f, Hz

        #endregion
        #region numeric constants

        public const int MAXIMUM_RUNNING_PROGRAMS = 99;
        public const int TEXBOXVALID_TIMEOUT = 100;
        public static readonly string LogFileSubDir = "Dynamics\\Logs";
        #endregion

        public static bool IsMainThread()
        {
            // With no running WPF Application or dispatcher thread, as in a console or test host,
            // the answer is false.
            if (Application.Current == null || Application.Current.Dispatcher == null ||
                Application.Current.Dispatcher.Thread == null) return false;

            if (Thread.CurrentThread == null) return false;

            return Thread.CurrentThread.ManagedThreadId == Application.Current.Dispatcher.Thread.ManagedThreadId;
        }
    }
}
