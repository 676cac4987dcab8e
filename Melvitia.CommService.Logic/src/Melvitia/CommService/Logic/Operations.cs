/*
 * Keeps an in-memory registry of device operations and of the clients waiting on them, in one
 * lazily created instance guarded by a single static lock. AddOp checks each request against the
 * static rule tables at the end: which device types support which operations, which may run beside
 * which, which share one operation among clients, and which must follow an ancestor. It retries
 * blocked requests for a short window, then either attaches the caller to an existing operation or
 * creates a new operation plus a client ticket. Callers move operations through progress and
 * completion with the Set* methods, keyed by operation id, while clients poll by ticket through
 * IsOpDone and GetOpResult, which also refresh their last-query time. CancelClientsDueToTimeout
 * drops clients that stopped polling, ReleaseOp removes operation records, and GetTablesAndLock
 * must be paired with ReleaseLock on the same thread.
 */
using Melvitia.Exceptions.Operation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using Melvitia.CommService.Common;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.Types;
using Melvitia.ServiceUtils;
using System.Threading;

namespace Melvitia.CommService.Logic
{
	/// <summary>
	/// Every public method takes oLock itself, so callers need no locking except around tables
	/// obtained from GetTablesAndLock; Monitor locks are re-entrant, so the nested lock in
	/// GetOpAndUpdateUtcLastClientQuery does not deadlock when called from another locked method.
	/// </summary>
	public class Operations
	{
		/// <summary>
		/// Idle limit in seconds applied by the second pass of CancelClientsDueToTimeout whatever
		/// the client's own timeout is; 1200 seconds is twenty minutes.
		/// </summary>
		private const int SERVICE_OP_MAX_TIMEOUT_SEC = 1200;
		/// <summary>
		/// Used both for creating the singleton and for every access to the two tables.
		/// </summary>
		private static object oLock = new object();
		/// <summary>
		/// volatile so that the unlocked first check in Instance sees a fully published reference.
		/// </summary>
		private static volatile Operations instance;

		/// <summary>
		/// Last ticket handed to a client; it starts at the default 0, so the first ticket issued
		/// by IncTicket is 1, and it wraps from UInt32.MaxValue back to 0.
		/// </summary>
		private uint lastTicket;
		/// <summary>
		/// Last operation id issued; it starts at 0, so the first operation created gets id 1.
		/// </summary>
		private uint LastOperationId;
		/// <summary>
		/// Client records keyed by ticket; each one points to an operation through OperationId, and
		/// several clients may point to the same operation.
		/// </summary>
		private ClientTableType clientTable;
		/// <summary>
		/// Operation records keyed by operation id; removing clients leaves them here until
		/// ReleaseOp removes them.
		/// </summary>
		private OpTableType opTable;

		public static Operations Instance
		{
			get
			{
				// Double-checked locking: the outer test skips the lock once the instance exists,
				// and the inner test stops two threads that both passed the outer test from
				// creating two instances.
				if (instance == null)
				{
					lock (oLock)
					{
						if (instance == null)
						{
							instance = new Operations();
						}
					}
				}
				return instance;
			}
		}

		/// <summary>
		/// Reached only through Instance, so the service works on one pair of tables.
		/// </summary>
		private Operations()
		{
			this.LastOperationId = 0;
			this.opTable = new OpTableType();
			this.clientTable = new ClientTableType();
		}

		public OpTableType GetOpTableAndLock()
		{
			OpTableType opTable;
			ClientTableType clientTable;

			// The client table returned alongside is discarded, but the lock is still held, so the
			// caller must call ReleaseLock afterwards.
			this.GetTablesAndLock(out opTable, out clientTable);
			return opTable;
		}

		public void GetTablesAndLock(out OpTableType opTable, out ClientTableType clientTable)
		{
			// Enters the lock and returns without leaving it, so both tables stay locked until
			// ReleaseLock runs on this same thread; until then every other method of this class
			// blocks on other threads.
			Monitor.Enter(oLock);
			opTable = this.opTable;
			clientTable = this.clientTable;
		}

		public void ReleaseLock()
		{
			// Monitor.Exit throws SynchronizationLockException when the calling thread does not
			// hold the lock, so this must follow GetTablesAndLock on the same thread.
			Monitor.Exit(oLock);
		}

		/// <summary>
		/// Removes operation record from operations table.
		/// </summary>
		/// <param name="operationId">Identifier of the operation to remove.</param>
		public void ReleaseOp(uint operationId)
		{
			lock (oLock)
			{
				// Only the operation record goes; a client still pointing at it will make
				// GetOpAndUpdateUtcLastClientQuery throw InvalidOperationException on its next
				// lookup.
				opTable.Remove(operationId);
			}
		}

		/// <summary>
		/// Removes idle clients in two passes: first those idle longer than their own
		/// ClientTimeoutSec, then those idle longer than SERVICE_OP_MAX_TIMEOUT_SEC. Operations are
		/// not touched, so one whose last client goes stays in the table. Example: a client with a
		/// 30 s timeout last queried 45 s ago goes in the first pass; one with a 5000 s timeout
		/// idle for 1300 s survives the first pass and goes in the second.
		/// </summary>
		public void CancelClientsDueToTimeout()
		{
			// One timestamp taken before the lock serves both passes, so time spent waiting for
			// the lock does not add to any client's idle time.
			var CurrUtcDT = DateTime.UtcNow;
			lock (oLock)
			{
				var lClientTimeoutKeys = clientTable.Values.Where(client =>
						{
							return (CurrUtcDT - client.UtcLastClientQuery).TotalSeconds > client.ClientTimeoutSec;
						})
					.Select(client => client.Ticket);

				// The query is lazy and reads clientTable.Values, so its tickets are copied into a
				// list first and removed afterwards, keeping the table unchanged while it is being
				// enumerated.
				List<uint> lClientKeysToRemove = new List<uint>();
				foreach (var key in lClientTimeoutKeys)
					lClientKeysToRemove.Add(key);
				foreach (var key in lClientKeysToRemove)
					this.clientTable.Remove(key);
				
				// Second pass over the clients left after the first, with the fixed ceiling in
				// place of the per-client timeout.
				var lClient1200TimeoutKeys = clientTable.Values.Where(client =>
				{
					return (CurrUtcDT - client.UtcLastClientQuery).TotalSeconds > SERVICE_OP_MAX_TIMEOUT_SEC;
				})
					.Select(client => client.Ticket);
				// Cleared so that only tickets found by the second query are removed now.
				lClientKeysToRemove.Clear();
				foreach (var key in lClient1200TimeoutKeys)
					lClientKeysToRemove.Add(key);
				foreach (var key in lClientKeysToRemove)
					this.clientTable.Remove(key);
			}
		}

		public bool GetOpRequestData(uint operationId, out OpRequestData requestData)
		{
			lock (oLock)
			{
				// An unknown id gives false instead of an exception, with requestData set to null;
				// no client's last-query time is touched because the lookup is by operation id,
				// not ticket.
				if (!this.opTable.ContainsKey(operationId))
				{
					requestData = null;
					return false;
				}
				requestData = this.opTable[operationId].RequestData;
				return true;
			}
		}

		public bool IsOpUndertakenBySuccessorOp(uint operationId, out bool isUndertaken)
		{
			// The return value says whether the operation exists, and the out flag stays false
			// when it does not, so the flag means something only after a true result.
			isUndertaken = false;
			lock (oLock)
			{
				if (!this.opTable.ContainsKey(operationId))
				{
					return false;
				}
				isUndertaken = opTable[operationId].IsUndertakenBySuccessorOp;
				return true;
			}
		}

		public bool SetOpProgressRatio(uint operationId, double ratio)
		{
			lock (oLock)
			{
				if (!this.opTable.ContainsKey(operationId))
				{
					return false;
				}
				// Only the ratio is set; it is what GetOpTableDebugString prints, while IsOpDone
				// reports the separate ProgressPercent. No range is checked here.
				this.opTable[operationId].ProgressRatio = ratio;
				return true;
			}
		}

		public bool SetOpProgressPercent(uint operationId, double percent)
		{
			lock (oLock)
			{
				if (!this.opTable.ContainsKey(operationId))
				{
					return false;
				}
				// Only the percent is set; IsOpDone hands this value to polling clients. No range
				// is checked here.
				this.opTable[operationId].ProgressPercent = percent;
				return true;
			}
		}

		/// <summary>
		/// Sets output exception for operation identified by opId, sets operation to Done state.
		/// </summary>
		public bool SetOpFailed(uint operationId, Exception resultException)
		{
			// Passes setToDone as true, so the operation is also moved to Done along with the
			// stored exception.
			return SetOpFailed(operationId, resultException, true); ;
		}

		/// <summary>
		/// Sets output exception for operation identified by opId, sets operation to Done state.
		/// </summary>
		public bool SetOpFailed(uint operationId, Exception resultException, bool setToDone)
		{
			lock (oLock)
			{
				if (!this.opTable.ContainsKey(operationId))
				{
					return false;
				}
				// How the exception and setToDone are stored is left to Operation.SetOpFailed;
				// this method adds only the lock and the existence check.
				this.opTable[operationId].SetOpFailed(resultException, setToDone);
				return true;
			}
		}

