/*
 * Holds fixed retry and timeout settings for device communication and hands out the right set for
 * a given protocol and physical layer. One shared instance, created lazily through Instance, owns
 * one lookup table per protocol family keyed by physical layer. The multilogger table is keyed
 * instead by a pair of physical layer and command group, and a separate static table gives
 * connection-opening timeouts per physical layer. Callers either use GetProtocolConfiguration,
 * which checks that the request object matches the protocol and then routes to one per-protocol
 * getter, or call a getter directly. Each getter throws InvalidOperationException when its table
 * has no entry for the key, so the entries in a table are exactly the layers that protocol
 * supports. The SgxSensor and LoraSensor getters read the same table.
 */
using System;
using System.Collections.Generic;
using Melvitia.CommunicationLibraryCommon.PayloadEncoding;
using Melvitia.CommunicationLibraryCommon.PhysicalLayer;
using Melvitia.CommunicationLibraryCommon.Protocols;
using Melvitia.CommunicationLibrary.Protocols;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.LoraSensorProtocol;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.MultiloggerProtocol;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.SgxSensorProtocol;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.ULoggerProtocol;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.WebSensor2Protocol;
using Melvitia.CommunicationLibrary.Protocols.XportFlashProtocol;

namespace Melvitia.CommunicationLibrary.Configurations
{
	/// <summary>
	/// The per-protocol tables are instance fields, filled by their collection initializers when
	/// the single instance is constructed. The physical-layer timeout table is static and filled
	/// when the type is first initialized. Collection initializers call Add, so a duplicate key in
	/// any table throws ArgumentException instead of overwriting the earlier entry. For the static
	/// table that surfaces as a TypeInitializationException on first use of the class.
	/// </summary>
	public class CommunicationConf
	{
		/// <summary>
		/// Guards only the creation of the single instance in Instance; once the instance exists,
		/// this lock is no longer taken.
		/// </summary>
		private static object oLock = new object();
		/// <summary>
		/// Connection-level settings per physical layer, kept apart from the per-protocol request
		/// settings: open attempts, the pause between them, a pause before closing and a connect
		/// timeout. All six layers have an entry here. For example Tcp allows 4 open attempts with
		/// 1500 between them and waits 1000 before close, while Ethernet gets a single attempt and
		/// zero for every delay. Being static, this one dictionary is shared by every caller.
		/// </summary>
		private static readonly Dictionary<PhysicalLayerEnum, PhysicalLayerTimeouts> physicalLayerTimeouts = new Dictionary<PhysicalLayerEnum, PhysicalLayerTimeouts>()
		{
			//
			// USB
			//
			{ PhysicalLayerEnum.Usb, new PhysicalLayerTimeouts()
				{
					OpenCommMaxAttempts = 2,
					OpenCommWaitBeforeNextAttempt = 250,
					WaitBeforeClose = 0,
					ConnectTimeout = 0,
				}
			},
			//
			// RS485
			//
			{ PhysicalLayerEnum.RS485, new PhysicalLayerTimeouts()
				{
					OpenCommMaxAttempts = 2,
					OpenCommWaitBeforeNextAttempt = 1000,
					WaitBeforeClose = 1000,
					ConnectTimeout = 0,
				}
			},
			//
			// WiFi
			//
			{ PhysicalLayerEnum.WiFi, new PhysicalLayerTimeouts()
				{
					OpenCommMaxAttempts = 2,
					OpenCommWaitBeforeNextAttempt = 0,
					WaitBeforeClose = 0,
					ConnectTimeout = 2000,
				}
			},
			//
			// Ethernet
			//
			{ PhysicalLayerEnum.Ethernet, new PhysicalLayerTimeouts()
				{
					OpenCommMaxAttempts = 1,
					OpenCommWaitBeforeNextAttempt = 0,
					WaitBeforeClose = 0,
					ConnectTimeout = 0,
				}
			},
			//
			// TCP
			//
			{ PhysicalLayerEnum.Tcp, new PhysicalLayerTimeouts()
				{
					OpenCommMaxAttempts = 4,
					OpenCommWaitBeforeNextAttempt = 1500,
					WaitBeforeClose = 1000,
					ConnectTimeout = 0,
				}
			},
			//
			// IR
			//
			{ PhysicalLayerEnum.Ir, new PhysicalLayerTimeouts()
				{
					OpenCommMaxAttempts = 2,
					OpenCommWaitBeforeNextAttempt = 250,
					WaitBeforeClose = 0,
					ConnectTimeout = 0,
				}
			},
		};

