/*
 * Describes how a device is reached. An abstract ident holds the medium, and there are subclasses
 * for a serial port, an FTDI D2XX USB device, UDP, TCP/IP and USB HID. Each subclass supplies an
 * interface key with a kind prefix such as "serial:" or "tcp:", plus a settings string. The base
 * class builds its comparisons, hashing and display text from these two strings and the medium, so
 * a new subclass only has to define both of them consistently. Hashing looks only at the key, so
 * idents that are equal under either comparison always hash alike.
 */
using System;
using System.IO.Ports;

using Melvitia.CommunicationLibraryCommon.PhysicalLayer;

namespace Melvitia.CommunicationLibrary.DeviceIdentification
{
    /// <summary>
    /// Identification of a connection: the interface (port, address ...) with its settings, and the medium
    /// (PhysicalLayer: Usb, RS485, Ir, Tcp, WiFi, Ethernet) by which the protocol configuration is chosen.
    /// Two idents are equal (Equals, EqualsConn) when interface, settings and medium are equal;
    /// they share the interface (EqualsIntf, IntfEqualityComparer) when only the interface is equal.
    /// </summary>
    public abstract class ConnectionIdent : ICloneable
    {
        /// <summary>
        /// The subclasses fix the initial medium: RS485 for a serial port, Usb for FTDI and HID,
        /// Ethernet for UDP and Tcp for TCP/IP. The property stays settable afterwards.
        /// </summary>
        protected ConnectionIdent(PhysicalLayerEnum physicalLayer)
        {
            PhysicalLayer = physicalLayer;
        }

        /// <summary>
        /// Medium that the device is reached through (keys the protocol configuration tables).
        /// </summary>
        public PhysicalLayerEnum PhysicalLayer { get; set; }

        /// <summary>
        /// Identity of the interface only (no settings).
        /// </summary>
        internal abstract string IntfKey { get; }

        /// <summary>
        /// Settings of the connection on the interface.
        /// </summary>
        protected abstract string SettingsToString();

        public object Clone()
        {
            // MemberwiseClone copies every field. The subclasses hold only strings, numbers and
            // enums, so setting a property on the clone leaves the original unchanged.
            return MemberwiseClone();
        }

        public bool EqualsIntf(ConnectionIdent connIdent)
        {
            // A null argument gives false. The type check means idents of different subclasses
            // never share an interface, even if their keys were equal.
            return connIdent != null && connIdent.GetType() == GetType() && connIdent.IntfKey == IntfKey;
        }

        public bool EqualsConn(ConnectionIdent connIdent)
        {
            return Equals(connIdent);
        }

        public override bool Equals(object obj)
        {
            ConnectionIdent connIdent = obj as ConnectionIdent;
            // An object that is not a ConnectionIdent becomes null through "as", which EqualsIntf
            // rejects, so the result is false and no exception is thrown.
            return EqualsIntf(connIdent) && connIdent.PhysicalLayer == PhysicalLayer && connIdent.SettingsToString() == SettingsToString();
        }

        public override int GetHashCode()
        {
            // Equal idents have equal keys, which keeps this hash consistent with Equals. Idents
            // that differ only in baud rate get the same hash and are told apart by Equals.
            return IntfKey.GetHashCode();
        }

        /// <summary>
        /// Describes the interface and its settings.
        /// </summary>
        public string IntfToString()
        {
            // For a serial port COM3 at 9600 baud with default settings, the text is "serial:COM3
            // 9600 8NoneOne (RS485)".
            return string.Format("{0} {1} ({2})", IntfKey, SettingsToString(), PhysicalLayer);
        }

        public override string ToString()
        {
            return IntfToString();
        }
    }

    public class ConnectionIdentSerialPort : ConnectionIdent
    {
        public ConnectionIdentSerialPort(string nameSerialPort, int baudrate)
            : base(PhysicalLayerEnum.RS485)
        {
            NameSerialPort = nameSerialPort;
            Baudrate = baudrate;
            // Defaults to 8 data bits, no parity and one stop bit. Changing any of these changes
            // SettingsToString, so the ident then no longer equals one that was built with the
            // defaults.
            Databits = 8;
            Parity = Parity.None;
            StopBits = StopBits.One;
        }

        public string NameSerialPort { get; set; }

        public int Baudrate { get; set; }

        public int Databits { get; set; }

        public Parity Parity { get; set; }

        public StopBits StopBits { get; set; }

        internal override string IntfKey
        {
            get { return "serial:" + NameSerialPort; }
        }

        protected override string SettingsToString()
        {
            // Data bits, parity and stop bits are joined without separators, for example "9600
            // 8NoneOne".
            return string.Format("{0} {1}{2}{3}", Baudrate, Databits, Parity, StopBits);
        }
    }

    public class ConnectionIdentFtdid2xx : ConnectionIdent
    {
        public ConnectionIdentFtdid2xx(string serialNumber, uint baudrate)
            : base(PhysicalLayerEnum.Usb)
        {
            SerialNumber = serialNumber;
            Baudrate = baudrate;
        }

        public string SerialNumber { get; set; }

        public uint Baudrate { get; set; }

        internal override string IntfKey
        {
            get { return "ftdi:" + SerialNumber; }
        }

        protected override string SettingsToString()
        {
            return Baudrate.ToString();
        }
    }

    public class ConnectionIdentUDP : ConnectionIdent
    {
        public ConnectionIdentUDP(string address, int port)
            : base(PhysicalLayerEnum.Ethernet)
        {
            Address = address;
            Port = port;
        }

        public string Address { get; set; }

        public int Port { get; set; }

        internal override string IntfKey
        {
            get { return string.Format("udp:{0}:{1}", Address, Port); }
        }

        protected override string SettingsToString()
        {
            // UDP has no settings part, so equality rests on address, port and medium alone.
            return string.Empty;
        }
    }

    public class ConnectionIdentTCPIP : ConnectionIdent
    {
        public ConnectionIdentTCPIP(string address, int port)
            : base(PhysicalLayerEnum.Tcp)
        {
            Address = address;
            Port = port;
        }

        public string Address { get; set; }

        public int Port { get; set; }

        internal override string IntfKey
        {
            get { return string.Format("tcp:{0}:{1}", Address, Port); }
        }

        protected override string SettingsToString()
        {
            return string.Empty;
        }
    }

    public class ConnectionIdentUsbHid : ConnectionIdent
    {
        public ConnectionIdentUsbHid(int vendorIdInt, int productIdInt, string serialNumber)
            : base(PhysicalLayerEnum.Usb)
        {
            VendorIdInt = vendorIdInt;
            ProductIdInt = productIdInt;
            SerialNumber = serialNumber;
        }

        public int VendorIdInt { get; set; }

        public int ProductIdInt { get; set; }

        public string SerialNumber { get; set; }

        internal override string IntfKey
        {
            // X4 writes each ID as four uppercase hex digits, so 0x1A2B becomes "1A2B" and the key
            // stays the same for equal IDs.
            get { return string.Format("usbhid:{0:X4}:{1:X4}:{2}", VendorIdInt, ProductIdInt, SerialNumber); }
        }

        protected override string SettingsToString()
        {
            return string.Empty;
        }
    }
}