		/// <summary>
		/// Sets operation identified by operationId to Done state if it failed.
		/// </summary>
		/// <param name="operationId"></param>
		/// <param name="opFailed">False if operation did not fail.</param>
		/// <returns>False if operation identified by operationId not found in the oplist.</returns>
		public bool SetFailedOpToDone(uint operationId, out bool opFailed)
		{
			lock (oLock)
			{
				// Assigned before the lookup so the out parameter has a value on the not-found
				// path as well.
				opFailed = false;
				if (!this.opTable.ContainsKey(operationId))
				{
					return false;
				}
				this.opTable[operationId].SetFailedOpToDone(out opFailed);
				return true;
			}
		}

		public bool SetOpSuccDone(uint operationId, OpResponseData responseData)
		{
			lock (oLock)
			{
				if (!this.opTable.ContainsKey(operationId))
				{
					return false;
				}
				// Clients bound to this operation read the stored response through GetOpResult
				// once the operation reports Done.
				this.opTable[operationId].SetOpSuccDone(responseData);
				return true;
			}
		}

		/// <summary>
		/// Removes operation and all it's associated client entries.
		/// </summary>
		public bool CancelAllOpClients(uint operationId)
		{
			lock (oLock)
			{
				if (!this.opTable.ContainsKey(operationId))
				{
					return false;
				}

				// Uses the Operation overload without the out flag; the operation record itself
				// stays in opTable, and only its clients are removed below.
				this.opTable[operationId].SetFailedOpToDone();

				// Finds every ticket bound to this operation, including tickets added when several
				// clients share one operation.
				var clientTableKeys = this.clientTable.Values
					.Where(client => client.OperationId == operationId)
					.Select(client => client.Ticket);

				// Tickets are copied out of the lazy query before removal so the client table is
				// not changed while it is enumerated.
				var clientTableKeysToRemove = new List<uint>();
				foreach (var key in clientTableKeys)
					clientTableKeysToRemove.Add(key);
				foreach (var key in clientTableKeysToRemove)
					this.clientTable.Remove(key);

				// True even when no client referenced the operation.
				return true;
			}
		}