		// Multilogger configuration
		private Dictionary<Tuple<PhysicalLayerEnum, MultiloggerProtocolCmdGroupEnum>, BeltevoProtocolWithPNConfiguration> multiloggerProtocolConfigurations = new Dictionary<Tuple<PhysicalLayerEnum, MultiloggerProtocolCmdGroupEnum>, BeltevoProtocolWithPNConfiguration>()
		{
			//
			// USB NO RESPONSE
			//
			{ new Tuple<PhysicalLayerEnum, MultiloggerProtocolCmdGroupEnum>(PhysicalLayerEnum.Usb, MultiloggerProtocolCmdGroupEnum.Standard), new BeltevoProtocolWithPNConfiguration()
				{
					TimeoutFrameDetect = 2000,
					FrameDetectMaxIllegalChars = 30,
					TimeoutCharToChar = 400,
					NumOfIgnoredUnexpectedResponses = 5,
					NumOfAttempts = 3,
					WaitBeforeNextAttempt = 100,
					WaitBeforeNextAttemptIfDeviceRespondedError = 50
				}
			},
			//
			// USB NO RESPONSE - EnableWriteFotCO2Sensor 
			//
			{ new Tuple<PhysicalLayerEnum, MultiloggerProtocolCmdGroupEnum>(PhysicalLayerEnum.Usb, MultiloggerProtocolCmdGroupEnum.StandardWriteCO2), new BeltevoProtocolWithPNConfiguration()
				{
					TimeoutFrameDetect = 4000,
					FrameDetectMaxIllegalChars = 30,
					TimeoutCharToChar = 400,
					NumOfIgnoredUnexpectedResponses = 5,
					NumOfAttempts = 1,
					WaitBeforeNextAttempt = 100,
					WaitBeforeNextAttemptIfDeviceRespondedError = 50
				}
			},
			//
			// USB SPECIAL RESPONSE - ERASE MEMORY
			//
			{ new Tuple<PhysicalLayerEnum, MultiloggerProtocolCmdGroupEnum>(PhysicalLayerEnum.Usb, MultiloggerProtocolCmdGroupEnum.EraseDataMemory), new BeltevoProtocolWithPNConfiguration()
				{
					TimeoutFrameDetect = 2000,
					FrameDetectMaxIllegalChars = 30,
					TimeoutCharToChar = 400,
					NumOfIgnoredUnexpectedResponses = 5,
					NumOfAttempts = 4,
					WaitBeforeNextAttempt = 200,
					WaitBeforeNextAttemptIfDeviceRespondedError = 50
				}
			},
			//
			// USB SPECIAL RESPONSE - ERASE WHOLE MEMORY
			//
			{ new Tuple<PhysicalLayerEnum, MultiloggerProtocolCmdGroupEnum>(PhysicalLayerEnum.Usb, MultiloggerProtocolCmdGroupEnum.QuickEraseWholeDataMemory), new BeltevoProtocolWithPNConfiguration()
				{
					TimeoutFrameDetect = 2500,
					FrameDetectMaxIllegalChars = 30,
					TimeoutCharToChar = 400,
					NumOfIgnoredUnexpectedResponses = 5,
					NumOfAttempts = 3,
					WaitBeforeNextAttempt = 200,
					WaitBeforeNextAttemptIfDeviceRespondedError = 50
				}
			},

			//
			// RS485 NO RESPONSE
			//
			{ new Tuple<PhysicalLayerEnum, MultiloggerProtocolCmdGroupEnum>(PhysicalLayerEnum.RS485, MultiloggerProtocolCmdGroupEnum.Standard), new BeltevoProtocolWithPNConfiguration()
				{
					TimeoutFrameDetect = 2000,
					FrameDetectMaxIllegalChars = 30,
					TimeoutCharToChar = 400,
					NumOfIgnoredUnexpectedResponses = 5,
					NumOfAttempts = 3,
					WaitBeforeNextAttempt = 100,
					WaitBeforeNextAttemptIfDeviceRespondedError = 50
				}
			},
			//
			// RS485 NO RESPONSE - EnableWriteFotCO2Sensor 
			//
			{ new Tuple<PhysicalLayerEnum, MultiloggerProtocolCmdGroupEnum>(PhysicalLayerEnum.RS485, MultiloggerProtocolCmdGroupEnum.StandardWriteCO2), new BeltevoProtocolWithPNConfiguration()
				{
					TimeoutFrameDetect = 4000,
					FrameDetectMaxIllegalChars = 30,
					TimeoutCharToChar = 400,
					NumOfIgnoredUnexpectedResponses = 5,
					NumOfAttempts = 1,
					WaitBeforeNextAttempt = 100,
					WaitBeforeNextAttemptIfDeviceRespondedError = 50
				}
			},
			//
			// RS485 SPECIAL RESPONSE - ERASE MEMORY
			//
			{ new Tuple<PhysicalLayerEnum, MultiloggerProtocolCmdGroupEnum>(PhysicalLayerEnum.RS485, MultiloggerProtocolCmdGroupEnum.EraseDataMemory), new BeltevoProtocolWithPNConfiguration()
				{
					TimeoutFrameDetect = 2000,
					FrameDetectMaxIllegalChars = 30,
					TimeoutCharToChar = 400,
					NumOfIgnoredUnexpectedResponses = 5,
					NumOfAttempts = 4,
					WaitBeforeNextAttempt = 200,
					WaitBeforeNextAttemptIfDeviceRespondedError = 50
				}
			},
			//
			// RS485 SPECIAL RESPONSE - ERASE WHOLE MEMORY
			//
			{ new Tuple<PhysicalLayerEnum, MultiloggerProtocolCmdGroupEnum>(PhysicalLayerEnum.RS485, MultiloggerProtocolCmdGroupEnum.QuickEraseWholeDataMemory), new BeltevoProtocolWithPNConfiguration()
				{
					TimeoutFrameDetect = 2500,
					FrameDetectMaxIllegalChars = 30,
					TimeoutCharToChar = 400,
					NumOfIgnoredUnexpectedResponses = 5,
					NumOfAttempts = 3,
					WaitBeforeNextAttempt = 200,
					WaitBeforeNextAttemptIfDeviceRespondedError = 50
				}
			},

			//
			// WiFi NO RESPONSE
			//
			{ new Tuple<PhysicalLayerEnum, MultiloggerProtocolCmdGroupEnum>(PhysicalLayerEnum.WiFi, MultiloggerProtocolCmdGroupEnum.Standard), new BeltevoProtocolWithPNConfiguration()
				{
					TimeoutFrameDetect = 2000,
					FrameDetectMaxIllegalChars = 30,
					TimeoutCharToChar = 400,
					NumOfIgnoredUnexpectedResponses = 5,
					NumOfAttempts = 3,
					WaitBeforeNextAttempt = 100,
					WaitBeforeNextAttemptIfDeviceRespondedError = 50
				}
			},
			//
			// WiFi NO RESPONSE - EnableWriteFotCO2Sensor 
			//
			{ new Tuple<PhysicalLayerEnum, MultiloggerProtocolCmdGroupEnum>(PhysicalLayerEnum.WiFi, MultiloggerProtocolCmdGroupEnum.StandardWriteCO2), new BeltevoProtocolWithPNConfiguration()
				{
					TimeoutFrameDetect = 4000,
					FrameDetectMaxIllegalChars = 30,
					TimeoutCharToChar = 400,
					NumOfIgnoredUnexpectedResponses = 5,
					NumOfAttempts = 1,
					WaitBeforeNextAttempt = 100,
					WaitBeforeNextAttemptIfDeviceRespondedError = 50
				}
			},
			//
			// WiFi SPECIAL RESPONSE - ERASE MEMORY
			//
			{ new Tuple<PhysicalLayerEnum, MultiloggerProtocolCmdGroupEnum>(PhysicalLayerEnum.WiFi, MultiloggerProtocolCmdGroupEnum.EraseDataMemory), new BeltevoProtocolWithPNConfiguration()
				{
					TimeoutFrameDetect = 2000,
					FrameDetectMaxIllegalChars = 30,
					TimeoutCharToChar = 400,
					NumOfIgnoredUnexpectedResponses = 5,
					NumOfAttempts = 4,
					WaitBeforeNextAttempt = 200,
					WaitBeforeNextAttemptIfDeviceRespondedError = 50
				}
			},
			//
			// WiFi SPECIAL RESPONSE - ERASE WHOLE MEMORY
			//
			{ new Tuple<PhysicalLayerEnum, MultiloggerProtocolCmdGroupEnum>(PhysicalLayerEnum.WiFi, MultiloggerProtocolCmdGroupEnum.QuickEraseWholeDataMemory), new BeltevoProtocolWithPNConfiguration()
				{
					TimeoutFrameDetect = 2500,
					FrameDetectMaxIllegalChars = 30,
					TimeoutCharToChar = 400,
					NumOfIgnoredUnexpectedResponses = 5,
					NumOfAttempts = 3,
					WaitBeforeNextAttempt = 200,
					WaitBeforeNextAttemptIfDeviceRespondedError = 50
				}
			},

			//
			// TCP NO RESPONSE
			//
			{ new Tuple<PhysicalLayerEnum, MultiloggerProtocolCmdGroupEnum>(PhysicalLayerEnum.Tcp, MultiloggerProtocolCmdGroupEnum.Standard), new BeltevoProtocolWithPNConfiguration()
				{
					TimeoutFrameDetect = 2000,
					FrameDetectMaxIllegalChars = 30,
					TimeoutCharToChar = 400,
					NumOfIgnoredUnexpectedResponses = 5,
					NumOfAttempts = 3,
					WaitBeforeNextAttempt = 100,
					WaitBeforeNextAttemptIfDeviceRespondedError = 50
				}
			},
			//
			// TCP NO RESPONSE - EnableWriteFotCO2Sensor 
			//
			{ new Tuple<PhysicalLayerEnum, MultiloggerProtocolCmdGroupEnum>(PhysicalLayerEnum.Tcp, MultiloggerProtocolCmdGroupEnum.StandardWriteCO2), new BeltevoProtocolWithPNConfiguration()
				{
					TimeoutFrameDetect = 4000,
					FrameDetectMaxIllegalChars = 30,
					TimeoutCharToChar = 400,
					NumOfIgnoredUnexpectedResponses = 5,
					NumOfAttempts = 1,
					WaitBeforeNextAttempt = 100,
					WaitBeforeNextAttemptIfDeviceRespondedError = 50
				}
			},
			//
			// TCP SPECIAL RESPONSE - ERASE MEMORY
			//
			{ new Tuple<PhysicalLayerEnum, MultiloggerProtocolCmdGroupEnum>(PhysicalLayerEnum.Tcp, MultiloggerProtocolCmdGroupEnum.EraseDataMemory), new BeltevoProtocolWithPNConfiguration()
				{
					TimeoutFrameDetect = 2000,
					FrameDetectMaxIllegalChars = 30,
					TimeoutCharToChar = 400,
					NumOfIgnoredUnexpectedResponses = 5,
					NumOfAttempts = 4,
					WaitBeforeNextAttempt = 200,
					WaitBeforeNextAttemptIfDeviceRespondedError = 50
				}
			},
			//
			// TCP SPECIAL RESPONSE - ERASE WHOLE MEMORY
			//
			{ new Tuple<PhysicalLayerEnum, MultiloggerProtocolCmdGroupEnum>(PhysicalLayerEnum.Tcp, MultiloggerProtocolCmdGroupEnum.QuickEraseWholeDataMemory), new BeltevoProtocolWithPNConfiguration()
				{
					TimeoutFrameDetect = 2500,
					FrameDetectMaxIllegalChars = 30,
					TimeoutCharToChar = 400,
					NumOfIgnoredUnexpectedResponses = 5,
					NumOfAttempts = 3,
					WaitBeforeNextAttempt = 200,
					WaitBeforeNextAttemptIfDeviceRespondedError = 50
				}
			},
		};

