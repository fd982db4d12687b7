/*
 * Every overload here ends in the two-argument Write, which puts one console line per call under a
 * shared lock. The line holds the local time to the millisecond, the severity and the message.
 * Open and Close just log a marker line.
 */
using System;
using System.Globalization;

namespace UIProtocolServer.Utils
{
    /// <summary>
    /// Writes log messages to the console with time and severity.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// This one object is shared by all callers, so lines from concurrent threads are not
        /// interleaved.
        /// </summary>
        private static readonly object Lock = new object();

        public static void Open()
        {
            Write(SeverityEnum.Info, "Log opened");
        }

        public static void Close()
        {
            Write(SeverityEnum.Info, "Log closed");
        }

        public static void Write(SeverityEnum severity, string message)
        {
            lock (Lock)
            {
                // The invariant culture keeps the timestamp format the same on any locale. For
                // aliased values such as Info and INFO, the runtime picks which name is printed.
                Console.WriteLine("{0} [{1}] {2}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture), severity, message);
            }
        }

        public static void Write(SeverityEnum severity, string source, string method, string message)
        {
            // For example, source "Server", method "Start" and message "ok" are logged as
            // "Server.Start: ok".
            Write(severity, string.Format(CultureInfo.InvariantCulture, "{0}.{1}: {2}", source, method, message));
        }

        public static void WriteDebug(string message)
        {
            Write(SeverityEnum.Debug, message);
        }

        public static void WriteException(Exception exception)
        {
            Write(SeverityEnum.Error, exception.ToString());
        }
    }
}