		/// <summary>
		/// Adds operation to oplist with clients connected to it.
		/// </summary>
		/// <param name="dev">Identification of the device.</param>
		/// <param name="opType">Type of the operation.</param>
		/// <param name="requestData">Input data of the operation.</param>
		/// <param name="clientTimeoutSec">Client inactivity timeout in seconds.</param>
		/// <param name="ticket">Ticket of the created client.</param>
		/// <param name="responseData">Result of an already finished operation.</param>
		/// <param name="resultException">Exception of an already finished operation.</param>
		/// <returns>True if operation found in table and is in done state.</returns>
		/// <exception cref="OperationException">Error occurred when adding operation to oplist.</exception>
		public bool AddOp(DeviceIdent dev, OpType opType, OpRequestData requestData, uint clientTimeoutSec, out uint ticket, out OpResponseData responseData, out Exception resultException)
		{
			// Checked once before the retry loop; a termination that happens during the retries is
			// not seen here.
			if (ManagerThread.Instance.Terminated)
			{
				throw new OperationException(OperationErrorEnum.ManagerTerminated);
			}
			// loop is true only for the first attempt, which therefore runs without the 100 ms
			// pause; repeatRequested keeps the while loop running.
			bool loop = true;
			bool repeatRequested = true;
			// Start of the retry window; every elapsed-time check below is measured from here
			// across all attempts.
			int startTickCount = Environment.TickCount;

			// Retry window in milliseconds: 1000 by default, 3000 for the operation types listed
			// in the condition.
			int retryAddOpTimeoutMS = 1000;
			if (opType == OpType.C_ReadParext
				|| opType == OpType.CommandListDevice
				|| opType == OpType.E_WritePar
				|| opType == OpType.E_WriteParExt
				|| opType == OpType.E_WriteReg
				|| opType == OpType.E_WriteRegExt
				|| opType == OpType.F_ReadMemPkgAndWriteMemPkg
				|| opType == OpType.FlashDevice
				|| opType == OpType.FlashDeviceExt
				|| opType == OpType.C_WriteSafeAndWrite
				|| opType == OpType.C_WriteSafeAndWriteExt
			)
			{
				retryAddOpTimeoutMS = 3000;
			}

			// Counts attempts for the log messages only.
			int total_attempts = 0;

			// Returns true and sets repeatRequested again while the window has not run out;
			// elapsed time equal to the window still counts as inside. Example: with a 1000 ms
			// window, elapsed 1000 retries and 1001 makes the caller throw its error. Each retry
			// waits 100 ms first, so a 1000 ms window gives roughly ten attempts.
			Func<bool> repeatRequestedFunc = () =>
			{
				int elapsedTime = Operations.GetElapsedTime(Environment.TickCount, startTickCount);
				if (retryAddOpTimeoutMS - elapsedTime >= 0)
				{
					repeatRequested = true;
					return true;
				}
				return false;
			};

			while (repeatRequested)
			{
				total_attempts += 1;
				// The pause happens outside the lock, so other threads can finish or release
				// operations in the meantime.
				if (!loop)
					System.Threading.Thread.Sleep(100);
				
				loop = false;
				// Cleared at the start of every attempt; only repeatRequestedFunc sets it back to
				// true.
				repeatRequested = false;
				// All checks of one attempt read the tables under one hold of the lock, and a
				// continue leaves the lock before the next attempt's pause. The first query tests
				// SuppOpByDevice for the device type and the requested operation type.
				lock (oLock)
				{
					// Is operation supported by device ?
					bool isOpTypeSupportedByDev = SuppOpByDevice.Where(d => d.Key == dev.DevType)
						.SelectMany(d => d.Value, (d, o) => new { d, o })
						.Where(a => a.o == opType)
						.Select(a => a.o)
						.Any();

					// True when any operation on the same connection belongs to a different device
					// type, whatever its operation type; such a connection blocks this request.
					bool hasAnotherOpTypeWithSameConnIdent = opTable.Values
						.Where(op => op.DeviceIdent.ConnIdent.EqualsConn(dev.ConnIdent) &&
							op.DeviceIdent.DevType != dev.DevType)
						.Any();

					// Lazy query for operations on the same connection with the same device and
					// operation type; it is evaluated again each time Any or First is called on
					// it.
					var opsWithDevConnAndOpType = opTable.Values
						.Where(op => op.DeviceIdent.ConnIdent.EqualsConn(dev.ConnIdent) &&
							op.DeviceIdent.DevType == dev.DevType && op.OpType == opType);

					// For IDBoxAndDevice IsClosedDevice, the only pair listed, a second operation
					// can then pass the in-progress check below because that pair's
					// ConcurrentOpPerDevice entry lists IsClosedDevice itself.
					bool isOpConcurent = ConcurentSameOpPerDevice
						.Where(i => i.Item1 == dev.DevType && i.Item2 == opType).Any();

					// Pairs whose later requests join the existing operation as extra clients
					// instead of starting a new one.
					bool isSameOpMultiClient = MultiClientOperations
						.Where(i => i.Item1 == dev.DevType && i.Item2 == opType).Any();

					// Matches operations through EqualsIntf rather than EqualsConn, with the same
					// device and operation type, and keeps them only when the pair is in
					// OneOpPerInterface; the GroupJoin followed by SelectMany acts as an inner
					// join with that set.
					bool opsWithDevIntAndOpTypeHasFirstWithOneOpPerInterface = opTable.Values
						.Where(op => op.DeviceIdent.ConnIdent.EqualsIntf(dev.ConnIdent) &&
							op.DeviceIdent.DevType == dev.DevType && op.OpType == opType)
						.GroupJoin(OneOpPerInterface, op => new { DevType = op.DeviceIdent.DevType, OpType = op.OpType }, l => new { DevType = l.DevType, OpType = l.OpType }, (op, ope) => new { op, ope })
						.SelectMany(a => a.ope, (a, bind) => bind)
						.Any();

					// Builds a comma-separated list of the operation types on this connection for
					// log and error texts; operations E_ReadPar and OpenDevice give "E_ReadPar,
					// OpenDevice".
					Func<string> getOpsStr = () =>
					{
						var str = new StringBuilder();
						bool isFirst = true;
						foreach (var op in opTable.Values
							.Where(o => o.DeviceIdent.ConnIdent.EqualsConn(dev.ConnIdent)))
						{
							if (!isFirst) str.Append(", ");
							str.Append(op.OpType.ToString());
							isFirst = false;
						}
						string opsStr = str.ToString();
						return opsStr;
					};

					////////////////////////////////////////////////////
					// Operation support check
					////////////////////////////////////////////////////

					// Check if device and operation combination is supported.
					if (!isOpTypeSupportedByDev)
					{
						// An unsupported pair fails at once, with no retry and before any blocking
						// rule is checked.
						throw new OperationException(OperationErrorEnum.OperationNotSupported);
					}

					////////////////////////////////////////////////////
					// Multi client operations
					////////////////////////////////////////////////////

					if (hasAnotherOpTypeWithSameConnIdent)
					{
						// Retries while the window lasts, then fails with
						// DevIdentInUseByDifferentOp.
						if (!repeatRequestedFunc()) 
							throw new OperationException(OperationErrorEnum.DevIdentInUseByDifferentOp);
						continue;
					}

					// When the same operation type already exists on this connection, pairs that
					// are neither multi-client nor concurrent wait and retry; a concurrent-only
					// pair skips the multi-client branch and goes on to create its own operation
					// after the remaining checks.
					if (opsWithDevConnAndOpType.Any())
					{
						// check if operation is supported by other clients - reuse operation
						if (!(isSameOpMultiClient || isOpConcurent))
						{
							if (!repeatRequestedFunc()) 
								throw new OperationException(OperationErrorEnum.OpInProgressDevice);
							continue;
						}

						// Device supports multi clients using reference to one common operation.
						if (isSameOpMultiClient)
						{
							// The first operation with given devIdent and opType.
							// The rest operations with the same devIdent and opType will reference to this one.
							var first = opsWithDevConnAndOpType.First();
							// Only the first matching operation is considered, so every joining
							// client attaches to that one.
							switch (first.State)
							{
								// While the shared operation has not finished, the caller gets a
								// fresh ticket bound to its OperationId and polls it like its own;
								// false means no result is available yet.
								case OpState.StartRequested:
								case OpState.InProgress:
									// Get existing operation and create client
									IncTicket();
									this.clientTable.Add(lastTicket, new Client(lastTicket, first.OperationId, clientTimeoutSec));
									ticket = lastTicket;
									responseData = null;
									resultException = null;
									return false;
								// A finished shared operation is answered at once from its stored
								// result; ticket 0 and a true result tell the caller that no
								// client was created and nothing needs polling.
								case OpState.Done:
									// Reuse operation - client reads result, op registers client ticket expiration
									ticket = 0;
									responseData = first.ResponseData;
									resultException = first.ResultException;
									return true;
								default:
									throw new InvalidOperationException("Unknown OpState");
							}
						}
					}

					// Blocks a second operation of a OneOpPerInterface pair found through
					// EqualsIntf, for example another ADAM4150 ReadIO, retrying until the window
					// ends and then failing with OpInProgressInterface.
					if (opsWithDevIntAndOpTypeHasFirstWithOneOpPerInterface)
					{
						if (!repeatRequestedFunc()) 
							throw new OperationException(OperationErrorEnum.OpInProgressInterface);
						continue;
					}

					// check if other operations are currently in progress with the same device
					var anyOpsInProgress = opTable.Values
						.Where(op => op.DeviceIdent.ConnIdent.EqualsConn(dev.ConnIdent) &&
							op.DeviceIdent.DevType == dev.DevType &&
							!ConcurrentOpPerDevice
							.Where(l1 => l1.Key.DevType == op.DeviceIdent.DevType && l1.Key.OpType == op.OpType)
							.SelectMany(l1 => l1.Value, (l1, l2) => new { l1, l2 })
							.Where(a => a.l2 == opType)
							.Select(a => a.l2).Any())
						.Any();

					// anyOpsInProgress is true when an operation on the same connection and device
					// type has a ConcurrentOpPerDevice entry that omits the requested type, or has
					// no entry at all. Only the existing operation's entry is consulted, and State
					// is not read, so a Done operation still in the table blocks like a running
					// one. Example: with IDBoxAndDevice E_WritePar present, a new E_ReadPar is
					// blocked because that entry lists only IsOpenDevice, while a new IsOpenDevice
					// passes.
					if (anyOpsInProgress)
					{
						// Each blocked attempt that may still retry is logged at Error level
						// before the continue.
						if (repeatRequestedFunc())
						{
							if (OperationLog.Instance.CanAppend(LogTypeEnum.Error))
							{
								OperationLog.Append(LogTypeEnum.Error, string.Format("These operations are currently in progress with the device: {0}, attempsts {1}, duration ms: {2}", getOpsStr(), total_attempts, Environment.TickCount - startTickCount));
							}
							continue;
						}

						// The window is over: the conflict is logged once more and
						// ConcurentOpInProgress is thrown with the conflicting operation types in
						// the message.
						if (OperationLog.Instance.CanAppend(LogTypeEnum.Error))
						{
							OperationLog.Append(LogTypeEnum.Error, string.Format("These operations are currently in progress with the device: {0}, attempsts {1}, duration ms: {2}", getOpsStr(), total_attempts, Environment.TickCount - startTickCount));
						}
						throw new OperationException(string.Format("These operations are currently in progress with the device: {0}", getOpsStr()), OperationErrorEnum.ConcurentOpInProgress);
					}

					////////////////////////////////////////////////////
					// Chained operations
					////////////////////////////////////////////////////

					if (ChainingOpsSuccessorAncestorBinds.ContainsKey(new Tuple<DevType, OpType>(dev.DevType, opType)))
					{
						// operation device and type pair is supported to be chained with ancestor operation.
						var ancestorOpType = ChainingOpsSuccessorAncestorBinds[new Tuple<DevType, OpType>(dev.DevType, opType)];
						// The pair has an ancestor type in ChainingOpsSuccessorAncestorBinds, so
						// the request must carry the ancestor's ticket through
						// IOpChainSuccessorRequestData. Example: IDBoxAndDevice CommandListDevice
						// needs a finished, successful C_ReadParext on the same device and
						// connection.
						if (!(requestData is IOpChainSuccessorRequestData))
						{
							throw new OperationException(OperationErrorEnum.InvalidOpChainSuccessorRequestData);
						}

						// The ancestor is found by its client ticket, not its operation id, so the
						// ancestor's client must still exist.
						uint ancestorTicket = ((IOpChainSuccessorRequestData)requestData).AncestorTicket;

						// Find operation with ancestorTicket.
						// If operation is ancestor to successor op it must exist untill opSuccessor
						// is finished.
						var lClientTableValues = from Client client in clientTable.Values
							where client.Ticket == ancestorTicket
							from Operation op in opTable.Values
							select new {client, op};
						// lClientTableValues pairs the client owning ancestorTicket with every
						// operation; this keeps the pair whose operation belongs to that client,
						// so anyAncestor is false when the ticket is unknown or its operation is
						// gone, giving OptChainAncestorMissing instead of the exceptions
						// GetOpAndUpdateUtcLastClientQuery would throw.
						var anyAncestor = (from a in lClientTableValues
							where a.op.OperationId == a.client.OperationId
							select a.op).Any();
						if (!anyAncestor)
						{
							throw new OperationException(OperationErrorEnum.OptChainAncestorMissing);
						}

						// The lookup also refreshes the ancestor client's last-query time.
						var ancestorOp = this.GetOpAndUpdateUtcLastClientQuery(ancestorTicket);
						// These checks run without retry, in order: device type, expected ancestor
						// operation type, serial number, connection, Done state, not failed, and
						// response type; the first mismatch throws its own error.
						if (ancestorOp.DeviceIdent.DevType != dev.DevType)
						{
							throw new OperationException(OperationErrorEnum.OpChainAncestorMismatchDevice);
						}

						if (ancestorOp.OpType != ancestorOpType)
						{
							throw new OperationException(OperationErrorEnum.OpChainAncestorMismatchOpType);
						}

						if (ancestorOp.DeviceIdent.SerialNumber != dev.SerialNumber)
						{
							throw new OperationException(OperationErrorEnum.OpChainAncestorMismatchSN);
						}

						if (!ancestorOp.DeviceIdent.ConnIdent.EqualsConn(dev.ConnIdent))
						{
							throw new OperationException(OperationErrorEnum.OpChainedMismatchConnections);
						}

						if (ancestorOp.State != OpState.Done)
						{
							throw new OperationException(OperationErrorEnum.OpChainAncestorNotDone);
						}

						if (ancestorOp.OpFailed)
						{
							throw new OperationException(OperationErrorEnum.OpChainAncestorFailed);
						}

						// The response must implement IOpChainAncestorResponseData because it is
						// handed to the successor's request data below.
						if (!(ancestorOp.ResponseData is IOpChainAncestorResponseData))
						{
							throw new InvalidOperationException("Chain ancestor operation's response data must be of type IOpChainAncestorResponseData");
						}

						// New operation is initialization based on previous operation.
						this.IncOperationId();
						// The ancestor's response is then set on the same requestData instance
						// that was passed to this constructor.
						var newOp = new Operation(opType, dev, requestData, this.LastOperationId);
						((IOpChainSuccessorRequestData)requestData).AncestorResponseData = (IOpChainAncestorResponseData)ancestorOp.ResponseData;

						// Tables change only after every check passed, so a rejected successor
						// leaves both tables as they were.
						opTable.Add(this.LastOperationId, newOp);
						// One client is created for one operation
						IncTicket();
						// The successor gets its own single client and ticket; marking the
						// ancestor with IsUndertakenBySuccessorOp next makes CancelClient refuse
						// the ancestor's ticket.
						this.clientTable.Add(lastTicket, new Client(lastTicket, this.LastOperationId, clientTimeoutSec));

						// Mark ancestor operation as one undergoing successor operation request.
						ancestorOp.IsUndertakenBySuccessorOp = true;

						ticket = lastTicket;
						responseData = null;
						resultException = null;
						return false;
					}
					else
					{
						// One new operation is created for one new client
						IncOperationId();
						// Ordinary case: a new operation with a fresh id and one client ticket
						// pointing to it; false because the operation has only been registered and
						// has no result yet.
						opTable.Add(this.LastOperationId, new Operation(opType, dev, requestData, this.LastOperationId));
						IncTicket();
						this.clientTable.Add(lastTicket, new Client(lastTicket, this.LastOperationId, clientTimeoutSec));

						ticket = lastTicket;
						responseData = null;
						resultException = null;
						return false;
					}
				}
			}
			ticket = 0;
			responseData = null;
			resultException = null;
			return true;
		}