		// Ular Logger configuration
		private Dictionary<PhysicalLayerEnum, BeltevoProtocolWithPNConfiguration> uLoggerProtocolConfiguration = new Dictionary<PhysicalLayerEnum, BeltevoProtocolWithPNConfiguration>()
		{
			//
			// USB NO RESPONSE
			//
			{ PhysicalLayerEnum.Usb, new BeltevoProtocolWithPNConfiguration()
				{
					TimeoutFrameDetect = 2000,
					FrameDetectMaxIllegalChars = 30,
					TimeoutCharToChar = 400,
					NumOfIgnoredUnexpectedResponses = 5,
					NumOfAttempts = 3,
					WaitBeforeNextAttempt = 100,
					WaitBeforeNextAttemptIfDeviceRespondedError = 50
				}
			},
			//
			// IR NO RESPONSE
			//
			{ PhysicalLayerEnum.Ir, new BeltevoProtocolWithPNConfiguration()
				{
					TimeoutFrameDetect = 2000,
					FrameDetectMaxIllegalChars = 30,
					TimeoutCharToChar = 400,
					NumOfIgnoredUnexpectedResponses = 5,
					NumOfAttempts = 3,
					WaitBeforeNextAttempt = 100,
					WaitBeforeNextAttemptIfDeviceRespondedError = 50
				}
			},
		};

