namespace Melvitia.CommService.Logic
{
  /// <summary>
  /// State of a command in the CmdsTable: Requested -> InProgress -> Done.
  /// </summary>
  public enum CmdStateEnum
  {
    /// <summary>
    /// Declaration order follows the lifecycle; Requested is the default (zero) value.
    /// </summary>
    Requested,
    InProgress,
    Done
  }
}
