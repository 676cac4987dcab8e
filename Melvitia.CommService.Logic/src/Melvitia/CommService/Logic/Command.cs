/*
 * Carries one job from an operation thread to the communication thread and back. It holds the
 * operation id, the target DeviceIdent, and either a Request/Response pair or a handler-only mode,
 * plus any error raised while processing and an event that wakes the waiting thread. Its state
 * only moves forward, Requested to InProgress to Done, checked under a lock.
 */
using System;

using Melvitia.CommunicationLibrary.Protocols;
using Melvitia.CommunicationLibrary.DeviceIdentification;

namespace Melvitia.CommService.Logic
{
  public class Command
  {
    /// <summary>
    /// Same shape as the controller's GeneralCommand, which CommThread passes to the handler as
    /// this delegate.
    /// </summary>
    public delegate void GeneralCommandDelegate(DeviceIdent devIdent, Request request, Response response);
    /// <summary>
    /// The handler receives the command and a send function, so it can drive several
    /// request/response exchanges itself.
    /// </summary>
    public delegate void TightlyCoupledHandlerDelegate(Command cmd, GeneralCommandDelegate generalCommand);

    object stateLock;
	CmdStateEnum state;

    public CmdStateEnum State
    {
      get
      {
        lock (stateLock)
        {
          return state;
        }
      }

      set
      {
        lock (stateLock)
        {
          // Every other transition throws, including setting the current value again; for example
          // Requested to Done, or Done to anything.
          if ((state == CmdStateEnum.Requested && value == CmdStateEnum.InProgress) || (state == CmdStateEnum.InProgress && value == CmdStateEnum.Done))
            state = value;
          else
            throw new InvalidOperationException("Command.State can be change one way only: Requested --> InProgress a InProgress --> Done");
        }
      }
    }

    public uint OperationId { get; private set; }
    public DeviceIdent DeviceIdent { get; private set; }
    public Request Request { get; private set; } // Request/Response have to be only paired or request==null and response==null.
    public Response Response { get; private set; }
    public Exception CommException { get; private set; }

    /// <summary>
    /// Overwrites any earlier error, so when both the send and the handler fail in CommThread, only
    /// the handler's exception remains.
    /// </summary>
    public void SetError(Exception e)
    {
      CommException = e;
    }

    public void ResetError()
    {
      CommException = null;
    }

    /// <summary>
    /// Meaningful only once State is Done; before that it reports true because no error has been
    /// set yet.
    /// </summary>
    public bool SuccDone
    {
      get
      {
        return CommException == null;
      }
    }

    public System.Threading.ManualResetEventSlim waitHandle = new System.Threading.ManualResetEventSlim(false); //!< Signalled when the command has been processed; releases the threads waiting for it

    public bool TightlyCoupledHandlerOnlyRequested { get; private set; }
        public TightlyCoupledHandlerDelegate TightlyCoupledHandler { get; set; }

        public Command(uint operationId, DeviceIdent deviceIdent, Request request, Response response) :
            this(operationId, deviceIdent, request, response, false) { }

    /// <summary>
    /// With TightlyCoupledHandlerOnlyRequested true, the request and response arguments are not
    /// checked and are stored as null even when passed; with false, both must be non-null.
    /// </summary>
    public Command(uint operationId, DeviceIdent deviceIdent, Request request, Response response, bool TightlyCoupledHandlerOnlyRequested)
    {
      if (deviceIdent == null)
        throw new ArgumentNullException("Parameter deviceIdent is null.");

      if (TightlyCoupledHandlerOnlyRequested == false)
      {
        if (request == null)
          throw new ArgumentNullException("Parameter request is null.");

        if (response == null)
          throw new ArgumentNullException("Parameter response is null.");
      }

      this.stateLock = new object();
      this.state = CmdStateEnum.Requested;

      this.OperationId = operationId;
      this.DeviceIdent = deviceIdent;
      this.Request = null; // both must be set otherwise the command is partially defined
      this.Response = null;
      this.TightlyCoupledHandlerOnlyRequested = true;

      if (TightlyCoupledHandlerOnlyRequested == false)
      {
        this.Request = request;
        this.Response = response;
        this.TightlyCoupledHandlerOnlyRequested = false;
      }

      this.CommException = null;
    }

  }
}
