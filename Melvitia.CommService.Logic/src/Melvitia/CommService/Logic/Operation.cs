// Communication service operation set
// 
// Filename: src/Melvitia/CommService/Logic/Operation.cs
namespace Melvitia.CommService.Logic
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Melvitia.CommService.Common;
    using Melvitia.CommunicationLibrary;
    using Melvitia.CommunicationLibrary.DeviceIdentification;
    using Exceptions.DevComm;
    using ServiceUtils;
    using Types;

    #region Types

    /// <summary>
    /// Device type and operation type matched together; ManagerThread compares both fields against
    /// Operations.DevOpCancelationForbiden.
    /// </summary>
    public struct DevOpTypeBind
        {
            public DevOpTypeBind(DevType devType, OpType opType)
                {
                    this.devType = devType;
                    this.opType = opType;
                }

            private DevType devType;
            private OpType opType;

            /// <summary>
            /// Property DevType definition
            /// </summary>
            public DevType DevType
                {
                    get { return devType; }
                }

            /// <summary>
            /// Property OpType definition
            /// </summary>
            public OpType OpType
                {
                    get { return opType; }
                }
        }

    /// <summary>
    /// Tracks one waiting client; ManagerThread links a client to its operation only through
    /// OperationId.
    /// </summary>
    public class Client
        {
            public Client(uint ticket, uint operationId, uint clientTimeoutSec)
                {
                    Ticket = ticket;
                    OperationId = operationId;
                    ClientTimeoutSec = clientTimeoutSec;
                    UtcCreated = System.DateTime.UtcNow;
                    UtcLastClientQuery = System.DateTime.UtcNow;
                }

            public uint Ticket { get; private set; }
            public uint OperationId { get; private set; }
            public uint ClientTimeoutSec { get; private set; }
            public System.DateTime UtcCreated { get; private set; }
            //*****************************************
            //*** Client timeout is applied only if "UtcLastClientQuery" differs "UtcCreated"!
            public System.DateTime UtcLastClientQuery { get; set; }
        }

    /// <summary>
    /// Shared operation record; its state only moves forward and its result is readable only once
    /// it is Done.
    /// </summary>
    public class Operation
        {
            #region Attributes

            private OpState state;
            private OpResponseData responseData;
            private Exception resultException;

            private double progressRatio;

            #endregion

            #region data interface

            public OpType OpType { get; private set; }

            public DeviceIdent DeviceIdent { get; private set; }

            /// <summary>
            /// Property State definition ( StartRequested -> InProgress -> Done)
            /// </summary>
            public OpState State
                {
                    get { return state; }
                    // Only StartRequested->InProgress, StartRequested->Done and InProgress->Done
                    // pass. Anything else throws InvalidOperationException, including setting the
                    // current state again (Done->Done). So every caller that moves to Done throws
                    // on an operation already Done.
                    set
                        {
                            // Allowed states changes definition:
                            if ((state == OpState.StartRequested && value == OpState.InProgress) ||
                                 (state == OpState.StartRequested && value == OpState.Done) || // due to fail on start? 
                                 (state == OpState.InProgress && value == OpState.Done))
                                {
                                    // Allowed change state
                                }
                            else
                                {
                                    // Fail due to not allowed transition 
                                    throw new System.InvalidOperationException("Invalid change of operation state demanded.");
                                }

                            // Do state progress
                            state = value;

                            // Make action according to state
                            switch (value)
                                {
                                    case OpState.InProgress:
                                        {
                                            // Each state is entered at most once, so UtcStarted
                                            // and UtcDone are each written at most once and stay
                                            // null if that state is skipped.
                                            UtcStarted = System.DateTime.UtcNow;
                                        }
                                        break;

                                    case OpState.Done:
                                        {
                                            UtcDone = System.DateTime.UtcNow;
                                        }
                                        break;
                                }

                            // If switched to the Done => set progressRatio to 1
                            if (state == OpState.Done)
                                {
                                    // if (operation has been done)
                                    progressRatio = 1.0;
                                }
                        }
                }

            public uint OperationId { get; private set; }

            //**************************
            //*** Operation requests ***
            //**************************

            public OpRequestData RequestData { get; private set; }

            //***************************
            //*** Operation responses ***
            //***************************

            /// <summary>
            /// Gets OpRespons data (only if State == Done)
            /// </summary>
            public OpResponseData ResponseData
                {
                    get
                        {
                            // Reading before Done throws instead of returning a partial or null
                            // result.
                            if (State != Common.OpState.Done)
                                {
                                    throw new InvalidOperationException("It is senseless to obtain ResponseData when operation is still not done.");
                                }
                            return responseData;
                        }
                }

            public Exception ResultException
                {
                    get
                        {
                            if (State != Common.OpState.Done)
                                {
                                    throw new InvalidOperationException("It is senseless to obtain ResultException when operation is still not done.");
                                }
                            return resultException;
                        }
                }

            /// <summary>
            /// Goes through ResultException, so it throws before Done; use InternalOpFailed inside
            /// the class while the operation is running.
            /// </summary>
            public bool OpFailed
                {
                    get { return ResultException != null; }
                }

            private bool InternalOpFailed
                {
                    get
                        {
                            return resultException != null;
                        }
                }

            /// <summary>
            /// Gets or sets the progress ratio
            /// </summary>
            /// <remarks>
            /// Until the operation has not been done, the value is a percentage of operation done. 
            /// Operation interface sets the value truely, but
            /// operation itself Gets the value.
            /// 
            /// Value is from range &lt;0.0, 1.0&gt;
            /// Sets to 1
            /// </remarks>
            /// <value>The progress ratio value.</value>
            public double ProgressRatio
                {
                    get
                        {
                            // comfort interface to operation waiter here.
                            return progressRatio;
                        }
                    set
                        {
                            // Clamped to [0, 1]: -0.2 gives 0.0, 1.5 gives 1.0, 0.4 stays 0.4.
                            progressRatio = value <= 0.0 ? 0.0 : value >= 1.0 ? 1.0 : value;
                        }
                }
            /// <summary>
            /// Gets or sets the progress percent.
            /// </summary>
            /// <remarks>
            /// Until the operation has not been done, the value is a percentage of operation done. 
            /// Operation interface sets the value truely, but
            /// operation itself Gets the value.
            /// 
            /// Value is from range &lt;0.0, 100.0&gt;
            /// Sets to 100.0
            /// </remarks>
            /// <value>The progress percent.</value>
            public double ProgressPercent
                {
                    get
                        {
                            // Ratio 0.37 reads as 37.0.
                            return (100.0 * progressRatio);
                        }
                    set
                        {
                            // Clamped, then scaled to a ratio: 50 gives 0.5, 250 gives 1.0, -5
                            // gives 0.0.
                            progressRatio = value <= 0.0 ? 0.0 : value >= 100.0 ? 1.0 : value / 100.0;
                        }
                }

            /// <summary>
            /// Gets the UTC date time of operation creation.
            /// </summary>
            public System.DateTime UtcCreated { get; private set; }
            /// <summary>
            /// Gets the UTC date time of operation set into OpState.InProgress.
            /// </summary>
            public Nullable<System.DateTime> UtcStarted { get; private set; }
            /// <summary>
            /// Gets the UTC date time of operation set into OpState.Done.
            /// </summary>
            public Nullable<System.DateTime> UtcDone { get; private set; }

            /// <summary>
            /// If value is true, the service will ignore fail exception during request
            /// status etc. Recommended to set to true only if opersation is in 
            /// Done state ( and also, if exception is not already set to false );
            /// </summary>
            public bool IsUndertakenBySuccessorOp { get; set; }

            #endregion

            #region constructors

            public Operation(OpType opType, DeviceIdent devDesc, OpRequestData data, uint operationId)
                {
                    this.OpType = opType;
                    this.DeviceIdent = devDesc;
                    this.state = OpState.StartRequested;
                    this.OperationId = operationId;
                    this.UtcCreated = System.DateTime.UtcNow;
                    this.UtcStarted = null;
                    this.UtcDone = null;
                    // Goes through the clamping setter; 0.0 is stored unchanged.
                    this.ProgressRatio = 0.0;

                    this.RequestData = data;
                    this.responseData = null;
                    this.resultException = null;
                    this.IsUndertakenBySuccessorOp = false;
                }

            #endregion

            #region external method's interface


            /// <summary>
            /// Always moves the operation to Done, so it throws on an operation that is already
            /// Done.
            /// </summary>
            public void SetOpFailed(Exception resultException)
                {
                    this.SetOpFailed(resultException, true);
                }

            /// <summary>
            /// Sets fail information, ResultException and sets OpState to Done. Sets response data to null.
            /// </summary>
            /// <param name="resultException">Result exception.</param>
            /// <param name="setToDone">Indicates whether to set operation to done or not.
            /// Sets it! By default it is true.
            /// You can set it to false, but recommended to set it true ;-)
            /// </param>
            /// <exception cref="Exception">Is thrown if argument is null.</exception>
            public void SetOpFailed(Exception resultException, bool setToDone)
                {
                    // Log
                    if (OperationLog.Instance.CanAppend(LogTypeEnum.DevCommEvents))
                        {
                            OperationLog.Append(LogTypeEnum.DevCommEvents,
                                new System.Text.StringBuilder()
                                .AppendLine("Operation.SetOpFailed")
                                .AppendLine(string.Format("OpType={0}", OpType.ToString()))
                                .AppendLine(string.Format("DeviceIdent: {0}", this.DeviceIdent != null ? this.DeviceIdent.ToString() : "NULL"))
                                .AppendLine("Result exception:")
                                .AppendLine(new Melvitia.Exceptions.ExcExplorer(resultException).FullDebug)
                                .ToString());
                        }

                    // resultException 
                    if (resultException == null) throw new ArgumentNullException("Argument exception of Operation.SetError must not be null!");

                    // State
                    if (setToDone) this.State = OpState.Done; // has to be called AFTER reading operation

                    // Response data
                    this.responseData = null;

                    // only the first exception is remembered
                    if (this.resultException == null)
                        {
                            // Only the first exception is kept. A later one is attached only when
                            // both are DevCommException; any other later exception is dropped. The
                            // combining branch is reached only if the first failure was recorded
                            // with setToDone false; otherwise the second call already throws at
                            // the Done transition.
                            this.resultException = resultException;
                        }
                    else
                        {
                            // If previous exception remembered is DevCommException ...
                            if (this.resultException is DevCommException && resultException is DevCommException)
                                {
                                    // => add Related exception - so both exceptions will be shown
                                    ((DevCommException)this.resultException).AddRelatedException((DevCommException)resultException);
                                }
                        }
                }

            public void SetFailedOpToDone()
                {
                    // The out value is discarded; only the state change matters here.
                    bool instantRead; // not used ;-)
                    this.SetFailedOpToDone(out instantRead);
                }

            /// <summary>
            /// Sets operation state to done only if operation has failed.
            /// </summary>
            /// <param name="opFailed">Indicates if operation has failed.</param>
            public void SetFailedOpToDone(out bool opFailed)
                {
                    opFailed = false;
                    if (this.InternalOpFailed)
                        {
                            // Throws if the operation is already Done, because Done->Done is
                            // rejected; when nothing failed, the state is left untouched.
                            this.State = OpState.Done;  // has to be called AFTER reading operation
                            opFailed = true;
                        }
                }

            /// <summary>
            /// Sets successful done operation after ProgressRatio reach value 1.0 - hard coded within function 
            /// and pointed response data.
            /// </summary>
            /// <param name="responseData">Response data.</param>
            public void SetOpSuccDone(OpResponseData responseData)
                {
                    // A recorded failure takes precedence; a success cannot overwrite it.
                    if (this.resultException != null)
                        {
                            throw new InvalidOperationException("Operation.SetOpSuccDone can not be called when Operation ResultException is assigned!");
                        }
                    this.State = OpState.Done; // has to be called AFTER reading operation
                    // Assigned only after the transition succeeded, so a rejected transition
                    // leaves the response data unchanged.
                    this.responseData = responseData;
                }


            #endregion
        }

    //*************************************
    //*** Particular types of containers ***
    public class OpTableType : Dictionary<uint, Operation>
        {
            public OpTableType()
                {
                }
        }

    public class ClientTableType : Dictionary<uint, Client>
        {
            public ClientTableType()
                {
                }
        }

    #endregion
}
