/*
 * Abstract request base whose only contract is debug text, which Controller.GeneralCommand writes
 * to its logs.
 */
namespace Melvitia.CommunicationLibrary.Protocols {
  public abstract class Request : IDebugStringClass {
    public abstract string ToDebugString();
  }
}