		public bool IsOpDone(uint ticket, out double progressPercent)
		{
			// The ticket lookup refreshes the client's last-query time, which keeps a polling
			// client out of CancelClientsDueToTimeout; an unknown ticket throws OperationException
			// with TicketNotFound.
			lock (oLock)
			{
				var op = this.GetOpAndUpdateUtcLastClientQuery(ticket);
				// This is the ProgressPercent set through SetOpProgressPercent, not the ratio.
				progressPercent = op.ProgressPercent;
				return op.State == OpState.Done;
			}
		}

		/// <exception cref="OperationException">Ticket not in clientTable OR operation not done OR general error while processing operation.</exception>
		public bool GetOpResult(uint ticket, out OpResponseData responseData, out Exception resultException)
		{
			lock (oLock)
			{
				var op = this.GetOpAndUpdateUtcLastClientQuery(ticket);
				// Calling before the operation is Done throws, with
				// OperationErrorEnum.OpInDoneState as the error value.
				if (op.State != OpState.Done)
				{
					throw new OperationException(OperationErrorEnum.OpInDoneState);
				}
				responseData = op.ResponseData;
				resultException = op.ResultException;
				// True means success; on failure the caller reads resultException, and
				// responseData is whatever the operation held.
				return !op.OpFailed;
			}
		}

		public void CancelClient(uint ticket)
		{
			lock (oLock)
			{
				// Removes only this client; the operation and any other clients sharing it stay.
				if (!this.clientTable.ContainsKey(ticket))
				{
					throw new OperationException(OperationErrorEnum.TicketNotFound);
				}

				// Refused while a chained successor has been requested from this client's
				// operation, so the ancestor's ticket stays in place; the lookup also refreshes
				// its last-query time.
				if (this.GetOpAndUpdateUtcLastClientQuery(ticket).IsUndertakenBySuccessorOp)
				{
					throw new OperationException(OperationErrorEnum.OpUndertakenBySuccessorOp);
				}
				this.clientTable.Remove(ticket);
			}
		}

		public void CancelAll()
		{
			lock (oLock)
			{
				// Clears client records only; operations stay in opTable, and later lookups of the
				// old tickets fail with TicketNotFound.
				this.clientTable.Clear();
			}
		}

		public string GetOpTableDebugString()
		{
			lock (oLock)
			{
				var str = "";
				// SelectMany with DefaultIfEmpty acts as a left outer join from operations to
				// their clients: an operation with two clients prints two lines, and one with no
				// clients prints one line with NULL in the three client columns.
				var lGroupedOps = this.opTable.Values.SelectMany(op => 
					this.clientTable.Values
						.Where(oClient => oClient.OperationId == op.OperationId)
						.DefaultIfEmpty(), (op, client) => new { op, client });
				foreach (var op in lGroupedOps)
				{
					// The NULL texts keep the column widths: NULL plus two spaces is six
					// characters like the ticket field, and NULL plus seven spaces is eleven like
					// an hh:mm:ss.ff time.
					str += op.client != null ? $"{op.client.Ticket,6}|" : "NULL  |";
					// hh gives a 12-hour hour, so 13:05 UTC prints as 01:05.
					str += op.client != null ? $"{op.client.UtcCreated:hh:mm:ss.ff}|" : "NULL       |";
					str += op.client != null ? $"{op.client.UtcLastClientQuery:hh:mm:ss.ff}|" : "NULL       |";
					str += $"{op.op.OperationId,6}|";
					string strOpState;
					switch (op.op.State)
					{
						case OpState.StartRequested:
							strOpState = "StartReq";
							break;
						case OpState.InProgress:
							strOpState = "InProgress";
							break;
						case OpState.Done:
							strOpState = "Done";
							break;
						default:
							throw new InvalidOperationException("Operation.ToString() reached to unknown OperationState.");
					}
					str += $"{strOpState,10}|";
					str += $"{op.op.UtcCreated:hh:mm:ss.ff}|";
					// A missing start or done time prints eleven spaces to keep the column
					// aligned.
					str += (op.op.UtcStarted != null ? $"{op.op.UtcStarted:hh:mm:ss.ff}" : "           ") + "|";
					str += (op.op.UtcDone != null ? $"{op.op.UtcDone:hh:mm:ss.ff}" : "           ") + "|";
					// StartRequested prints 0 and Done prints 1 in P1 format, InProgress prints
					// ProgressRatio; a ratio of 0.25 shows as 25.0 percent, right-aligned in ten
					// characters, with symbol and spacing taken from the current culture.
					str +=
						op.op.State == OpState.StartRequested ? $"{0,10:P1}" :
						op.op.State == OpState.Done ? $"{1,10:P1}" :
						op.op.State == OpState.InProgress ? $"{op.op.ProgressRatio,10:P1}" :
						"";
					str += "|" + op.op.OpType.ToString();
					str += Environment.NewLine;
				}
				return str;
			}
		}

		/// <summary>
		/// Advances LastOperationId to the next id not in opTable, wrapping from UInt32.MaxValue to
		/// 0, so 0 can be issued after a wrap. Example: last id 4 with ids 5 and 6 still in the
		/// table ends at 7 after three steps. tryout bounds the number of steps.
		/// </summary>
		private void IncOperationId()
		{
			UInt64 tryout = 0;
			do
			{
				if (LastOperationId == UInt32.MaxValue)
				{
					this.LastOperationId = 0;
				}
				else
				{
					LastOperationId++;
				}
				tryout++;
			}
			while (this.opTable.ContainsKey(this.LastOperationId) && tryout < UInt32.MaxValue);

			if (tryout > UInt32.MaxValue)
			{
				throw new OperationException("Unable to increment operation id. Too many operations in progress.", OperationErrorEnum.ManagerTerminated);
			}
		}

		/// <summary>
		/// Same wrap-and-skip search as IncOperationId, run over clientTable for tickets.
		/// </summary>
		private void IncTicket()
		{
			UInt64 tryout = 0;
			do
			{
				if (lastTicket == UInt32.MaxValue)
				{
					this.lastTicket = 0;
				}
				else
				{
					lastTicket++;
				}
				tryout++;
			}
			while (this.clientTable.ContainsKey(this.lastTicket) && tryout < UInt32.MaxValue);
			
			if (tryout > UInt32.MaxValue)
			{
				throw new OperationException("Unable to increment ticket. Too many operations in progress.", OperationErrorEnum.ManagerTerminated);
			}
		}

		/// <exception cref="OperationException">Error when ticket not found.</exception>
		/// <exception cref="InvalidOperationException">No operation found for the client identified by ticket.</exception>
		private Operation GetOpAndUpdateUtcLastClientQuery(uint ticket)
		{
			// Takes oLock again; Monitor is re-entrant, so calls from inside other locked methods
			// on the same thread go through.
			lock (oLock)
			{
				if (!this.clientTable.ContainsKey(ticket))
				{
					throw new OperationException(OperationErrorEnum.TicketNotFound);
				}
				var oClient = this.clientTable[ticket];
				// A client whose operation was removed, for instance by ReleaseOp, makes this
				// throw InvalidOperationException rather than OperationException.
				if (!this.opTable.ContainsKey(oClient.OperationId))
				{
					throw new InvalidOperationException(string.Format("Internal exception: No operation found for client identified by ticket ({0}).", ticket));
				}
				// Every ticket lookup refreshes UtcLastClientQuery, which resets the idle time
				// measured by CancelClientsDueToTimeout.
				oClient.UtcLastClientQuery = System.DateTime.UtcNow;
				return this.opTable[oClient.OperationId];
			}
		}

		/// <summary>
		/// Returns the milliseconds between two Environment.TickCount readings, for example 800 for
		/// start 5000 and current 5800; a negative difference is reported as Int32.MaxValue, which
		/// makes AddOp's retry window count as expired.
		/// </summary>
		public static int GetElapsedTime(int currentTickCount, int startTickCount)
		{
			int difference = currentTickCount - startTickCount;
			if (difference < 0)
			{
				// tick count wrapped around
				return Int32.MaxValue;
			}
			return difference;
		}