		// Wirest Sensor configuration
		private Dictionary<PhysicalLayerEnum, BeltevoProtocolWithPNConfiguration> wLoggerProtocolConfiguration = new Dictionary<PhysicalLayerEnum, BeltevoProtocolWithPNConfiguration>()
		{
			//
			// USB NO RESPONSE
			//
			{ PhysicalLayerEnum.Usb, new BeltevoProtocolWithPNConfiguration()
				{
					TimeoutFrameDetect = 2000,
					FrameDetectMaxIllegalChars = 30,
					TimeoutCharToChar = 400,
					NumOfIgnoredUnexpectedResponses = 5,
					NumOfAttempts = 3,
					WaitBeforeNextAttempt = 100,
					WaitBeforeNextAttemptIfDeviceRespondedError = 50
				}
			},
			//
			// RS485 NO RESPONSE
			//
			{ PhysicalLayerEnum.RS485, new BeltevoProtocolWithPNConfiguration()
				{
					TimeoutFrameDetect = 2000,
					FrameDetectMaxIllegalChars = 30,
					TimeoutCharToChar = 400,
					NumOfIgnoredUnexpectedResponses = 5,
					NumOfAttempts = 3,
					WaitBeforeNextAttempt = 100,
					WaitBeforeNextAttemptIfDeviceRespondedError = 50
				}
			},
			//
			// TCP NO RESPONSE
			//
			{ PhysicalLayerEnum.Tcp, new BeltevoProtocolWithPNConfiguration()
				{
					TimeoutFrameDetect = 2000,
					FrameDetectMaxIllegalChars = 30,
					TimeoutCharToChar = 400,
					NumOfIgnoredUnexpectedResponses = 5,
					NumOfAttempts = 3,
					WaitBeforeNextAttempt = 100,
					WaitBeforeNextAttemptIfDeviceRespondedError = 50
				}
			},
		};

		// Msp Bootloader configuration
		private Dictionary<PhysicalLayerEnum, MspBootloaderProtocolConfiguration> mspBootLoaderProtocolConfiguration = new Dictionary<PhysicalLayerEnum, MspBootloaderProtocolConfiguration>()
		{
			//
			// USB
			//
			{ PhysicalLayerEnum.Usb, new MspBootloaderProtocolConfiguration()
				{
					NumOfAttempts = 1,
					WaitBeforeNextAttempt = 0,
					WaitBeforeNextAttemptIfDeviceRespondedError = 0,
					ResetCommFromAttempt = 2,
					FirstCharToCharTimeout = 2000,
					ChartToCharTimeout = 400,
				}
			},
			//
			// IR
			//
			{ PhysicalLayerEnum.Ir, new MspBootloaderProtocolConfiguration()
				{
					NumOfAttempts = 2,
					WaitBeforeNextAttempt = 1000,
					WaitBeforeNextAttemptIfDeviceRespondedError = 1000,
					ResetCommFromAttempt = 2,
					FirstCharToCharTimeout = 2000,
					ChartToCharTimeout = 400,
				}
			},
		};

		// Flash Monitor configuration
		private Dictionary<PhysicalLayerEnum, FlashMonitorProtocolConfiguration> flashMonitorProtocolConfiguration = new Dictionary<PhysicalLayerEnum, FlashMonitorProtocolConfiguration>()
		{
			//
			// USB
			//
			{ PhysicalLayerEnum.Usb, new FlashMonitorProtocolConfiguration()
				{
					NumOfAttempts = 1,
					WaitBeforeNextAttempt = 1000,
					WaitBeforeNextAttemptIfDeviceRespondedError = 1000,
					ResetCommFromAttempt = 2,
					FirstCharToCharTimeout = 2000,
					ChartToCharTimeout = 500,
				}
			},
			//
			// RS485
			//
			{ PhysicalLayerEnum.RS485, new FlashMonitorProtocolConfiguration()
				{
					NumOfAttempts = 1,
					WaitBeforeNextAttempt = 1000,
					WaitBeforeNextAttemptIfDeviceRespondedError = 1000,
					ResetCommFromAttempt = 2,
					FirstCharToCharTimeout = 2000,
					ChartToCharTimeout = 500,
				}
			},
			//
			// TCP
			//
			{ PhysicalLayerEnum.Tcp, new FlashMonitorProtocolConfiguration()
				{
					NumOfAttempts = 1,
					WaitBeforeNextAttempt = 1000,
					WaitBeforeNextAttemptIfDeviceRespondedError = 1000,
					ResetCommFromAttempt = 2,
					FirstCharToCharTimeout = 2000,
					ChartToCharTimeout = 500,
				}
			},
		};

