using System;
using System.Globalization;

namespace UiTv.Utils
{
    /// <summary>
    /// Writes the client's log lines to the console with time and severity.
    /// </summary>
    public static class Log
    {
        private static readonly object Lock = new object();

        /// <summary>
        /// The console needs no opening; kept so callers can prepare the log before use.
        /// </summary>
        public static void Open()
        {
        }

        public static void Write(SeverityEnum severity, string message)
        {
            lock (Lock)
            {
                Console.WriteLine("{0} [{1}] {2}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture), severity, message);
            }
        }

        public static void WriteException(Exception exception)
        {
            Write(SeverityEnum.Error, exception.ToString());
        }

        /// <summary>
        /// A trace line of the given nesting level.
        /// </summary>
        public static void WriteSpecial(string message, int level)
        {
            Write(SeverityEnum.Debug, string.Format(CultureInfo.InvariantCulture, "({0}) {1}", level, message));
        }

        /// <summary>
        /// A trace line of a special channel, such as the monitor around interface rendering.
        /// </summary>
        public static void WriteSpecial(string message, SignalSeverityEnum signal)
        {
            Write(SeverityEnum.Debug, string.Format(CultureInfo.InvariantCulture, "({0}) {1}", signal, message));
        }
    }
}
