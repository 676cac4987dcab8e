/*
 * Describes a device to be reached. DeviceIdent pairs a device type with a connection ident, and
 * its constructor fills ProtocolType from the type through a fixed switch; callers may override
 * ProtocolType later. The SerialDeviceIdent subclasses start with no connection and keep only a
 * default baud rate. From that rate they hand out a serial-port ident with no port name. Each
 * concrete subclass fixes its own type and rate.
 */
using Melvitia.CommunicationLibraryCommon.Protocols;

namespace Melvitia.CommunicationLibrary.DeviceIdentification
{
    /// <summary>
    /// Identification of a device: its type, the connection it is reached through, the protocol it speaks
    /// (derived from the type, may be set) and its serial number when known.
    /// </summary>
    public class DeviceIdent
    {
        public DeviceIdent(DevType devType, ConnectionIdent connIdent)
        {
            DevType = devType;
            ConnIdent = connIdent;
            // ProtocolType is derived once, here. DevType has a private setter, so only a direct
            // write to ProtocolType can make the two disagree.
            ProtocolType = ProtocolTypeOf(devType);
        }

        public DevType DevType { get; private set; }

        public ConnectionIdent ConnIdent { get; set; }

        public ProtocolTypesEnum ProtocolType { get; set; }

        public int? SerialNumber { get; set; }

        public override string ToString()
        {
            // A missing serial number prints as unknown and a null connection as NULL, so the
            // description can be built before the device is fully known.
            return string.Format("DevType: {0}, ProtocolType: {1}, SerialNumber: {2}, Connection: {3}", DevType, ProtocolType,
                SerialNumber.HasValue ? SerialNumber.Value.ToString() : "unknown", ConnIdent != null ? ConnIdent.IntfToString() : "NULL");
        }

        /// <summary>
        /// Maps each of the ten device-family members to its protocol. DeviceUnknown, the other
        /// product types and any unlisted value fall to Unknown. The obsolete aliases share values,
        /// so RSLOGGER maps to RSLogger as well.
        /// </summary>
        private static ProtocolTypesEnum ProtocolTypeOf(DevType devType)
        {
            switch (devType)
            {
                case DevType.DeviceMultilogger:
                    return ProtocolTypesEnum.Beltevo_Multilogger;
                case DevType.DeviceRS485Logger:
                    return ProtocolTypesEnum.RSLogger;
                case DevType.DeviceCommeter:
                    return ProtocolTypesEnum.Commeter;
                case DevType.DeviceXPort:
                    return ProtocolTypesEnum.XPortFlash;
                case DevType.DeviceULogger:
                    return ProtocolTypesEnum.Beltevo_ULogger;
                case DevType.DeviceMspBootloader:
                    return ProtocolTypesEnum.MspBootloader;
                case DevType.DeviceSgxSensor:
                    return ProtocolTypesEnum.Beltevo_SGXSensor;
                case DevType.DeviceLoraSensor:
                    return ProtocolTypesEnum.Beltevo_LoraSensor;
                case DevType.DeviceFlashMonitor:
                    return ProtocolTypesEnum.FlashMonitor;
                case DevType.DeviceWS2:
                    return ProtocolTypesEnum.Beltevo_WebSensor2;
                default:
                    return ProtocolTypesEnum.Unknown;
            }
        }
    }

    /// <summary>
    /// Base of the idents of devices that AutodetectPing tries; holds the device's default serial settings.
    /// </summary>
    public abstract class SerialDeviceIdent : DeviceIdent
    {
        private readonly int defaultBaudrate;

        protected SerialDeviceIdent(DevType devType, int defaultBaudrate)
            : base(devType, null)
        {
            this.defaultBaudrate = defaultBaudrate;
        }

        /// <summary>
        /// Serial port settings the device uses by default (port name not set).
        /// </summary>
        public ConnectionIdentSerialPort GetDefaultConnectionIdentSerialPort
        {
            // Builds a new instance on each read, so a caller can set the port name on it without
            // changing what other callers get.
            get { return new ConnectionIdentSerialPort(null, defaultBaudrate); }
        }
    }

    public class RSLoggerIdent : SerialDeviceIdent
    {
        /// <summary>
        /// 9600 baud by default; the Multilogger uses 115200, and the SGX and LoRa sensors use
        /// 19200.
        /// </summary>
        public RSLoggerIdent() : base(DevType.DeviceRS485Logger, 9600) { }
    }

    public class MultiLoggerIdent : SerialDeviceIdent
    {
        public MultiLoggerIdent() : base(DevType.DeviceMultilogger, 115200) { }
    }

    public class CommeterIdent : SerialDeviceIdent
    {
        public CommeterIdent() : base(DevType.DeviceCommeter, 9600) { }
    }

    public class SgxSensorIdent : SerialDeviceIdent
    {
        public SgxSensorIdent() : base(DevType.DeviceSgxSensor, 19200) { }
    }

    public class LoraSensorIdent : SerialDeviceIdent
    {
        public LoraSensorIdent() : base(DevType.DeviceLoraSensor, 19200) { }
    }
}
