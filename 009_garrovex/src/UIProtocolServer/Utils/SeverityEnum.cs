namespace UIProtocolServer.Utils
{
    /// <summary>
    /// Severity of a log message; the code uses both spellings of each level.
    /// </summary>
    public enum SeverityEnum
    {
        Verb,
        Debug,
        DEBUG = Debug,
        Info,
        INFO = Info,
        Warn,
        Warning = Warn,
        Error,
        ERROR = Error,
        Fatal,
        FATAL = Fatal
    }
}
