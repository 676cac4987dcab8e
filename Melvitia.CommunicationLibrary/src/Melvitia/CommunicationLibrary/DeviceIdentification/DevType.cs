using System;

namespace Melvitia.CommunicationLibrary.DeviceIdentification
{
    /// <summary>
    /// Device type (device family). IntfManager picks the operation threads by it.
    /// </summary>
    public enum DevType
    {
        /// <summary>
        /// Members without explicit values number on from 0 in declaration order, so inserting one
        /// shifts every later value and the aliases below.
        /// </summary>
        DeviceUnknown = 0,
        DeviceMultilogger,
        DeviceRS485Logger,
        DeviceCommeter,
        DeviceXPort,
        DeviceULogger,
        DeviceMspBootloader,
        DeviceSgxSensor,
        DeviceLoraSensor,
        DeviceFlashMonitor,
        DeviceWS2,

        // Devices of other products named by the tables in Operations.cs
        IDBoxAndDevice,
        CanFly,
        EscortE4,
        CommLibrary,
        BootLoader2,
        BootLoader3,
        BootLoader4,
        HTLModule,
        ExtHTLModule,
        ADAM4150,
        SK99,

        // Old spellings (AutodetectPing)
        [Obsolete("Use DeviceMultilogger")]
        MULTILOGGER = DeviceMultilogger,
        [Obsolete("Use DeviceRS485Logger")]
        RSLOGGER = DeviceRS485Logger,
        [Obsolete("Use DeviceCommeter")]
        COMMETER = DeviceCommeter,
        [Obsolete("Use DeviceSgxSensor")]
        SGXSENSOR = DeviceSgxSensor,
        [Obsolete("Use DeviceLoraSensor")]
        LORASENSOR = DeviceLoraSensor
    }
}
