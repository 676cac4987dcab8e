using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols;
using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.CommunicationLibraryCommon.PhysicalLayer;
using Melvitia.CommunicationLibraryCommon.Protocols;
using Melvitia.ServiceUtils;
using Melvitia.StringUtils;


namespace Melvitia.CommunicationLibrary {

  /// <summary>
  /// Owns one physical connection, whose class is picked from the runtime type of the ident given
  /// here. Every protocol created later shares that same connection, so only one command may run at
  /// a time.
  /// </summary>
  public class Controller : IDisposable {

    private IntfEqualityComparer intfEqC;

    private readonly ConnectionIdent origIntfConnIdent;


    private Communication comm;

    private Dictionary<ProtocolTypesEnum, Protocol> protocols;


    private CommunicationConf configuration;


    public Controller(ConnectionIdent connIdent, CommunicationConf configuration) {
      if (connIdent == null) {
        throw new ArgumentNullException("Constructor (CommunicationControl) parameter is null.");
      }

      if (configuration == null) {
        throw new ArgumentNullException("Parameter configuration is null");
      }

      // This stores the caller's ident by reference and not as a clone. Its properties have
      // setters, so if the caller later changes them, the interface check in GeneralCommand
      // changes with them.
      this.origIntfConnIdent = connIdent;

      this.configuration = configuration;

      // Only these five ident types are supported; any other subclass throws. Timeouts are looked
      // up by the ident's PhysicalLayer, so the configuration must hold an entry for that medium.
      if (origIntfConnIdent is ConnectionIdentFtdid2xx) {
        comm = new CommunicationFTDID2xx(configuration.PhysicalLayerTimeouts[origIntfConnIdent.PhysicalLayer]);
      } else if (origIntfConnIdent is ConnectionIdentSerialPort) {
        comm = new CommunicationSerialPort(configuration.PhysicalLayerTimeouts[origIntfConnIdent.PhysicalLayer]);
      } else if (origIntfConnIdent is ConnectionIdentTCPIP) {
        comm = new CommunicationTCPIP(configuration.PhysicalLayerTimeouts[origIntfConnIdent.PhysicalLayer]);
      } else if (origIntfConnIdent is ConnectionIdentUDP) {
        comm = new CommunicationUDP(configuration.PhysicalLayerTimeouts[origIntfConnIdent.PhysicalLayer]);
      } else if (origIntfConnIdent is ConnectionIdentUsbHid) {
        comm = new CommunicationUsbHid(configuration.PhysicalLayerTimeouts[origIntfConnIdent.PhysicalLayer]);
      } else {
        throw new NotImplementedException("The parameter of constructor (CommunicationControl) has an unknown connection identification.");
      }

      intfEqC = new IntfEqualityComparer();

      protocols = new Dictionary<ProtocolTypesEnum, Protocol>();
    }


    /// <summary>
    /// Opens the connection according to the communication parameters set in CommunicationConf field of the instance.
    /// ConnIdent param pro constructor was used for selection of tyoe of port and for set port number (port name) only.
    /// All communicationi parametrs of used device are set according to CommunicationConf field only
    /// </summary>
    public void Open() {
      CommunicationLog.Append(LogTypeEnum.EXTRA_DEBUG, "Controller.Open: Before...");
      comm.Open();
      CommunicationLog.Append(LogTypeEnum.EXTRA_DEBUG, "Controller.Open: After...");
    }


    /// <summary>
    /// Closes the connection according to the communication parameters set in CommunicationConf field of the instance.
    /// ConnIdent param pro constructor was used for selection of tyoe of port and for set port number (port name) only.
    /// All communicationi parametrs of used device are set according to CommunicationConf field only
    /// </summary>
    public void Close() {
      CommunicationLog.Append(LogTypeEnum.EXTRA_DEBUG, "Controller.Close: Before...");
      comm.Close();
      CommunicationLog.Append(LogTypeEnum.EXTRA_DEBUG, "Controller.Close: After...");
    }


    /// <summary>
    /// Gets information if Sensor is already open (NOT ALL PHYSICAL INTERFACES WORK CORRECT HERE - e.g. ETHERNET IS LIMITATED)
    /// </summary>
    /// <returns>True if sensor is open</returns>
    public bool IsOpen() {
      return comm.IsOpen();
    }


