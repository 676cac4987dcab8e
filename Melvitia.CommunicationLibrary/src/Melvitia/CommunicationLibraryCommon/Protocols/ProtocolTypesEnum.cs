namespace Melvitia.CommunicationLibraryCommon.Protocols
{
    /// <summary>
    /// Protocol of a device. Controller names the Beltevo family with the prefix Beltevo_, CommunicationConf
    /// names it without; the service logic uses the upper case names. All spellings of one protocol share the value.
    /// </summary>
    public enum ProtocolTypesEnum
    {
        Unknown = 0,

        /// <summary>
        /// Every spelling parses to the same value. ToString of a shared value may return any of
        /// its names, so compare values, not names.
        /// </summary>
        Beltevo_Multilogger = 1,
        Multilogger = Beltevo_Multilogger,
        MULTILOGGER = Beltevo_Multilogger,

        RSLogger = 2,
        RS_LOGGER = RSLogger,

        Commeter = 3,
        COMMETER = Commeter,

        XPortFlash = 4,

        Beltevo_ULogger = 5,
        ULogger = Beltevo_ULogger,

        MspBootloader = 6,

        Beltevo_SGXSensor = 7,
        SgxSensor = Beltevo_SGXSensor,
        UNKNOWN_SGX_SENSOR = Beltevo_SGXSensor,

        Beltevo_LoraSensor = 8,
        LoraSensor = Beltevo_LoraSensor,
        LORA_SENSOR = Beltevo_LoraSensor,

        FlashMonitor = 9,

        Beltevo_WebSensor2 = 10,
        WebSensor2 = Beltevo_WebSensor2
    }
}