		// RS Logger configuration
		private Dictionary<PhysicalLayerEnum, RSLoggerProtocolConfiguration> rsLoggerProtocolConfigurations = new Dictionary<PhysicalLayerEnum, RSLoggerProtocolConfiguration>()
		{
			//
			// USB
			//
			{ PhysicalLayerEnum.Usb, new RSLoggerProtocolConfiguration()
				{
					ResetCommFromAttempt = 4,
					NumOfAttempts = 7,
					WaitBeforeNextAttempt = 400,
					WaitBeforeNextAttemptIfDeviceRespondedError = 400,
					FirstCharToCharTimeout = 600,
					ChartToCharTimeout = 200,
					EraseDataMem2ndResponseFirstCharToCharTimeout = 22000,
					EraseDataMem2ndResponseChartToCharTimeout = 200,
				}
			},
			//
			// RS485
			//
			{ PhysicalLayerEnum.RS485, new RSLoggerProtocolConfiguration()
				{
					ResetCommFromAttempt = 4,
					NumOfAttempts = 7,
					WaitBeforeNextAttempt = 400,
					WaitBeforeNextAttemptIfDeviceRespondedError = 400,
					FirstCharToCharTimeout = 600,
					ChartToCharTimeout = 200,
					EraseDataMem2ndResponseFirstCharToCharTimeout = 22000,
					EraseDataMem2ndResponseChartToCharTimeout = 200,
				}
			},
			//
			// TCP
			//
			{ PhysicalLayerEnum.Tcp, new RSLoggerProtocolConfiguration()
				{
					ResetCommFromAttempt = 4,
					NumOfAttempts = 7,
					WaitBeforeNextAttempt = 400,
					WaitBeforeNextAttemptIfDeviceRespondedError = 400,
					FirstCharToCharTimeout = 600,
					ChartToCharTimeout = 200,
					EraseDataMem2ndResponseFirstCharToCharTimeout = 22000,
					EraseDataMem2ndResponseChartToCharTimeout = 200,
				}
			},

			//
			// WiFi
			//
			{ PhysicalLayerEnum.WiFi, new RSLoggerProtocolConfiguration()
				{
					ResetCommFromAttempt = 3,
					NumOfAttempts = 3,
					WaitBeforeNextAttempt = 400,
					WaitBeforeNextAttemptIfDeviceRespondedError = 0,
					FirstCharToCharTimeout = 400,
					ChartToCharTimeout = 200,
					EraseDataMem2ndResponseFirstCharToCharTimeout = 21000,
					EraseDataMem2ndResponseChartToCharTimeout = 50,
				}
			},
		};

		// Commeter configuration
		private Dictionary<PhysicalLayerEnum, CommeterProtocolConfiguration> commeterProtocolConfigurations = new Dictionary<PhysicalLayerEnum, CommeterProtocolConfiguration>()
		{
			//
			// USB
			//
			{ PhysicalLayerEnum.Usb, new CommeterProtocolConfiguration()
				{
					ResetCommFromAttempt = 3,
					NumOfAttempts = 3,
					WaitBeforeNextAttempt = 200,
					WaitBeforeNextAttemptIfDeviceRespondedError = 0,
					FirstCharToCharTimeout = 500,
					ChartToCharTimeout = 50,
					EraseDataMem2ndResponseFirstCharToCharTimeout = 18000,
					EraseDataMem2ndResponseChartToCharTimeout = 50,
				}
			},
			//
			// RS485
			//
			{ PhysicalLayerEnum.RS485, new CommeterProtocolConfiguration()
				{
					ResetCommFromAttempt = 3,
					NumOfAttempts = 3,
					WaitBeforeNextAttempt = 200,
					WaitBeforeNextAttemptIfDeviceRespondedError = 0,
					FirstCharToCharTimeout = 500,
					ChartToCharTimeout = 50,
					EraseDataMem2ndResponseFirstCharToCharTimeout = 18000,
					EraseDataMem2ndResponseChartToCharTimeout = 50,
				}
			},
			//
			// TCP
			//
			{ PhysicalLayerEnum.Tcp, new CommeterProtocolConfiguration()
				{
					ResetCommFromAttempt = 3,
					NumOfAttempts = 3,
					WaitBeforeNextAttempt = 200,
					WaitBeforeNextAttemptIfDeviceRespondedError = 0,
					FirstCharToCharTimeout = 500,
					ChartToCharTimeout = 50,
					EraseDataMem2ndResponseFirstCharToCharTimeout = 18000,
					EraseDataMem2ndResponseChartToCharTimeout = 50,
				}
			},
		};