    /// <summary>
    /// Zpracuje obecny jeden prikaz pro prenos dat mezi sensorem a aplikaci neco ve smyslu Sensor_Read...
    /// </summary>
    public void GeneralCommand(DeviceIdent devIdent, Request request, Response response) {
      // A null devIdent, request or response fails here with a NullReferenceException, before any
      // check below runs.
      CommunicationLog.Append(LogTypeEnum.DEBUG, new StringBuilder().AppendLine("Controller.GeneralCommand Start").AppendLine("DeviceIdent").AppendTextWithIndent(devIdent.ToString()).AppendLine("Request").AppendTextWithIndent(request.ToDebugString()).AppendLine("Response").AppendTextWithIndent(response.ToDebugString()).ToString());

      // Only the interface is compared, so devIdent may differ in settings and medium; those
      // settings are applied to the connection two steps below.
      if (!intfEqC.Equals(origIntfConnIdent, devIdent.ConnIdent)) {
        throw new InvalidOperationException("Call of GeneralCommand() forced to use different interface then the one with which Controller was created.");
      }

      Protocol protocol = GetProtocol(devIdent.ProtocolType);
      // The protocol instance is cached, but its configuration is replaced on every call because
      // it depends on the request. This must happen before NumOfAttempts and the other retry
      // values are read below.
      protocol.Configuration = configuration.GetProtocolConfiguration(devIdent.ProtocolType, origIntfConnIdent.PhysicalLayer, request);

      // Parameters are set before Open so that a closed connection opens with devIdent's settings.
      // An already open connection is not reopened.
      comm.SetCommunicationParam(devIdent.ConnIdent);

      if (!IsOpen()) {
        Open();
      }


      // Zero-based; the logs show attempt + 1.
      int attempt = 0;
      bool CompletedCorrect = false;

      List<string> errorMessages = new List<string>();

      while (CompletedCorrect == false) {
        try {
          // Prvni pokus o navazani komunikace, komunikace se muze zacit pokazit kvuli stavu provedeni zadosti a potomm nemuze spravne pracovat dalsi prikaz 
          CommunicationLog.Append(LogTypeEnum.EXTRA_DEBUG, new StringBuilder().AppendLine(string.Format("Controller.GeneralCommand Attempt {0} from {1} Before send command:", attempt + 1, protocol.Configuration.NumOfAttempts)).AppendLine("DeviceIdent").AppendTextWithIndent(devIdent.ToString()).AppendLine("Request").AppendTextWithIndent(request.ToDebugString()).AppendLine("Response").AppendTextWithIndent(response.ToDebugString()).ToString());
          // ResetCommFromAttempt counts from 1. With value 2, the first attempt runs without a
          // reset and every later attempt resets first. A value of 1 or less resets before every
          // attempt.
          if (attempt + 1 >= protocol.Configuration.ResetCommFromAttempt) {
            protocol.ResetCommunication();
          }
          protocol.Send(request);
          protocol.AfterSendHandler(request, response);
          protocol.Receive(response);

          CommunicationLog.Append(LogTypeEnum.EXTRA_DEBUG, new StringBuilder().AppendLine(string.Format("Controller.GeneralCommand Attempt {0} from {1} After receive command:", attempt + 1, protocol.Configuration.NumOfAttempts)).AppendLine("DeviceIdent").AppendTextWithIndent(devIdent.ToString()).AppendLine("Request").AppendTextWithIndent(request.ToDebugString()).AppendLine("Response").AppendTextWithIndent(response.ToDebugString()).ToString());

          // A failure from these checks goes through the same retry rules below as a transport
          // failure.
          protocol.CheckDeviceResponsedError(response);
          protocol.CheckIfResponseExpected(response);


          //Pokud se sem dostaneme, pak bude peza koncit uspesne
          CommunicationLog.Append(LogTypeEnum.DEBUG, new StringBuilder().AppendLine(string.Format("Controller.GeneralCommand Attempt {0} from {1} Command successfully done:", attempt + 1, protocol.Configuration.NumOfAttempts)).AppendLine("DeviceIdent").AppendTextWithIndent(devIdent.ToString()).AppendLine("Request").AppendTextWithIndent(request.ToDebugString()).AppendLine("Response").AppendTextWithIndent(response.ToDebugString()).ToString());
          CompletedCorrect = true;
        } catch (Exceptions.DevComm.DevCommException exc) {
          // Messages are collected only while ERROR logging is enabled. Each failure logs the
          // whole list so far, newest first, so after three failures the log holds entries for 1,
          // then 2-1, then 3-2-1.
          if (CommunicationLog.Instance.CanAppend(LogTypeEnum.ERROR)) {
            // Chyba je vypsana ihned jak ji dostaneme jako chyba
            errorMessages.Add(new StringBuilder().AppendLine(string.Format("Controller.GeneralCommand Attempt {0} from {1} Error occured:", attempt + 1, protocol.Configuration.NumOfAttempts)).AppendLine("DeviceIdent").AppendTextWithIndent(devIdent.ToString()).AppendLine("Request").AppendTextWithIndent(request.ToDebugString()).AppendLine("Response").AppendTextWithIndent(response.ToDebugString()).AppendLine("Exception info:").AppendTextWithIndent((new Exceptions.ExcExplorer(exc)).FullDebug).ToString());

            // Soupis vsech chyb je vypsan odspoda, protoze se muze stat, ze se v pozdejsich pokusech vyskytne neco, co bychom nevypisovali, proto se chyby vypisuji az na konci obsluhy prikazu a to odspoda. 
            StringBuilder sb = new StringBuilder();
            for (int i = errorMessages.Count - 1; i >= 0; i-- ) {
              sb.AppendLine(errorMessages[i]);
            }
            CommunicationLog.Append(LogTypeEnum.ERROR, sb.ToString());
          }

          // A throw from inside this catch leaves the method; the general catch below does not see
          // it, so the DevCommException keeps its type and stack.
          if (exc.Error == Exceptions.DevComm.DevCommErrorEnum.DeviceRespondedError && protocol.CanRepeatAfterDeviceRespondedError(response, exc) == false) {
            // Jakoze v tomhle pripade neexistuje smysl opakovat pokus
            throw;
          }
          // An unexpected response is repeated only when the response object opts in.
          if (exc.Error == Exceptions.DevComm.DevCommErrorEnum.UnexpectedResponse && response.RepeatAttemptIfUnexpectedResponseDetected == false) {
            throw;
          }
          // The count rises before the limit check. With NumOfAttempts 3, attempts 0, 1 and 2 run,
          // and the third failure rethrows. A value of 0 or 1 both give a single attempt.
          attempt += 1;
          if (attempt >= protocol.Configuration.NumOfAttempts) {
            throw;                // kdyz uz nemas dalsi pokusy tak to dej nahoru at to nekdo resi
          }

          // The value is in milliseconds (Thread.Sleep). A device-reported error has its own
          // delay; zero or a negative value skips the sleep.
          int waitTime = protocol.Configuration.WaitBeforeNextAttempt;
          if (exc.Error == Exceptions.DevComm.DevCommErrorEnum.DeviceRespondedError) {
            waitTime = protocol.Configuration.WaitBeforeNextAttemptIfDeviceRespondedError;
          }
          if (waitTime > 0) {
            Thread.Sleep(waitTime);
          }
        } catch (Exception exc) {
          if (CommunicationLog.Instance.CanAppend(LogTypeEnum.ERROR)) {
            // Chyba je vypsana ihned jak ji dostaneme jako chyba
            errorMessages.Add(new StringBuilder().AppendLine(string.Format("Controller.GeneralCommand Attempt {0} from {1} Error occured:", attempt + 1, protocol.Configuration.NumOfAttempts)).AppendLine("Unknown exception catched. Repeating attempts stopped.").AppendLine("DeviceIdent").AppendTextWithIndent(devIdent.ToString()).AppendLine("Request").AppendTextWithIndent(request.ToDebugString()).AppendLine("Response").AppendTextWithIndent(response.ToDebugString()).AppendLine("Exception info:").AppendTextWithIndent((new Exceptions.ExcExplorer(exc)).FullDebug).ToString());

            // Soupis vsech chyb je vypsan odspoda, protoze se muze stat, ze se v pozdejsich pokusech vyskytne neco, co bychom nevypisovali, proto se chyby vypisuji az na konci obsluhy prikazu a to odspoda. 
            StringBuilder sb = new StringBuilder();
            for (int i = errorMessages.Count - 1; i >= 0; i--) {
              sb.AppendLine(errorMessages[i]);
            }
            CommunicationLog.Append(LogTypeEnum.ERROR, sb.ToString());
          }

          // jak se tam dostane neocekavana vyjmka, tak neni nutnost to opakovat, neni to v tomhle pripade predvidatelne (chyby jsou v kodu) atd
          throw Exceptions.DevComm.DevCommException.Create(exc, Exceptions.DevComm.DevCommErrorEnum.UnexpectedError);
        }
      }
    }


