namespace Melvitia.CommunicationLibraryCommon.PhysicalLayer
{
    /// <summary>
    /// Media that the configuration tables (CommunicationConf) are keyed by; a ConnectionIdent
    /// reports its medium in ConnectionIdent.PhysicalLayer.
    /// </summary>
    public enum PhysicalLayerEnum
    {
        /// <summary>
        /// 0 is the value of an unset field or default(PhysicalLayerEnum); it names no medium.
        /// </summary>
        None = 0,
        RS485,
        WiFi,
        Ethernet,
        Tcp,
        Ir,
        Usb
    }
}