		// XPort configuration
		private Dictionary<PhysicalLayerEnum, XPortFlashProtocolConfiguration> xPortFlashProtocolConfiguration = new Dictionary<PhysicalLayerEnum, XPortFlashProtocolConfiguration>()
		{
			//
			// USB
			//
			{ PhysicalLayerEnum.Usb, new XPortFlashProtocolConfiguration()
				{
					FirstCharToCharTimeout = 3000,
					ChartToCharTimeout = 50,
					NumOfAttempts = 1,
				}
			},
			//
			// Ethernet
			//
			{ PhysicalLayerEnum.Ethernet, new XPortFlashProtocolConfiguration()
				{
					FirstCharToCharTimeout = 3000,
					ChartToCharTimeout = 50,
					NumOfAttempts = 1,
				}
			},
		};

		// WebSensor2 configuration
		private Dictionary<PhysicalLayerEnum, BeltevoProtocolWithPNConfiguration> webSensor2ProtocolConfiguration = new Dictionary<PhysicalLayerEnum, BeltevoProtocolWithPNConfiguration>()
		{
			//
			// USB NO RESPONSE
			//
			{ PhysicalLayerEnum.Usb, new BeltevoProtocolWithPNConfiguration()
				{
					TimeoutFrameDetect = 2000,
					FrameDetectMaxIllegalChars = 30,
					TimeoutCharToChar = 400,
					NumOfIgnoredUnexpectedResponses = 5,
					NumOfAttempts = 3,
					WaitBeforeNextAttempt = 100,
					WaitBeforeNextAttemptIfDeviceRespondedError = 50
				}
			},
			//
			// RS485 NO RESPONSE
			//
			{ PhysicalLayerEnum.RS485, new BeltevoProtocolWithPNConfiguration()
				{
					TimeoutFrameDetect = 2000,
					FrameDetectMaxIllegalChars = 30,
					TimeoutCharToChar = 400,
					NumOfIgnoredUnexpectedResponses = 5,
					NumOfAttempts = 3,
					WaitBeforeNextAttempt = 100,
					WaitBeforeNextAttemptIfDeviceRespondedError = 50
				}
			},
		};

		/// <summary>
		/// Returns the static dictionary itself, not a copy, so an entry added, removed or replaced
		/// through this property is seen by every later caller. Indexing it with a layer that has
		/// no entry throws KeyNotFoundException.
		/// </summary>
		public Dictionary<PhysicalLayerEnum, PhysicalLayerTimeouts> PhysicalLayerTimeouts
		{
			get { return physicalLayerTimeouts; }
		}

		/// <summary>
		/// With no access modifier this constructor is private, so Instance is the only way to get
		/// an object and all callers see the same tables. The field initializers run before this
		/// empty body.
		/// </summary>
		CommunicationConf()
		{
		}

		// Only one instance of the class is maintained
		private static volatile CommunicationConf instance = null;

		/// <summary>
		/// Returns an instance of the class. If class object does not exist, it is created.
		/// </summary>
		public static CommunicationConf Instance
		{
			// Creates the instance lazily with double-checked locking: the first caller pays for
			// building every protocol table, and later callers get the same object without taking
			// the lock.
			get
			{
				// Fast path once the instance is set. The instance field is volatile, so a thread
				// that reads a non-null reference also sees the fully constructed object.
				if (instance == null)
				{
					// Two threads can both see null above; the lock lets only one of them into the
					// creation step at a time.
					lock (oLock)
					{
						// Checked again because a thread that waited on the lock may find the
						// instance already created by the other thread; without this check a
						// second object would be built and would replace the first.
						if (instance == null)
						{
							// Constructing runs every instance-field initializer, so a duplicate
							// key in any per-protocol table throws here, on the first access to
							// Instance.
							instance = new CommunicationConf();
						}
					}
				}

				// Never null here: the reference was either non-null at the first check or was set
				// under the lock by this call or another.
				return instance;
			}
		}

