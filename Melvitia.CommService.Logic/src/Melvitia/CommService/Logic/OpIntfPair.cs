namespace Melvitia.CommService.Logic
{
  /// <summary>
  /// Pair of an operation and its interface manager (ManagerThread).
  /// </summary>
  public class OpIntfPair<T1, T2>
  {
    /// <summary>
    /// Intf is null when no interface manager matched the operation.
    /// </summary>
    public OpIntfPair(T1 op, T2 intf)
    {
      Op = op;
      Intf = intf;
    }

    public T1 Op { get; private set; }
    public T2 Intf { get; private set; }
  }
}
