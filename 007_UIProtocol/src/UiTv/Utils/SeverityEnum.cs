namespace UiTv.Utils
{
    /// <summary>
    /// Log severities; the client core spells them Debug/Notice/Warning/Error, the WPF client
    /// DEB/WARN/ERROR.
    /// </summary>
    public enum SeverityEnum
    {
        Debug,
        DEB,
        Notice,
        Warning,
        WARN,
        Error,
        ERROR
    }

    /// <summary>
    /// Special log channels.
    /// </summary>
    public enum SignalSeverityEnum
    {
        MutaMonitor
    }
}
