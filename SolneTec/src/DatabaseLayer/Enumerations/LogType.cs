namespace SolneTec
{
    /// <summary>
    /// Kind of log entry, stored as a byte in LogsType. In namespace SolneTec so that both the
    /// data layer and the business layer see it.
    /// </summary>
    public enum LogType : byte
    {
        Undefined = 0,
        Information = 1,
        Warning = 2,
        Error = 3
    }
}