    /// <summary>
    /// The connection is closed before it is disposed. Cached protocols are not touched.
    /// </summary>
    public void Dispose() {
      if (comm.IsOpen()) {
        comm.Close();
      }
      comm.Dispose();
    }


    /// <summary>
    /// One protocol per type is created lazily and cached, all on the shared connection. The
    /// configuration passed here is replaced in GeneralCommand before each use. An unknown type
    /// throws and caches nothing.
    /// </summary>
    private Protocol GetProtocol(ProtocolTypesEnum protocolType) {
      if (protocols.ContainsKey(protocolType)) {
        return protocols[protocolType];
      } else {
        Protocol tmpProtocol;
        switch (protocolType) {
          case ProtocolTypesEnum.Beltevo_Multilogger:
            tmpProtocol = new Protocols.BeltevoProtocols.MultiloggerProtocol.MultiloggerProtocol(comm, configuration.GetMultiloggerProtocolConfiguration(origIntfConnIdent.PhysicalLayer, Protocols.BeltevoProtocols.MultiloggerProtocol.MultiloggerProtocolCmdGroupEnum.Standard));
            break;
          case ProtocolTypesEnum.RSLogger:
            tmpProtocol = new Protocols.RSLoggerProtocol.RSLoggerProtocol(comm, configuration.GetRSLoggerProtocolConfiguration(origIntfConnIdent.PhysicalLayer));
            break;
          case ProtocolTypesEnum.Commeter:
            tmpProtocol = new Protocols.CommeterProtocol.CommeterProtocol(comm, configuration.GetCommeterProtocolConfiguration(origIntfConnIdent.PhysicalLayer));
            break;
          case ProtocolTypesEnum.XPortFlash:
            tmpProtocol = new Protocols.XportFlashProtocol.XPortFlashProtocol(comm, configuration.GetXPortFlashProtocolConfiguration(origIntfConnIdent.PhysicalLayer));
            break;
          case ProtocolTypesEnum.Beltevo_ULogger:
            tmpProtocol = new Protocols.BeltevoProtocols.ULoggerProtocol.ULoggerProtocol(comm, configuration.GetULoggerProtocolConfiguration(origIntfConnIdent.PhysicalLayer));
            break;
          case ProtocolTypesEnum.MspBootloader:
            tmpProtocol = new Protocols.MspBootloaderProtocol.MspBootloaderProtocol(comm, configuration.GetMspBootloaderProtocolConfiguration(origIntfConnIdent.PhysicalLayer));
            break;
          case ProtocolTypesEnum.Beltevo_SGXSensor:
            tmpProtocol = new Protocols.BeltevoProtocols.SgxSensorProtocol.SgxSensorProtocol(comm, configuration.GetSgxSensorProtocolConfiguration(origIntfConnIdent.PhysicalLayer));
            break;
          case ProtocolTypesEnum.Beltevo_LoraSensor:
            tmpProtocol = new Protocols.BeltevoProtocols.LoraSensorProtocol.LoraSensorProtocol(comm, configuration.GetLoraSensorProtocolConfiguration(origIntfConnIdent.PhysicalLayer));
            break;
          case ProtocolTypesEnum.FlashMonitor:
            tmpProtocol = new Protocols.FlashMonitorProtocol.FlashMonitorProtocol(comm, configuration.GetFlashMonitorProtocolConfiguration(origIntfConnIdent.PhysicalLayer));
            break;
          case ProtocolTypesEnum.Beltevo_WebSensor2:
            tmpProtocol = new Protocols.BeltevoProtocols.WebSensor2Protocol.WebSensor2Protocol(comm, configuration.GetWebSensor2ProtocolConfiguration(origIntfConnIdent.PhysicalLayer));
            break;
          default:
            throw new NotImplementedException(string.Format("GetProtocol() is not implemented for parameter protocolType value ({0}).", protocolType));
        }
        protocols.Add(protocolType, tmpProtocol);
        return tmpProtocol;
      }


    }


    /// <summary>
    /// Gets string describing physical interface and its settings, that was used for class constructor
    /// </summary>
    public string ConnIntfToString() {
      // This describes the ident given to the constructor, not the devIdent of later commands.
      return this.origIntfConnIdent.IntfToString();
    }

  } // End of class
} // End of namespace
