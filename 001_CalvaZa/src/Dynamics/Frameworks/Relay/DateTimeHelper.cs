using System;

namespace Dynamics.Frameworks.Relay
{
    /// <summary>
    /// Статический класс-помощник для конвертации между datetime и unixtime
    /// </summary>
    public static class DateTimeHelper
    {
        public static string GetTimeSpanHMSPresentation(TimeSpan timeSpan)
        {
            // Hours come from TotalHours, so whole days are folded in: 1 day 2:03:04 gives
            // "26:03:04".
            return string.Format("{0}:{1}:{2}", Math.Floor(timeSpan.TotalHours).ToString("00"), timeSpan.Minutes.ToString("00"), timeSpan.Seconds.ToString("00"));
        }

        /// <summary>
        /// Конвертирует время из формата UnixTimeMilliseconds в DateTime
        /// </summary>
        /// <param name="time">Время из формата UnixTimeMilliseconds</param>
        /// <returns>Время DateTime</returns>
        public static DateTime FromUnixTimeMilliseconds(long time)
        {
            // Negative input yields default(DateTime) rather than a date before 1970. The result
            // has unspecified Kind; 86400000 gives 1970-01-02 00:00.
            return time < 0
              ? default(DateTime)
              : new DateTime(1970, 1, 1).AddMilliseconds(time);
        }

        /// <summary>
        /// Конвертирует время из формата DateTime в UnixTimeMilliseconds
        /// </summary>
        /// <param name="dateTime">Время DateTime</param>
        /// <returns>Время из формата UnixTimeMilliseconds</returns>
        public static long ToUnixTimeMilliseconds(DateTime dateTime)
        {
            var timeSpan = dateTime.Subtract(new DateTime(1970, 1, 1));
            
            // The subtraction ignores Kind. Any date before 1970 returns -1, which
            // FromUnixTimeMilliseconds turns into default(DateTime).
            return timeSpan.TotalMilliseconds < 0 ? -1 : (long)Math.Round(timeSpan.TotalMilliseconds);
        }

        /// <summary>
        /// Конвертирует время из формата UnixTimeNanoseconds в DateTime
        /// </summary>
        /// <param name="time">Время из формата UnixTimeNanoseconds</param>
        /// <returns>Время DateTime</returns>
        public static DateTime FromUnixTimeNanoseconds(long time)
        {
            return time < 0
              ? default(DateTime)
              : new DateTime(1970, 1, 1).AddTicks(time / 100);
        }
    }
}
