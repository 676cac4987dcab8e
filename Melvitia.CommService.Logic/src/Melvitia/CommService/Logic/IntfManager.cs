/*
 * Manages one connection. It owns one CmdsTable and one CommThread built for the ConnectionIdent,
 * and creates an operation thread for each inserted Operation, chosen by device type and operation
 * type; each thread gets the operation id, the DeviceIdent and that same CmdsTable. Shutdown
 * proceeds in steps through repeated ClearAllPossible calls: once every operation thread has
 * ended, pending commands are dropped and the communication thread is told to terminate. From then
 * on, Finalizing blocks new operations, and Finalized turns true on a later call once the
 * communication thread is no longer alive.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Melvitia;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.Threading;
using Melvitia.Types;
using Melvitia.CommService.Logic.OperationThreads;
using Melvitia.CommService.Common;
using Melvitia.CommService.Logic.OperationThreads.Multilogger;
using Melvitia.CommService.Logic.OperationThreads.Commeter;
using Melvitia.CommService.Logic.OperationThreads.ULogger;
using Melvitia.CommService.Logic.OperationThreads.RSLogger;
using Melvitia.CommService.Logic.OperationThreads.XPort;
using Melvitia.CommService.Logic.OperationThreads.UnknownDevice;
using Melvitia.CommService.Logic.OperationThreads.MspBootloader;
using Melvitia.CommService.Logic.OperationThreads.SgxSensor;
using Melvitia.CommService.Logic.OperationThreads.LoraSensor;
using Melvitia.CommService.Logic.OperationThreads.FlashMonitor;
using Melvitia.CommService.Logic.OperationThreads.WebSensor2;

namespace Melvitia.CommService.Logic
{
  public class IntfManager
  {
    private ConnectionIdent connIdent;
    public ConnectionIdent ConnIdent { get { return connIdent; } }
    /// <summary>
    /// The one thread that pops and executes commands from cmdsTable for this connection.
    /// </summary>
    CommThread commThd;

    CmdsTable cmdsTable; //!< shared by the operation threads and the communication thread

    /// <summary>
    /// Grows by one on each InsertOperation and shrinks only in ClearAllPossible, where ended
    /// threads are pruned; until then IsOpAlive and TerminateOpThreadIfExists still find finished
    /// threads.
    /// </summary>
    List<OperationThreads.OpThreadBase> opThds; //!< threads serving the requested operations

    /// <summary>
    /// Set once ClearAllPossible finds no live operation thread, and never reset, so an instance
    /// cannot accept operations again after shutdown has begun.
    /// </summary>
    private bool finalizing;
    public bool Finalizing { get { return finalizing; } }
    /// <summary>
    /// True only after finalizing is set and the communication thread has stopped; like finalizing,
    /// it is never reset.
    /// </summary>
    private bool finalized;
    public bool Finalized { get { return finalized; } }


    /// <summary>
    /// The CommThread constructor calls Start, so the communication thread is already polling the
    /// empty table when this constructor returns.
    /// </summary>
    public IntfManager(ConnectionIdent connIdent)
    {
      this.connIdent = connIdent;

      cmdsTable = new CmdsTable();
      commThd = new CommThread(connIdent, cmdsTable);

      opThds = new List<OperationThreads.OpThreadBase>();

      finalizing = false;
      finalized = false;
    }

    // what can be stopped must be stopped.
    public void ClearAllPossible()
    {
      // Dead threads are pruned first so that the count below reflects only threads still running.
      opThds.RemoveAll(x => x.IsAlive() == false);

      // A live operation thread may still push commands or wait on one, so nothing is torn down
      // yet and the caller must call again later.
      if (opThds.Count() != 0)
        return;

      // Pending commands are dropped so that the communication thread does not send them after
      // shutdown begins.
      cmdsTable.RemoveAllCmds();
      // The thread may still be running after this call, which is why IsAlive is checked below
      // before finalized is set.
      commThd.Terminate();
      // From here on InsertOperation throws InvalidOperationException.
      finalizing = true;

      // A later call repeats the clear and the Terminate request, then reaches this check again.
      if (commThd.IsAlive())
        return;

      finalized = true;
    }

    /// <summary>
    /// Two-level switch, first on the device type and then on the operation type, that returns a
    /// new operation thread. Any pair not listed ends at the throw, and since InsertOperation calls
    /// this before Add, a rejected operation is neither stored nor moved to InProgress.
    /// </summary>
    private OperationThreads.OpThreadBase CreateOpThd(Operation operation)
    {
      DeviceIdent di = operation.DeviceIdent;
      uint opId = operation.OperationId;

      // There is no default branch, so a DevType that is not listed skips every case and reaches
      // the throw after the switch.
      switch (di.DevType)
      {
        // Only the operation types listed below are accepted for this device; for example
        // OpEraseDataMemory is absent, so requesting it here falls through to the
        // NotImplementedException.
        case DevType.DeviceMultilogger:
          switch (operation.OpType)
          {
            case OpType.OpPing:
              return new OperationThreads.Multilogger.MultiloggerPingOpThread(opId, cmdsTable, di);
            case OpType.OpReadConfiguration:
              return new OperationThreads.Multilogger.MultiloggerReadConfigurationOpThread(opId, cmdsTable, di);
            case OpType.OpReadCurrentMeasuredData:
              return new OperationThreads.Multilogger.MultiloggerReadCurrentMeasuredDataOpThread(opId, cmdsTable, di);
            case OpType.OpReadDataMemory:
              return new OperationThreads.Multilogger.MultiloggerReadDataMemoryOpThread(opId, cmdsTable, di);
            case OpType.OpKeepEditConfFromPcMode:
              return new OperationThreads.Multilogger.MultiloggerKeepEditConfFromPcModeOpThread(opId, cmdsTable, di);
            case OpType.OpWriteConfiguration:
              return new OperationThreads.Multilogger.MultiloggerWriteConfigurationOpThread(opId, cmdsTable, di);
            case OpType.OpReadRTC:
              return new OperationThreads.Multilogger.MultiloggerReadFromRtcOpThd(opId, cmdsTable, di);
            case OpType.OpWriteRTC:
              return new OperationThreads.Multilogger.MultiloggerWriteToRtcOpThd(opId, cmdsTable, di);
            case OpType.OpClearCounterAndMinMaxValues:
              return new OperationThreads.Multilogger.MultiloggerClearCounterAndMinMaxValuesThd(opId, cmdsTable, di);
            case OpType.OpDeactAlarms:
              return new OperationThreads.Multilogger.MultiloggerDeactAlarmsThd(opId, cmdsTable, di);
            case OpType.OpReadCurrentDevStates:
              return new OperationThreads.Multilogger.MultiloggerReadCurrentDevStatesOpThread(opId, cmdsTable, di);
            case OpType.OpQuickFlashErase:
              return new OperationThreads.Multilogger.MultiloggerQuickFlashEraseOpThread(opId, cmdsTable, di);
            case OpType.OpReadMinMaxTimeMarks:
              return new OperationThreads.Multilogger.ReadMinMaxTimeMarksOpThread(opId, cmdsTable, di);
            case OpType.OpMultiloggerSetSupplyRegisters:
              return new OperationThreads.Multilogger.SetSupplyRegisters(opId, cmdsTable, di);
            case OpType.OpMultiloggerEnterServiceMode:
              return new OperationThreads.Multilogger.EnterServiceModeOpThread(opId, cmdsTable, di);
            case OpType.OpMultiloggerReset:
              return new OperationThreads.Multilogger.ResetOpThread(opId, cmdsTable, di);
            case OpType.OpMultiloggerReadEEPROMDigiSond:
              return new OperationThreads.Multilogger.ReadEEPROMDigiSondOpThread(opId, cmdsTable, di);
            case OpType.OpMultiloggerWriteEEPROMDigiSond:
              return new OperationThreads.Multilogger.WriteEEPROMDigiSondOpThread(opId, cmdsTable, di);
          }
          // Each inner switch ends with break rather than return, so an unmatched OpType leaves
          // the outer switch and reaches the throw.
          break;
        // OpKeepEditConfFromPcMode, among others, has no case here, so for this device it ends in
        // the NotImplementedException.
        case DevType.DeviceRS485Logger:
          switch (operation.OpType)
          {
            case OpType.OpPing:
              return new OperationThreads.RSLogger.RSLoggerPingOpThread(opId, cmdsTable, di);
            case OpType.OpReadConfiguration:
              return new OperationThreads.RSLogger.RSLoggerReadConfOpThread(opId, cmdsTable, di);
            case OpType.OpWriteConfiguration:
              return new OperationThreads.RSLogger.RSLoggerWriteConfOpThread(opId, cmdsTable, di);
            case OpType.OpReadDataMemory:
              return new OperationThreads.RSLogger.RSLoggerReadDataMemoryOpThread(opId, cmdsTable, di);
            case OpType.OpReadRTC:              
              return new OperationThreads.RSLogger.RSLoggerReadRTCOpThread(opId, cmdsTable, di);
            case OpType.OpWriteRTC:
              return new OperationThreads.RSLogger.RSLoggerWriteRTCOpThread(opId, cmdsTable, di);
            case OpType.OpEraseDataMemory:
              return new OperationThreads.RSLogger.RSLoggerEraseDataMemoryOpThread(opId, cmdsTable, di);
            case OpType.OpReadCurrentDevStates:
              return new OperationThreads.RSLogger.RSLoggerReadCurrentDevStatesOpThread(opId, cmdsTable, di);
            case OpType.OpReadCurrentMeasuredData:
              return new OperationThreads.RSLogger.RSLoggerReadCurrentMeasuredDataOpThread(opId, cmdsTable, di);
            case OpType.OpClearCounterAndMinMaxValues:
              return new OperationThreads.RSLogger.RSLoggerClearCounterMinMaxAlarmIndicationOpThread(opId, cmdsTable, di);
            case OpType.OpRSLoggerSetBaterryExchange:
              return new OperationThreads.RSLogger.RSLoggerSetBaterryExchangeOpThread(opId, cmdsTable, di);
            case OpType.OpRSLoggerReset:
              return new OperationThreads.RSLogger.RSLoggerResetDeviceOpThread(opId, cmdsTable, di);
          }
          break;
        // OpReadCurrentMeasuredData has no case for this device, so it is rejected even though
        // other device types accept it.
        case DevType.DeviceCommeter:
          switch (operation.OpType)
          {
            case OpType.OpPing:
              return new OperationThreads.Commeter.CommeterPingOpThread(opId, cmdsTable, di);
            case OpType.OpReadRTC:
              return new OperationThreads.Commeter.CommeterReadRTCOpThread(opId, cmdsTable, di);
            case OpType.OpWriteRTC:
              return new OperationThreads.Commeter.CommeterWriteRTCOpThread(opId, cmdsTable, di);
            case OpType.OpReadConfiguration:
              return new OperationThreads.Commeter.CommeterReadConfOpThread(opId, cmdsTable, di);
            case OpType.OpReadDataMemory:
              return new OperationThreads.Commeter.CommeterReadDataMemoryOpThread(opId, cmdsTable, di);
            case OpType.OpEraseDataMemory:
              return new OperationThreads.Commeter.CommeterEraseDataMemoryOpThread(opId, cmdsTable, di);
            case OpType.OpWriteConfiguration:
              return new OperationThreads.Commeter.CommeterWriteConfOpThread(opId, cmdsTable, di);
            case OpType.OpReadCurrentDevStates:
              return new OperationThreads.Commeter.CommeterReadCurrentDevStatesOpThread(opId, cmdsTable, di);
          }
          break;
        // Only configuration read/write and reset are mapped; even OpPing is absent, so pinging
        // this device type throws.
        case DevType.DeviceXPort:
          switch (operation.OpType)
          {
            case OpType.OpReadConfiguration:
              return new OperationThreads.XPort.XPortReadConfigurationOpThread(opId, cmdsTable, di);
            case OpType.OpWriteConfiguration:
              return new OperationThreads.XPort.XPortWriteConfigurationOpThread(opId, cmdsTable, di);
            case OpType.OpXportReset:
              return new OperationThreads.XPort.XportResetOpThread(opId, cmdsTable, di);
          }
          break;
        // Besides its own operation types, this branch also accepts OpRSLoggerServiceRead and
        // OpRSLoggerServiceWrite and maps them to this device's service read/write threads, so
        // those OpType values are shared across device types.
        case DevType.DeviceULogger:
          switch (operation.OpType)
          {
            case OpType.OpPing:
              return new OperationThreads.ULogger.ULoggerPingOpThread(opId, cmdsTable, di);
            case OpType.OpReadCurrentDevStates:
              return new OperationThreads.ULogger.ULoggerReadCurrentDevStatesOpThread(opId, cmdsTable, di);
            case OpType.OpReadRTC:
              return new OperationThreads.ULogger.ULoggerReadFromRtcOpThd(opId, cmdsTable, di);
            case OpType.OpReadConfiguration:
              return new OperationThreads.ULogger.ULoggerReadConfigurationOpThread(opId, cmdsTable, di);
            case OpType.OpReadDataMemory:
              return new OperationThreads.ULogger.ULoggerReadDataMemoryOpThread(opId, cmdsTable, di);
            case OpType.OpWriteRTC:
              return new OperationThreads.ULogger.ULoggerWriteToRtcOpThd(opId, cmdsTable, di);
            case OpType.OpKeepEditConfFromPcMode:
              return new OperationThreads.ULogger.ULoggerKeepEditConfFromPcModeOpThread(opId, cmdsTable, di);
            case OpType.OpWriteConfiguration:
              return new OperationThreads.ULogger.ULoggerWriteConfigurationOpThread(opId, cmdsTable, di);
            case OpType.OpQuickFlashErase:
              return new OperationThreads.ULogger.ULoggerQuickFlashEraseOpThread(opId, cmdsTable, di);
            case OpType.OpReadCurrentMeasuredData:
              return new OperationThreads.ULogger.ULoggerReadCurrentMeasuredDataOpThread(opId, cmdsTable, di);
            case OpType.OpDeactAlarms:
              return new OperationThreads.ULogger.ULoggerDeactAlarmsThd(opId, cmdsTable, di);
            case OpType.OpClearCounterAndMinMaxValues:
              return new OperationThreads.ULogger.ULoggerClearCounterAndMinMaxValuesThd(opId, cmdsTable, di);
            case OpType.OpControlDevice:
              return new OperationThreads.ULogger.ULoggerControlDeviceThd(opId, cmdsTable, di);
            case OpType.OpRSLoggerServiceRead:
              return new OperationThreads.ULogger.ULoggerServiceReadOpThread(opId, cmdsTable, di);
            case OpType.OpRSLoggerServiceWrite:
              return new OperationThreads.ULogger.ULoggerServiceWriteOpThread(opId, cmdsTable, di);
            case OpType.OpReadRawData:
              return new OperationThreads.ULogger.ULoggerReadRawDataOpThread(opId, cmdsTable, di);
            case OpType.OpULoggerEnterServiceMode:
              return new OperationThreads.ULogger.ULoggerEnterServiceModeOpThread(opId, cmdsTable, di);
            case OpType.OpULoggerFlashErase:
              return new OperationThreads.ULogger.ULoggerFlashEraseOpThread(opId, cmdsTable, di);
            case OpType.OpULoggerLogin:
              return new OperationThreads.ULogger.ULoggerLoginOpThread(opId, cmdsTable, di);
          }
          break;
        // Only OpAutodetectPing is accepted; a plain OpPing on an unknown device falls through to
        // the throw.
        case DevType.DeviceUnknown:
          switch (operation.OpType)
          {
            case OpType.OpAutodetectPing:
              return new OperationThreads.UnknownDevice.AutodetectPing(opId, cmdsTable, di);
          }
          break;
        // The firmware upgrade is the only operation mapped for this device type.
        case DevType.DeviceMspBootloader:
          switch (operation.OpType)
          {
            case OpType.OpMspBootloaderUpgradeFw:
              return new OperationThreads.MspBootloader.MspBootloaderUpgradeFWOpThread(opId, cmdsTable, di);
          }
          break;
        // The OpSgxSensor* operation types are listed here and are reused unchanged by the
        // DeviceLoraSensor branch below.
        case DevType.DeviceSgxSensor:
          switch (operation.OpType)
          {
            case OpType.OpPing:
              return new OperationThreads.SgxSensor.SgxSensorPingOpThread(opId, cmdsTable, di);
            case OpType.OpReadConfiguration:
              return new OperationThreads.SgxSensor.SgxSensorReadConfOpThread(opId, cmdsTable, di);
            case OpType.OpWriteConfiguration:
              return new OperationThreads.SgxSensor.SgxSensorWriteConfOpThread(opId, cmdsTable, di);
            case OpType.OpSgxSensorEnterService:
              return new OperationThreads.SgxSensor.SgxSensorEnterServiceModeOpThread(opId, cmdsTable, di);
            case OpType.OpSgxSensorReset:
              return new OperationThreads.SgxSensor.SgxSensorResetOpThread(opId, cmdsTable, di);
            case OpType.OpReadRawData:
              return new OperationThreads.SgxSensor.SgxSensorReadRawDataOpThread(opId, cmdsTable, di);                          
            case OpType.OpSgxSensorServiceRead:
              return new OperationThreads.SgxSensor.SgxSensorServiceReadOpThread(opId, cmdsTable, di);            
            case OpType.OpSgxSensorServiceWrite:
              return new OperationThreads.SgxSensor.SgxSensorServiceWriteOpThread(opId, cmdsTable, di);            
            case OpType.OpReadCurrentMeasuredData:
              return new OperationThreads.SgxSensor.SgxSensorReadCurrentMeasuredDataOpThread(opId, cmdsTable, di);            
          }
          break;
        // Uses the same OpSgxSensorEnterService, OpSgxSensorReset, OpSgxSensorServiceRead and
        // OpSgxSensorServiceWrite values as DeviceSgxSensor; which thread runs is decided only by
        // DevType, so the same OpType starts a LoraSensor thread here.
        case DevType.DeviceLoraSensor:
          switch (operation.OpType)
          {
            case OpType.OpPing:
              return new OperationThreads.LoraSensor.LoraSensorPingOpThread(opId, cmdsTable, di);
            case OpType.OpReadConfiguration:
              return new OperationThreads.LoraSensor.LoraSensorReadConfOpThread(opId, cmdsTable, di);
            case OpType.OpWriteConfiguration:
              return new OperationThreads.LoraSensor.LoraSensorWriteConfOpThread(opId, cmdsTable, di);
            case OpType.OpSgxSensorEnterService:
              return new OperationThreads.LoraSensor.LoraSensorEnterServiceModeOpThread(opId, cmdsTable, di);
            case OpType.OpSgxSensorReset:
              return new OperationThreads.LoraSensor.LoraSensorResetOpThread(opId, cmdsTable, di);
            case OpType.OpReadRawData:
              return new OperationThreads.LoraSensor.LoraSensorReadRawDataOpThread(opId, cmdsTable, di);                                      
            case OpType.OpSgxSensorServiceRead:
              return new OperationThreads.LoraSensor.LoraSensorServiceReadOpThread(opId, cmdsTable, di);
            case OpType.OpSgxSensorServiceWrite:
              return new OperationThreads.LoraSensor.LoraSensorServiceWriteOpThread(opId, cmdsTable, di);
            case OpType.OpReadCurrentMeasuredData:
              return new OperationThreads.LoraSensor.LoraSensorReadCurrentMeasuredDataOpThread(opId, cmdsTable, di);                                      
          }
          break;
        // Reuses OpMspBootloaderUpgradeFw, which starts a FlashMonitor thread here rather than the
        // MspBootloader one.
        case DevType.DeviceFlashMonitor:
          switch (operation.OpType)
          {
            case OpType.OpMspBootloaderUpgradeFw:
              return new OperationThreads.FlashMonitor.FlashMonitorUpgradeFWOpThread(opId, cmdsTable, di);
          }
          break;
        // OpWs2Login is accepted only in this branch; write operations are not mapped, so they
        // throw for this device.
        case DevType.DeviceWS2:
          switch (operation.OpType)
          {
            case OpType.OpPing:
              return new OperationThreads.WebSensor2.WebSensor2PingOpThread(opId, cmdsTable, di);
            case OpType.OpReadCurrentMeasuredData:
              return new OperationThreads.WebSensor2.WebSensor2ReadCurrentMeasuredDataOpThread(opId, cmdsTable, di);
            case OpType.OpReadCurrentDevStates:
              return new OperationThreads.WebSensor2.WebSensor2ReadCurrentDevStatesOpThread(opId, cmdsTable, di);
            case OpType.OpWs2Login:
              return new OperationThreads.WebSensor2.WebSensor2LoginOpThread(opId, cmdsTable, di);
            case OpType.OpReadConfiguration:
              return new OperationThreads.WebSensor2.WebSensor2ReadConfigurationOpThread(opId, cmdsTable, di);
          }
          break;
      }

      // Reached by an unlisted DevType or by an unlisted OpType for a known DevType; the message
      // names both, for example an XPort ping reports OpPing together with DeviceXPort.
      throw new NotImplementedException(string.Format("Operation {0} for device {1} is not implemented.", operation.OpType, di.DevType));
    }

    /// <summary>
    /// Checking finalizing first keeps new operations from joining after ClearAllPossible has
    /// cleared the table and asked the communication thread to stop.
    /// </summary>
    public void InsertOperation(Operation operation)
    {
      if (finalizing)
        throw new InvalidOperationException("Unable to call IntfManager.InsertOperation() when IntfManager is in finalizing state");

      // The thread is created before anything is stored, so when CreateOpThd throws, the list and
      // the operation's state both stay unchanged.
      opThds.Add(CreateOpThd(operation));
      // Set only after the thread is stored, so an operation marked InProgress always has an entry
      // in opThds until ClearAllPossible prunes it.
      operation.State = OpState.InProgress;
    }

    /// <summary>
    /// Only the first thread with that id is asked to terminate, and nothing happens for an unknown
    /// id; the terminated thread stays listed until ClearAllPossible removes it.
    /// </summary>
    public void TerminateOpThreadIfExists(uint operationId)
    {
      var ot = opThds.Where(x => x.OperationId == operationId).FirstOrDefault();
      if (ot != null)
        ot.Terminate();
    }

    /// <summary>
    /// Returns false both for an id never inserted and for one whose ended thread ClearAllPossible
    /// has already pruned, so callers cannot tell the two apart.
    /// </summary>
    public bool IsOpAlive(uint operationId)
    {
      var ot = opThds.Where(x => x.OperationId == operationId).FirstOrDefault();
      if (ot == null)
        return false;

      return ot.IsAlive();
    }
  }
}