		/// <summary>
		/// Resolves a request to the settings of its protocol, checking first that the request's
		/// runtime type matches protocolType. Only the multilogger route reads anything from the
		/// request, its CmdGroup. For every other protocol the request is only type-checked, and
		/// the result depends on physicalLayer alone. Example: Multilogger, layer Tcp and a
		/// MultiloggerProtocolRequest whose CmdGroup is EraseDataMemory give the entry with
		/// NumOfAttempts 4 and WaitBeforeNextAttempt 200.
		/// </summary>
		public ProtocolConfigration GetProtocolConfiguration(ProtocolTypesEnum protocolType, PhysicalLayerEnum physicalLayer, Request request)
		{
			// A null request throws ArgumentNullException before protocolType is examined, even
			// for protocols whose route only type-checks the request.
			if (request == null)
			{
				throw new ArgumentNullException();
			}

			// Each case pairs one protocol value with exactly one request type. A mismatch throws
			// InvalidOperationException rather than returning settings meant for another protocol.
			// A protocol value with no case reaches default and throws NotImplementedException, so
			// supporting a new protocol needs a case here, a getter and its table.
			switch (protocolType)
			{
				case ProtocolTypesEnum.Multilogger:
					if (!(request is Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.MultiloggerProtocol.MultiloggerProtocolRequest))
					{
						throw new InvalidOperationException("When protocol is multilogger, then request must be of type MultiloggerProtocolRequest");
					}
					// The cast cannot fail because the type test above passed. CmdGroup selects
					// the row within the layer, so the same layer can yield different timeouts for
					// different command groups.
					return GetMultiloggerProtocolConfiguration(physicalLayer, ((Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.MultiloggerProtocol.MultiloggerProtocolRequest)request).CmdGroup);
				case ProtocolTypesEnum.RSLogger:
					if (!(request is Melvitia.CommunicationLibrary.Protocols.RSLoggerProtocol.RSLoggerProtocolRequest))
					{
						throw new InvalidOperationException("When protocol is RSLogger, then request must be of type RSLoggerProtocolRequest");
					}
					return GetRSLoggerProtocolConfiguration(physicalLayer);
				case ProtocolTypesEnum.Commeter:
					if (!(request is Melvitia.CommunicationLibrary.Protocols.CommeterProtocol.CommeterProtocolRequest))
					{
						throw new InvalidOperationException("When protocol is Commeter, then request must be of type CommeterProtocolRequest");
					}
					return GetCommeterProtocolConfiguration(physicalLayer);
				case ProtocolTypesEnum.XPortFlash:
					if (!(request is Melvitia.CommunicationLibrary.Protocols.XportFlashProtocol.XPortFlashProtocolRequest))
					{
						throw new InvalidOperationException("When protocol is XPortFlashProtocol, then request must be of type XPortFlashProtocolRequest");
					}
					return GetXPortFlashProtocolConfiguration(physicalLayer);
				case ProtocolTypesEnum.ULogger:
					if (!(request is Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.ULoggerProtocol.ULoggerProtocolRequest))
					{
						throw new InvalidOperationException("When protocol is ULogger, then request must be of type ULoggerProtocolRequest");
					}
					return GetULoggerProtocolConfiguration(physicalLayer);
				case ProtocolTypesEnum.MspBootloader:
					if (!(request is Melvitia.CommunicationLibrary.Protocols.MspBootloaderProtocol.MspBootloaderProtocolRequest))
					{
						throw new InvalidOperationException("When protocol is MspBootloader, then request must be of type MspBootloaderRequest");
					}
					return GetMspBootloaderProtocolConfiguration(physicalLayer);
				case ProtocolTypesEnum.SgxSensor:
					if (!(request is Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.SgxSensorProtocol.SgxSensorProtocolRequest))
					{
						throw new InvalidOperationException("When protocol is SgxSensor, then request must be of type SgxSensorrProtocolRequest");
					}
					return GetSgxSensorProtocolConfiguration(physicalLayer);
				case ProtocolTypesEnum.LoraSensor:
					if (!(request is Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.LoraSensorProtocol.LoraSensorProtocolRequest))
					{
						throw new InvalidOperationException("When protocol is LoraSensor, then request must be of type LoraSensorrProtocolRequest");
					}
					return GetLoraSensorProtocolConfiguration(physicalLayer);
				case ProtocolTypesEnum.FlashMonitor:
					if (!(request is Melvitia.CommunicationLibrary.Protocols.FlashMonitorProtocol.FlashMonitorProtocolRequest))
					{
						throw new InvalidOperationException("When protocol is FlashMonitor, then request must be of type FlashMonitorProtocolRequest");
					}
					return GetFlashMonitorProtocolConfiguration(physicalLayer);
				case ProtocolTypesEnum.WebSensor2:
					if (!(request is Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.WebSensor2Protocol.WebSensor2ProtocolRequest))
					{
						throw new InvalidOperationException("When protocol is WebSensor2, then request must be of type WebSensor2ProtocolRequest");
					}
					return GetWebSensor2ProtocolConfiguration(physicalLayer);
				default:
					throw new NotImplementedException(string.Format("GetProtocolConfiguration() is not implemented for parameter protocolType value ({0}).", protocolType));
			}
		}

		/// <summary>
		/// Builds a new Tuple key; Tuple compares by its items, not by reference, so it matches the
		/// stored entry with equal layer and command group. The table covers Usb, RS485, WiFi and
		/// Tcp, each with Standard, StandardWriteCO2, EraseDataMemory and
		/// QuickEraseWholeDataMemory; Ir, Ethernet or any other command group has no entry.
		/// Example: Usb with StandardWriteCO2 gives TimeoutFrameDetect 4000 and NumOfAttempts 1,
		/// while Usb with Standard gives 2000 and 3.
		/// </summary>
		public ProtocolConfigration GetMultiloggerProtocolConfiguration(PhysicalLayerEnum physicalLayer, MultiloggerProtocolCmdGroupEnum cmdGroup)
		{
			Tuple<PhysicalLayerEnum, MultiloggerProtocolCmdGroupEnum> key = new Tuple<PhysicalLayerEnum, MultiloggerProtocolCmdGroupEnum>(physicalLayer, cmdGroup);
			// A missing pair throws InvalidOperationException instead of the indexer's
			// KeyNotFoundException. The message names only the physical layer, also when it is the
			// command group that has no entry.
			if (!multiloggerProtocolConfigurations.ContainsKey(key))
			{
				throw new InvalidOperationException(string.Format("Multilogger does not support physical layer {0}.", physicalLayer));
			}

			return multiloggerProtocolConfigurations[key];
		}

		/// <summary>
		/// Supported layers are Usb, RS485, Tcp and WiFi. The first three share identical values:
		/// NumOfAttempts 7, WaitBeforeNextAttempt 400 and ResetCommFromAttempt 4. WiFi has
		/// NumOfAttempts 3, ResetCommFromAttempt 3 and a
		/// WaitBeforeNextAttemptIfDeviceRespondedError of 0. Each entry also has separate
		/// erase-data-memory second-response timeouts:
		/// EraseDataMem2ndResponseFirstCharToCharTimeout is 22000 for the first three and 21000 for
		/// WiFi.
		/// </summary>
		public ProtocolConfigration GetRSLoggerProtocolConfiguration(PhysicalLayerEnum physicalLayer)
		{
			if (!rsLoggerProtocolConfigurations.ContainsKey(physicalLayer))
			{
				throw new InvalidOperationException(string.Format("RS Logger does not support physical layer {0}.", physicalLayer));
			}

			return rsLoggerProtocolConfigurations[physicalLayer];
		}

