namespace System
{
    /// <summary>
    /// Each level is its own bit so levels can be combined. Always is 0 and adds nothing, so All =
    /// 1+4+32+64 = 101, without GuiOnly or FileOnly.
    /// </summary>
    [Flags]
    public enum LogLevel
    {
        Always = 0,
        Debug = 1,
        Info = 4,
        Warning = 32,
        Error = 64,
        /// <summary>
        /// Messages that are not to be present in the log file
        /// </summary>
        GuiOnly = 256,
        FileOnly = 512,
        All = Always | Debug | Info | Warning | Error
    }
}
