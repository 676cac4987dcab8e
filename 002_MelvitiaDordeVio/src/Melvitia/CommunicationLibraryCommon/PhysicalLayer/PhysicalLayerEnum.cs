namespace Melvitia.CommunicationLibraryCommon.PhysicalLayer
{
    /// <summary>
    /// Physical layers. The first group names the drivers (the Communication classes), the second group
    /// names the media that the configuration tables (CommunicationConf) are keyed by; a ConnectionIdent
    /// reports its medium in ConnectionIdent.PhysicalLayer.
    /// </summary>
    public enum PhysicalLayerEnum
    {
        None = 0,

        // Drivers
        FTDI,
        SerialPort,
        TCPIP,
        UDP,
        USBHID,

        // Media
        RS485,
        WiFi,
        Ethernet,
        Tcp,
        Ir,
        Usb
    }
}