		/// <summary>
		/// Only Usb, RS485 and Tcp have entries, all identical: NumOfAttempts 3,
		/// WaitBeforeNextAttempt 200, ResetCommFromAttempt 3 and
		/// EraseDataMem2ndResponseFirstCharToCharTimeout 18000. WiFi, Ir and Ethernet throw.
		/// </summary>
		public ProtocolConfigration GetCommeterProtocolConfiguration(PhysicalLayerEnum physicalLayer)
		{
			if (!commeterProtocolConfigurations.ContainsKey(physicalLayer))
			{
				throw new InvalidOperationException(string.Format("Commeter does not support physical layer {0}.", physicalLayer));
			}

			return commeterProtocolConfigurations[physicalLayer];
		}

		/// <summary>
		/// Only Usb and Ethernet have entries, both with NumOfAttempts 1, FirstCharToCharTimeout
		/// 3000 and ChartToCharTimeout 50. This is the only protocol table with an Ethernet entry.
		/// </summary>
		public ProtocolConfigration GetXPortFlashProtocolConfiguration(PhysicalLayerEnum physicalLayer)
		{
			if (!xPortFlashProtocolConfiguration.ContainsKey(physicalLayer))
			{
				throw new InvalidOperationException(string.Format("XPort does not support physical layer {0}.", physicalLayer));
			}

			return xPortFlashProtocolConfiguration[physicalLayer];
		}

		/// <summary>
		/// Entries exist for Usb and Ir with identical values: TimeoutFrameDetect 2000,
		/// TimeoutCharToChar 400, NumOfAttempts 3, WaitBeforeNextAttempt 100 and
		/// WaitBeforeNextAttemptIfDeviceRespondedError 50.
		/// </summary>
		public ProtocolConfigration GetULoggerProtocolConfiguration(PhysicalLayerEnum physicalLayer)
		{
			if (!uLoggerProtocolConfiguration.ContainsKey(physicalLayer))
			{
				throw new InvalidOperationException(string.Format("U Logger does not support physical layer {0}.", physicalLayer));
			}

			return uLoggerProtocolConfiguration[physicalLayer];
		}

		/// <summary>
		/// Only Usb and Ir are supported. Usb has NumOfAttempts 1 with both wait values 0, while Ir
		/// has NumOfAttempts 2 with both wait values 1000.
		/// </summary>
		public ProtocolConfigration GetMspBootloaderProtocolConfiguration(PhysicalLayerEnum physicalLayer)
		{
			if (!mspBootLoaderProtocolConfiguration.ContainsKey(physicalLayer))
			{
				throw new InvalidOperationException(string.Format("MspBootloader does not support physical layer {0}.", physicalLayer));
			}

			return mspBootLoaderProtocolConfiguration[physicalLayer];
		}

		/// <summary>
		/// Reads the same wLogger table as GetLoraSensorProtocolConfiguration, so both protocols
		/// support exactly Usb, RS485 and Tcp and get the same entry for a given layer. Editing a
		/// value in that table changes it for both protocols.
		/// </summary>
		public ProtocolConfigration GetSgxSensorProtocolConfiguration(PhysicalLayerEnum physicalLayer)
		{
			if (!wLoggerProtocolConfiguration.ContainsKey(physicalLayer))
			{
				throw new InvalidOperationException(string.Format("SgxSensor does not support physical layer {0}.", physicalLayer));
			}

			return wLoggerProtocolConfiguration[physicalLayer];
		}

		/// <summary>
		/// Shares its table with the SgxSensor getter above; the two getters differ only in the
		/// exception message.
		/// </summary>
		public ProtocolConfigration GetLoraSensorProtocolConfiguration(PhysicalLayerEnum physicalLayer)
		{
			if (!wLoggerProtocolConfiguration.ContainsKey(physicalLayer))
			{
				throw new InvalidOperationException(string.Format("LoraSensor does not support physical layer {0}.", physicalLayer));
			}

			return wLoggerProtocolConfiguration[physicalLayer];
		}

		/// <summary>
		/// Usb, RS485 and Tcp have identical entries: NumOfAttempts 1, FirstCharToCharTimeout 2000
		/// and ChartToCharTimeout 500, the widest gap between characters of any protocol here.
		/// </summary>
		public ProtocolConfigration GetFlashMonitorProtocolConfiguration(PhysicalLayerEnum physicalLayer)
		{
			if (!flashMonitorProtocolConfiguration.ContainsKey(physicalLayer))
			{
				throw new InvalidOperationException(string.Format("FlashMonitor does not support physical layer {0}.", physicalLayer));
			}

			return flashMonitorProtocolConfiguration[physicalLayer];
		}

		/// <summary>
		/// Only Usb and RS485 are supported. The values match the ULogger and wLogger entries, but
		/// this is a separate table, so editing one of them leaves the others unchanged.
		/// </summary>
		public ProtocolConfigration GetWebSensor2ProtocolConfiguration(PhysicalLayerEnum physicalLayer)
		{
			if (!webSensor2ProtocolConfiguration.ContainsKey(physicalLayer))
			{
				throw new InvalidOperationException(string.Format("WebSensor2 does not support physical layer {0}.", physicalLayer));
			}

			return webSensor2ProtocolConfiguration[physicalLayer];
		}
	}
}
