namespace Common.NetStandard.Services.EvtLog {

    /// <summary>
    /// Kinds of event log records; the verbose ones are written only when EvtLogSettings enables them.
    /// </summary>
    public enum LogTypeEnum {
        /// <summary>
        /// Values are implicit: Info 0 to Error 2, the verbose kinds 3 to 6; a member inserted in
        /// between renumbers the ones after it.
        /// </summary>
        Info,
        Warning,
        Error,
        InfoVerbose,
        WarningVerbose,
        ErrorVerbose,
        DebugVerbose
    }

}