		/// <summary>
		/// List defining Device operation support.
		/// </summary>
		private static readonly Dictionary<DevType, HashSet<OpType>> SuppOpByDevice = new Dictionary<DevType, HashSet<OpType>>
		{
			{ DevType.IDBoxAndDevice, new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadPar, OpType.E_ReadReg, OpType.E_ReadParExt, OpType.C_ReadParext, OpType.CommandListDevice,
				OpType.E_ReadRegExt, OpType.E_WritePar, OpType.E_WriteParExt, OpType.E_WriteReg, OpType.OpenDevice, OpType.E_WriteRegExt, OpType.DisableIDBoxFeatures,
				OpType.F_ReadMemPkgAndWriteMemPkg, OpType.FlashDevice, OpType.FlashDeviceExt, OpType.IsClosedDevice, OpType.C_WriteSafeAndWrite
			} },
			{ DevType.CanFly, new HashSet<OpType> { OpType.IsOpenDevice, OpType.OpenDevice, OpType.E_ReadPar, OpType.CommandListDevice, OpType.E_ReadParExt, OpType.E_ReadRegExt,
				OpType.E_WritePar, OpType.E_WriteRegExt, OpType.E_ReadReg, OpType.E_WriteParExt, OpType.C_WriteSafeAndWriteExt, OpType.FlashDeviceExt
			}},
			{ DevType.EscortE4, new HashSet<OpType> { OpType.E_ReadPar, OpType.CommandListDevice, OpType.FlashDeviceExt } },
			{ DevType.CommLibrary, new HashSet<OpType> { OpType.GetDLLVersion } },
			{ DevType.BootLoader2, new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadRegExt, OpType.E_WritePar, OpType.E_ReadPar, OpType.E_ReadParExt, OpType.E_WriteRegExt,
				OpType.CommandListDevice, OpType.OpenDevice
			}},
			{ DevType.HTLModule, new HashSet<OpType> { OpType.IsOpenDevice, OpType.OpenDevice, OpType.E_ReadReg, OpType.E_ReadPar, OpType.E_ReadParExt, OpType.C_ReadParext,
				OpType.CommandListDevice, OpType.E_ReadRegExt, OpType.E_WritePar, OpType.E_WriteRegExt, OpType.E_WriteReg, OpType.E_WriteParExt, OpType.CResetDevice,
				OpType.F_ReadMem, OpType.F_WriteMem, OpType.FlashDevice, OpType.F_EraseMemSect, OpType.E_ReadFirmwareCheckSum, OpType.R_Write_AND_RF_SCAN
			}},
			{ DevType.ADAM4150, new HashSet<OpType> { OpType.ReadIO } },
			{ DevType.BootLoader3, new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadPar, OpType.CommandListDevice, OpType.FlashDevice, OpType.FlashDeviceExt,
				OpType.F_EraseMemSect, OpType.F_ReadMem, OpType.F_WriteMem, OpType.E_ReadReg
			}},
			{ DevType.BootLoader4, new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadPar, OpType.CommandListDevice, OpType.FlashDevice, OpType.FlashDeviceExt,
				OpType.F_EraseMemSect, OpType.F_ReadMem, OpType.F_WriteMem, OpType.E_ReadReg
			}},
			{ DevType.SK99, new HashSet<OpType> { OpType.ReadIO } },
			{ DevType.ExtHTLModule, new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadReg, OpType.OpenDevice, OpType.R_Write_AND_RF_SCAN, OpType.E_ReadPar } },
			{ DevType.DeviceMultilogger, new HashSet<OpType> { OpType.OpPing, OpType.OpReadConfiguration, OpType.OpReadCurrentMeasuredData, OpType.OpReadDataMemory,
				OpType.OpKeepEditConfFromPcMode, OpType.OpWriteConfiguration, OpType.OpReadRTC, OpType.OpWriteRTC, OpType.OpClearCounterAndMinMaxValues, OpType.OpDeactAlarms,
				OpType.OpReadCurrentDevStates, OpType.OpQuickFlashErase, OpType.OpReadMinMaxTimeMarks, OpType.OpMultiloggerSetSupplyRegisters, OpType.OpMultiloggerEnterServiceMode,
				OpType.OpMultiloggerReset, OpType.OpMultiloggerReadEEPROMDigiSond, OpType.OpMultiloggerWriteEEPROMDigiSond
			}},
			{ DevType.DeviceRS485Logger, new HashSet<OpType> { OpType.OpPing, OpType.OpReadConfiguration, OpType.OpWriteConfiguration, OpType.OpReadDataMemory, OpType.OpReadRTC,
				OpType.OpWriteRTC, OpType.OpEraseDataMemory, OpType.OpReadCurrentDevStates, OpType.OpReadCurrentMeasuredData, OpType.OpClearCounterAndMinMaxValues,
				OpType.OpRSLoggerSetBaterryExchange, OpType.OpRSLoggerReset
			}},
			{ DevType.DeviceCommeter, new HashSet<OpType> { OpType.OpPing, OpType.OpReadRTC, OpType.OpWriteRTC, OpType.OpReadConfiguration, OpType.OpReadDataMemory,
				OpType.OpEraseDataMemory, OpType.OpWriteConfiguration, OpType.OpReadCurrentDevStates
			}},
			{ DevType.DeviceXPort, new HashSet<OpType> { OpType.OpReadConfiguration, OpType.OpWriteConfiguration, OpType.OpXportReset } },
			{ DevType.DeviceULogger, new HashSet<OpType> { OpType.OpPing, OpType.OpReadCurrentDevStates, OpType.OpReadRTC, OpType.OpReadConfiguration, OpType.OpReadDataMemory,
				OpType.OpWriteRTC, OpType.OpKeepEditConfFromPcMode, OpType.OpWriteConfiguration, OpType.OpQuickFlashErase, OpType.OpReadCurrentMeasuredData, OpType.OpDeactAlarms,
				OpType.OpClearCounterAndMinMaxValues, OpType.OpControlDevice, OpType.OpRSLoggerServiceRead, OpType.OpRSLoggerServiceWrite, OpType.OpReadRawData,
				OpType.OpULoggerEnterServiceMode, OpType.OpULoggerFlashErase, OpType.OpULoggerLogin
			}},
			{ DevType.DeviceUnknown, new HashSet<OpType> { OpType.OpAutodetectPing } },
			{ DevType.DeviceMspBootloader, new HashSet<OpType> { OpType.OpMspBootloaderUpgradeFw } },
			{ DevType.DeviceSgxSensor, new HashSet<OpType> { OpType.OpPing, OpType.OpReadConfiguration, OpType.OpWriteConfiguration, OpType.OpSgxSensorEnterService,
				OpType.OpSgxSensorReset, OpType.OpReadRawData, OpType.OpSgxSensorServiceRead, OpType.OpSgxSensorServiceWrite, OpType.OpReadCurrentMeasuredData
			}},
			{ DevType.DeviceLoraSensor, new HashSet<OpType> { OpType.OpPing, OpType.OpReadConfiguration, OpType.OpWriteConfiguration, OpType.OpSgxSensorEnterService,
				OpType.OpSgxSensorReset, OpType.OpReadRawData, OpType.OpSgxSensorServiceRead, OpType.OpSgxSensorServiceWrite, OpType.OpReadCurrentMeasuredData
			}},
			{ DevType.DeviceFlashMonitor, new HashSet<OpType> { OpType.OpMspBootloaderUpgradeFw } },
			{ DevType.DeviceWS2, new HashSet<OpType> { OpType.OpPing, OpType.OpReadCurrentMeasuredData, OpType.OpReadCurrentDevStates, OpType.OpWs2Login, OpType.OpReadConfiguration } }
		};

		/// <summary>
		/// Key: device type and an operation already in the table on a connection; value: operation
		/// types a new request on that connection may have while it is there. An empty set lets
		/// nothing join, and a pair with no key blocks every new type too, since AddOp then finds
		/// no listed type. For example, (CanFly, E_ReadPar) lets IsOpenDevice, OpenDevice,
		/// E_ReadReg, E_ReadParExt and E_ReadRegExt start beside it.
		/// </summary>
		private static readonly Dictionary<DevOpTypeBind, HashSet<OpType>> ConcurrentOpPerDevice = new Dictionary<DevOpTypeBind, HashSet<OpType>>
		{
			{ new DevOpTypeBind(DevType.IDBoxAndDevice, OpType.IsOpenDevice), new HashSet<OpType> { OpType.E_ReadPar, OpType.E_ReadReg, OpType.E_ReadParExt, OpType.C_ReadParext, OpType.E_ReadRegExt, OpType.E_WritePar, OpType.E_WriteParExt, OpType.E_WriteReg, OpType.OpenDevice, OpType.E_WriteRegExt, OpType.CommandListDevice, OpType.DisableIDBoxFeatures, OpType.F_ReadMemPkgAndWriteMemPkg, OpType.FlashDevice, OpType.FlashDeviceExt, OpType.IsClosedDevice, OpType.C_WriteSafeAndWrite } },

			{ new DevOpTypeBind(DevType.IDBoxAndDevice, OpType.OpenDevice), new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadPar, OpType.E_ReadReg, OpType.E_ReadParExt, OpType.C_ReadParext, OpType.CommandListDevice, OpType.E_ReadRegExt, OpType.E_WritePar, OpType.E_WriteParExt, OpType.E_WriteReg, OpType.E_WriteRegExt, OpType.DisableIDBoxFeatures, OpType.F_ReadMemPkgAndWriteMemPkg, OpType.FlashDevice, OpType.FlashDeviceExt, OpType.IsClosedDevice, OpType.C_WriteSafeAndWrite } },

			{ new DevOpTypeBind(DevType.IDBoxAndDevice, OpType.E_ReadReg), new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadPar, OpType.E_ReadParExt, OpType.C_ReadParext, OpType.E_ReadRegExt, OpType.E_WriteParExt, OpType.E_WriteReg, OpType.OpenDevice, OpType.E_WriteRegExt, OpType.CommandListDevice, OpType.DisableIDBoxFeatures, OpType.F_ReadMemPkgAndWriteMemPkg, OpType.FlashDevice, OpType.FlashDeviceExt, OpType.IsClosedDevice, OpType.C_WriteSafeAndWrite } },

			{ new DevOpTypeBind(DevType.IDBoxAndDevice, OpType.E_ReadPar), new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadReg, OpType.E_ReadParExt, OpType.E_ReadRegExt, OpType.C_ReadParext, OpType.E_WriteParExt, OpType.E_WriteReg, OpType.OpenDevice, OpType.E_WriteRegExt, OpType.DisableIDBoxFeatures, OpType.F_ReadMemPkgAndWriteMemPkg, OpType.FlashDevice, OpType.FlashDeviceExt, OpType.IsClosedDevice, OpType.C_WriteSafeAndWrite } },

			{ new DevOpTypeBind(DevType.IDBoxAndDevice, OpType.E_ReadParExt), new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadPar, OpType.E_ReadReg, OpType.C_ReadParext, OpType.E_ReadRegExt, OpType.E_WriteParExt, OpType.E_WriteReg, OpType.OpenDevice, OpType.DisableIDBoxFeatures, OpType.F_ReadMemPkgAndWriteMemPkg, OpType.FlashDevice, OpType.FlashDeviceExt, OpType.IsClosedDevice, OpType.C_WriteSafeAndWrite } },

			{ new DevOpTypeBind(DevType.IDBoxAndDevice, OpType.C_ReadParext), new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadPar, OpType.E_ReadParExt, OpType.E_ReadReg, OpType.CommandListDevice, OpType.E_ReadRegExt, OpType.OpenDevice, OpType.DisableIDBoxFeatures, OpType.F_ReadMemPkgAndWriteMemPkg, OpType.FlashDeviceExt, OpType.C_WriteSafeAndWrite } },

			{ new DevOpTypeBind(DevType.IDBoxAndDevice, OpType.CommandListDevice), new HashSet<OpType>() },

			{ new DevOpTypeBind(DevType.IDBoxAndDevice, OpType.E_ReadRegExt), new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadPar, OpType.E_ReadReg, OpType.E_ReadParExt, OpType.E_WriteParExt, OpType.E_WriteReg, OpType.OpenDevice, OpType.E_WriteRegExt, OpType.CommandListDevice, OpType.DisableIDBoxFeatures, OpType.F_ReadMemPkgAndWriteMemPkg, OpType.FlashDevice, OpType.FlashDeviceExt, OpType.IsClosedDevice, OpType.C_WriteSafeAndWrite } },

			{ new DevOpTypeBind(DevType.IDBoxAndDevice, OpType.E_WritePar), new HashSet<OpType> { OpType.IsOpenDevice } },

			{ new DevOpTypeBind(DevType.IDBoxAndDevice, OpType.E_WriteParExt), new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadPar, OpType.E_ReadReg, OpType.E_ReadParExt, OpType.C_ReadParext, OpType.E_ReadRegExt, OpType.E_WriteParExt, OpType.E_WriteReg, OpType.OpenDevice, OpType.F_ReadMemPkgAndWriteMemPkg, OpType.FlashDevice, OpType.FlashDeviceExt, OpType.IsClosedDevice, OpType.C_WriteSafeAndWrite } },

			{ new DevOpTypeBind(DevType.IDBoxAndDevice, OpType.E_WriteReg), new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadPar, OpType.E_ReadReg, OpType.E_ReadParExt, OpType.C_ReadParext, OpType.E_ReadRegExt, OpType.E_WriteParExt, OpType.OpenDevice, OpType.DisableIDBoxFeatures, OpType.F_ReadMemPkgAndWriteMemPkg, OpType.FlashDevice, OpType.FlashDeviceExt, OpType.IsClosedDevice, OpType.C_WriteSafeAndWrite } },

			{ new DevOpTypeBind(DevType.IDBoxAndDevice, OpType.E_WriteRegExt), new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadPar, OpType.E_ReadReg, OpType.C_ReadParext, OpType.E_ReadRegExt, OpType.OpenDevice, OpType.DisableIDBoxFeatures, OpType.FlashDevice, OpType.FlashDeviceExt, OpType.IsClosedDevice, OpType.C_WriteSafeAndWrite } },

			{ new DevOpTypeBind(DevType.IDBoxAndDevice, OpType.DisableIDBoxFeatures), new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadPar, OpType.E_ReadReg, OpType.E_ReadParExt, OpType.C_ReadParext, OpType.E_ReadRegExt, OpType.E_WriteReg, OpType.OpenDevice, OpType.E_WriteRegExt, OpType.F_ReadMemPkgAndWriteMemPkg, OpType.FlashDevice, OpType.FlashDeviceExt, OpType.IsClosedDevice, OpType.C_WriteSafeAndWrite } },

			{ new DevOpTypeBind(DevType.IDBoxAndDevice, OpType.F_ReadMemPkgAndWriteMemPkg), new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadPar, OpType.E_ReadReg, OpType.E_ReadParExt, OpType.C_ReadParext, OpType.CommandListDevice, OpType.E_ReadRegExt, OpType.E_WriteParExt, OpType.E_WriteReg, OpType.OpenDevice, OpType.E_WriteRegExt, OpType.DisableIDBoxFeatures, OpType.FlashDevice, OpType.FlashDeviceExt, OpType.IsClosedDevice, OpType.C_WriteSafeAndWrite } },

			{ new DevOpTypeBind(DevType.IDBoxAndDevice, OpType.FlashDevice), new HashSet<OpType>() },

			{ new DevOpTypeBind(DevType.IDBoxAndDevice, OpType.FlashDeviceExt), new HashSet<OpType>() },

			{ new DevOpTypeBind(DevType.IDBoxAndDevice, OpType.IsClosedDevice), new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadPar, OpType.E_ReadReg, OpType.E_ReadParExt, OpType.C_ReadParext, OpType.E_ReadRegExt, OpType.E_WriteParExt, OpType.E_WriteReg, OpType.OpenDevice, OpType.E_WriteRegExt, OpType.DisableIDBoxFeatures, OpType.FlashDevice, OpType.FlashDeviceExt, OpType.IsClosedDevice } },

			{ new DevOpTypeBind(DevType.IDBoxAndDevice, OpType.C_WriteSafeAndWrite), new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadPar, OpType.E_ReadReg, OpType.E_ReadParExt, OpType.C_ReadParext, OpType.E_WriteParExt, OpType.E_WriteReg, OpType.OpenDevice, OpType.E_WriteRegExt, OpType.DisableIDBoxFeatures, OpType.F_ReadMemPkgAndWriteMemPkg, OpType.FlashDevice, OpType.IsClosedDevice } },

			{ new DevOpTypeBind(DevType.CanFly, OpType.IsOpenDevice), new HashSet<OpType> { OpType.OpenDevice, OpType.E_ReadReg, OpType.E_ReadPar, OpType.E_ReadParExt, OpType.E_ReadRegExt } },

			{ new DevOpTypeBind(DevType.CanFly, OpType.OpenDevice), new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadReg, OpType.E_ReadPar, OpType.E_ReadParExt, OpType.E_ReadRegExt } },

			{ new DevOpTypeBind(DevType.CanFly, OpType.E_ReadReg), new HashSet<OpType> { OpType.IsOpenDevice, OpType.OpenDevice, OpType.E_ReadPar, OpType.E_ReadParExt, OpType.E_ReadRegExt } },

			{ new DevOpTypeBind(DevType.CanFly, OpType.E_ReadPar), new HashSet<OpType> { OpType.IsOpenDevice, OpType.OpenDevice, OpType.E_ReadReg, OpType.E_ReadParExt, OpType.E_ReadRegExt } },

			{ new DevOpTypeBind(DevType.CanFly, OpType.CommandListDevice), new HashSet<OpType>() },

			{ new DevOpTypeBind(DevType.CanFly, OpType.E_ReadParExt), new HashSet<OpType> { OpType.IsOpenDevice, OpType.OpenDevice, OpType.E_ReadReg, OpType.E_ReadPar, OpType.E_ReadRegExt } },

			{ new DevOpTypeBind(DevType.CanFly, OpType.E_ReadRegExt), new HashSet<OpType> { OpType.IsOpenDevice, OpType.OpenDevice, OpType.E_ReadReg, OpType.E_ReadPar, OpType.E_ReadParExt } },

			{ new DevOpTypeBind(DevType.CanFly, OpType.E_WritePar), new HashSet<OpType>() },

			{ new DevOpTypeBind(DevType.CanFly, OpType.E_WriteRegExt), new HashSet<OpType>() },

			{ new DevOpTypeBind(DevType.CanFly, OpType.E_WriteParExt), new HashSet<OpType>() },

			{ new DevOpTypeBind(DevType.CanFly, OpType.C_WriteSafeAndWriteExt), new HashSet<OpType>() },

			{ new DevOpTypeBind(DevType.CanFly, OpType.FlashDeviceExt), new HashSet<OpType>() },

			{ new DevOpTypeBind(DevType.BootLoader2, OpType.IsOpenDevice), new HashSet<OpType> { OpType.E_ReadRegExt, OpType.E_WritePar, OpType.E_ReadPar, OpType.E_ReadParExt, OpType.E_WriteRegExt, OpType.OpenDevice } },

			{ new DevOpTypeBind(DevType.BootLoader2, OpType.E_ReadRegExt), new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadPar, OpType.E_ReadParExt, OpType.E_WriteRegExt, OpType.OpenDevice } },

			{ new DevOpTypeBind(DevType.BootLoader2, OpType.E_WritePar), new HashSet<OpType> { OpType.IsOpenDevice, OpType.OpenDevice } },

			{ new DevOpTypeBind(DevType.BootLoader2, OpType.E_ReadPar), new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadRegExt, OpType.E_ReadParExt, OpType.E_WriteRegExt, OpType.OpenDevice } },

			{ new DevOpTypeBind(DevType.BootLoader2, OpType.E_ReadParExt), new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadRegExt, OpType.E_ReadPar, OpType.OpenDevice } },

			{ new DevOpTypeBind(DevType.BootLoader2, OpType.E_WriteRegExt), new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadRegExt, OpType.E_ReadPar, OpType.OpenDevice } },

			{ new DevOpTypeBind(DevType.BootLoader2, OpType.CommandListDevice), new HashSet<OpType> { OpType.IsOpenDevice, OpType.OpenDevice } },

			{ new DevOpTypeBind(DevType.BootLoader2, OpType.OpenDevice), new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadRegExt, OpType.E_WritePar, OpType.E_ReadPar, OpType.E_ReadParExt, OpType.E_WriteRegExt } },

			{ new DevOpTypeBind(DevType.HTLModule, OpType.IsOpenDevice), new HashSet<OpType> { OpType.OpenDevice, OpType.E_ReadReg, OpType.E_ReadRegExt, OpType.E_ReadPar, OpType.E_ReadParExt, OpType.E_WritePar, OpType.C_ReadParext, OpType.CommandListDevice, OpType.E_WriteRegExt, OpType.E_WriteReg, OpType.E_WriteParExt, OpType.CResetDevice, OpType.F_ReadMem, OpType.F_WriteMem, OpType.FlashDevice, OpType.F_EraseMemSect, OpType.E_ReadFirmwareCheckSum, OpType.R_Write_AND_RF_SCAN } },

			{ new DevOpTypeBind(DevType.HTLModule, OpType.OpenDevice), new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadReg, OpType.E_ReadRegExt, OpType.E_ReadPar, OpType.E_ReadParExt, OpType.E_WritePar, OpType.C_ReadParext, OpType.CommandListDevice, OpType.E_WriteRegExt, OpType.E_WriteReg, OpType.E_WriteParExt, OpType.CResetDevice, OpType.F_ReadMem, OpType.F_WriteMem, OpType.FlashDevice, OpType.F_EraseMemSect, OpType.E_ReadFirmwareCheckSum, OpType.R_Write_AND_RF_SCAN } },

			{ new DevOpTypeBind(DevType.HTLModule, OpType.E_ReadReg), new HashSet<OpType> { OpType.IsOpenDevice, OpType.OpenDevice, OpType.E_ReadPar, OpType.E_ReadParExt, OpType.C_ReadParext, OpType.CommandListDevice, OpType.E_ReadRegExt, OpType.E_WriteRegExt, OpType.E_WriteReg, OpType.E_WriteParExt, OpType.CResetDevice, OpType.F_ReadMem, OpType.F_WriteMem, OpType.FlashDevice, OpType.F_EraseMemSect, OpType.E_ReadFirmwareCheckSum } },

			{ new DevOpTypeBind(DevType.HTLModule, OpType.E_ReadPar), new HashSet<OpType> { OpType.IsOpenDevice, OpType.OpenDevice, OpType.E_ReadReg, OpType.E_ReadRegExt, OpType.E_ReadParExt, OpType.C_ReadParext, OpType.E_WriteRegExt, OpType.E_WriteReg, OpType.E_WriteParExt, OpType.F_ReadMem, OpType.F_EraseMemSect, OpType.E_ReadFirmwareCheckSum } },

			{ new DevOpTypeBind(DevType.HTLModule, OpType.E_ReadParExt), new HashSet<OpType> { OpType.IsOpenDevice, OpType.OpenDevice, OpType.E_ReadReg, OpType.E_ReadRegExt, OpType.E_ReadPar, OpType.E_WriteReg, OpType.E_WriteParExt, OpType.C_ReadParext, OpType.F_ReadMem, OpType.F_EraseMemSect, OpType.E_ReadFirmwareCheckSum } },

			{ new DevOpTypeBind(DevType.HTLModule, OpType.C_ReadParext), new HashSet<OpType> { OpType.IsOpenDevice, OpType.OpenDevice, OpType.E_ReadReg, OpType.E_ReadPar, OpType.E_ReadParExt, OpType.CommandListDevice, OpType.E_ReadRegExt, OpType.F_ReadMem, OpType.F_WriteMem, OpType.F_EraseMemSect, OpType.E_ReadFirmwareCheckSum } },

			{ new DevOpTypeBind(DevType.HTLModule, OpType.CommandListDevice), new HashSet<OpType>() },

			{ new DevOpTypeBind(DevType.HTLModule, OpType.E_ReadRegExt), new HashSet<OpType> { OpType.IsOpenDevice, OpType.OpenDevice, OpType.E_ReadReg, OpType.E_ReadPar, OpType.E_ReadParExt, OpType.E_WriteRegExt, OpType.E_WriteReg, OpType.E_WriteParExt, OpType.F_ReadMem, OpType.F_EraseMemSect, OpType.E_ReadFirmwareCheckSum } },

			{ new DevOpTypeBind(DevType.HTLModule, OpType.E_WritePar), new HashSet<OpType> { OpType.IsOpenDevice } },

			{ new DevOpTypeBind(DevType.HTLModule, OpType.E_WriteRegExt), new HashSet<OpType> { OpType.IsOpenDevice, OpType.OpenDevice, OpType.E_ReadReg, OpType.E_ReadPar, OpType.C_ReadParext, OpType.E_ReadRegExt, OpType.F_ReadMem, OpType.F_WriteMem, OpType.F_EraseMemSect, OpType.E_ReadFirmwareCheckSum } },

			{ new DevOpTypeBind(DevType.HTLModule, OpType.E_WriteReg), new HashSet<OpType> { OpType.IsOpenDevice, OpType.OpenDevice, OpType.E_ReadReg, OpType.E_ReadPar, OpType.E_ReadParExt, OpType.C_ReadParext, OpType.E_ReadRegExt, OpType.E_WriteParExt, OpType.F_ReadMem, OpType.F_WriteMem, OpType.F_EraseMemSect, OpType.E_ReadFirmwareCheckSum } },

			{ new DevOpTypeBind(DevType.HTLModule, OpType.E_WriteParExt), new HashSet<OpType> { OpType.IsOpenDevice, OpType.OpenDevice, OpType.E_ReadReg, OpType.E_ReadPar, OpType.E_ReadParExt, OpType.C_ReadParext, OpType.E_ReadRegExt, OpType.E_WriteReg, OpType.F_ReadMem, OpType.F_WriteMem, OpType.F_EraseMemSect, OpType.E_ReadFirmwareCheckSum } },

			{ new DevOpTypeBind(DevType.HTLModule, OpType.F_ReadMem), new HashSet<OpType> { OpType.IsOpenDevice, OpType.OpenDevice, OpType.E_ReadReg, OpType.E_ReadRegExt, OpType.E_ReadPar, OpType.E_ReadParExt, OpType.E_WritePar, OpType.C_ReadParext, OpType.CommandListDevice, OpType.E_WriteRegExt, OpType.E_WriteReg, OpType.E_WriteParExt, OpType.CResetDevice, OpType.F_EraseMemSect } },

			{ new DevOpTypeBind(DevType.HTLModule, OpType.F_WriteMem), new HashSet<OpType> { OpType.IsOpenDevice, OpType.OpenDevice, OpType.E_ReadReg, OpType.C_ReadParext, OpType.E_WriteReg, OpType.E_WriteParExt } },

			{ new DevOpTypeBind(DevType.HTLModule, OpType.F_EraseMemSect), new HashSet<OpType> { OpType.IsOpenDevice, OpType.OpenDevice, OpType.E_ReadReg, OpType.E_ReadRegExt, OpType.E_ReadPar, OpType.E_ReadParExt, OpType.E_WritePar, OpType.C_ReadParext, OpType.CommandListDevice, OpType.E_WriteRegExt, OpType.E_WriteReg, OpType.E_WriteParExt, OpType.CResetDevice, OpType.F_EraseMemSect, OpType.E_ReadFirmwareCheckSum } },

			{ new DevOpTypeBind(DevType.HTLModule, OpType.E_ReadFirmwareCheckSum), new HashSet<OpType> { OpType.IsOpenDevice, OpType.OpenDevice, OpType.E_ReadReg, OpType.E_ReadPar, OpType.C_ReadParext, OpType.E_ReadRegExt, OpType.F_EraseMemSect } },

			{ new DevOpTypeBind(DevType.HTLModule, OpType.FlashDevice), new HashSet<OpType>() },

			{ new DevOpTypeBind(DevType.BootLoader3, OpType.IsOpenDevice), new HashSet<OpType> { OpType.E_ReadPar, OpType.CommandListDevice, OpType.F_EraseMemSect, OpType.F_ReadMem, OpType.F_WriteMem, OpType.FlashDeviceExt, OpType.E_ReadReg } },

			{ new DevOpTypeBind(DevType.BootLoader3, OpType.E_ReadPar), new HashSet<OpType> { OpType.IsOpenDevice, OpType.F_EraseMemSect, OpType.F_EraseMemSect, OpType.F_ReadMem, OpType.FlashDeviceExt, OpType.E_ReadReg } },

			{ new DevOpTypeBind(DevType.BootLoader3, OpType.F_EraseMemSect), new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadPar, OpType.F_EraseMemSect, OpType.F_ReadMem, OpType.FlashDeviceExt, OpType.E_ReadReg } },

			{ new DevOpTypeBind(DevType.BootLoader3, OpType.F_ReadMem), new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadPar, OpType.F_EraseMemSect, OpType.FlashDeviceExt, OpType.E_ReadReg } },

			{ new DevOpTypeBind(DevType.BootLoader3, OpType.F_WriteMem), new HashSet<OpType>() },

			{ new DevOpTypeBind(DevType.BootLoader3, OpType.E_ReadReg), new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadPar, OpType.F_EraseMemSect, OpType.F_ReadMem, OpType.FlashDeviceExt, OpType.E_ReadReg } },

			{ new DevOpTypeBind(DevType.BootLoader4, OpType.IsOpenDevice), new HashSet<OpType> { OpType.E_ReadPar, OpType.CommandListDevice, OpType.F_EraseMemSect, OpType.F_ReadMem, OpType.F_WriteMem, OpType.FlashDeviceExt, OpType.E_ReadReg } },

			{ new DevOpTypeBind(DevType.BootLoader4, OpType.E_ReadPar), new HashSet<OpType> { OpType.IsOpenDevice, OpType.F_EraseMemSect, OpType.F_EraseMemSect, OpType.F_ReadMem, OpType.FlashDeviceExt, OpType.E_ReadReg } },

			{ new DevOpTypeBind(DevType.BootLoader4, OpType.F_EraseMemSect), new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadPar, OpType.F_EraseMemSect, OpType.F_ReadMem, OpType.FlashDeviceExt, OpType.E_ReadReg } },

			{ new DevOpTypeBind(DevType.BootLoader4, OpType.F_ReadMem), new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadPar, OpType.F_EraseMemSect, OpType.FlashDeviceExt, OpType.E_ReadReg } },

			{ new DevOpTypeBind(DevType.BootLoader4, OpType.F_WriteMem), new HashSet<OpType>() },

			{ new DevOpTypeBind(DevType.BootLoader4, OpType.E_ReadReg), new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadPar, OpType.F_EraseMemSect, OpType.F_ReadMem, OpType.FlashDeviceExt, OpType.E_ReadReg } },

			{ new DevOpTypeBind(DevType.ExtHTLModule, OpType.IsOpenDevice), new HashSet<OpType> { OpType.E_ReadReg, OpType.OpenDevice, OpType.R_Write_AND_RF_SCAN, OpType.E_ReadPar } },

			{ new DevOpTypeBind(DevType.ExtHTLModule, OpType.OpenDevice), new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadReg, OpType.R_Write_AND_RF_SCAN, OpType.E_ReadPar } },

			{ new DevOpTypeBind(DevType.ExtHTLModule, OpType.E_ReadReg), new HashSet<OpType> { OpType.IsOpenDevice, OpType.OpenDevice, OpType.E_ReadPar } },

			{ new DevOpTypeBind(DevType.ExtHTLModule, OpType.E_ReadPar), new HashSet<OpType> { OpType.IsOpenDevice, OpType.E_ReadReg, OpType.OpenDevice } },

			{ new DevOpTypeBind(DevType.DeviceMultilogger, OpType.OpKeepEditConfFromPcMode), new HashSet<OpType> { OpType.OpWriteConfiguration } },

			{ new DevOpTypeBind(DevType.DeviceULogger, OpType.OpKeepEditConfFromPcMode), new HashSet<OpType> { OpType.OpWriteConfiguration } }
		};

		/// <summary>
		/// Pairs for which AddOp may create a second operation of the same type on a connection
		/// that already has one, instead of joining it or waiting.
		/// </summary>
		private static readonly HashSet<Tuple<DevType, OpType>> ConcurentSameOpPerDevice = new HashSet<Tuple<DevType, OpType>>()
		{
			new Tuple<DevType, OpType>(DevType.IDBoxAndDevice, OpType.IsClosedDevice)
		};


		/// <summary>
		/// Pairs whose repeated requests on one connection share the first operation: while it
		/// runs, new callers get their own ticket on it, and once it is Done they receive its
		/// stored result directly.
		/// </summary>
		private static readonly HashSet<Tuple<DevType, OpType>> MultiClientOperations = new HashSet<Tuple<DevType, OpType>> {
			new Tuple<DevType, OpType>(DevType.IDBoxAndDevice, OpType.IsOpenDevice),
			new Tuple<DevType, OpType>(DevType.IDBoxAndDevice, OpType.E_ReadReg),
			new Tuple<DevType, OpType>(DevType.IDBoxAndDevice, OpType.OpenDevice),
			new Tuple<DevType, OpType>(DevType.IDBoxAndDevice, OpType.E_ReadParExt),
			new Tuple<DevType, OpType>(DevType.CanFly, OpType.IsOpenDevice),
			new Tuple<DevType, OpType>(DevType.CanFly, OpType.E_ReadPar),
			new Tuple<DevType, OpType>(DevType.CanFly, OpType.E_ReadParExt),
			new Tuple<DevType, OpType>(DevType.CanFly, OpType.E_ReadRegExt),
			new Tuple<DevType, OpType>(DevType.HTLModule, OpType.IsOpenDevice),
			new Tuple<DevType, OpType>(DevType.ExtHTLModule, OpType.IsOpenDevice)
		};

		/// <summary>
		/// Defines chained operation and its ancestor.
		/// Key: pair device type, successor operation type
		/// Value: operation type that must precede operation defined by key
		/// e.g. 
		/// (HTLModule, C_ReadParext) -- (HTLModule, CommandListDevice) -> port from CommandListDevice op must conform to the port that was passed to C_ReadParext op.
		/// </summary>
		private static readonly Dictionary<Tuple<DevType, OpType>, OpType> ChainingOpsSuccessorAncestorBinds = new Dictionary<Tuple<DevType, OpType>, OpType>
		{
			{ new Tuple<DevType, OpType>(DevType.IDBoxAndDevice, OpType.CommandListDevice), OpType.C_ReadParext },
			{ new Tuple<DevType, OpType>(DevType.HTLModule, OpType.CommandListDevice), OpType.C_ReadParext },
			{ new Tuple<DevType, OpType>(DevType.DeviceMultilogger, OpType.OpWriteConfiguration), OpType.OpKeepEditConfFromPcMode },
			{ new Tuple<DevType, OpType>(DevType.DeviceULogger, OpType.OpWriteConfiguration), OpType.OpKeepEditConfFromPcMode },
		};

		/// <summary>
		/// This set defines device and operation combinations that can occur only
		/// once at a time for given interface.
		/// </summary>
		private static readonly HashSet<DevOpTypeBind> OneOpPerInterface = new HashSet<DevOpTypeBind>
		{
			new DevOpTypeBind(DevType.ADAM4150, OpType.ReadIO),
			new DevOpTypeBind(DevType.SK99, OpType.ReadIO),
		};

		/// <summary>
		/// This set defines device and operation combinations for which operations cannot be canceled.
		/// </summary>
		public static readonly HashSet<DevOpTypeBind> DevOpCancelationForbiden = new HashSet<DevOpTypeBind>
		{
			new DevOpTypeBind(DevType.ADAM4150, OpType.ReadIO),
			new DevOpTypeBind(DevType.SK99, OpType.ReadIO),
		};
	}
}
