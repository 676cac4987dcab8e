/*
 * Request and response types for LoraSensor operations. Nearly all of them derive from the generic
 * Sensor* classes and add nothing of their own, so their fields and parsing come from those bases.
 * Their constructors only pass their arguments on to the base constructors. The one field of their
 * own is Mode, which picks one of four service modes.
 */
namespace Melvitia.CommService.Common.OperationThreads.LoraSensor
{
    /// <summary>
    /// Declaration order gives ZeroLevelMeasuring 0 through MasterResetLaserIsTurnedOff 3.
    /// </summary>
    public enum LoraSensorEnterServiceModeEnum
    {
        ZeroLevelMeasuring,
        LevelMeasuring,
        DigitalAndAnalogueOutput,
        MasterResetLaserIsTurnedOff
    }

    public class LoraSensorPingResponseData : SensorPingResponseData
    {
        public LoraSensorPingResponseData(byte[] data)
            : base(data)
        {
        }
    }

    public class LoraSensorReadConfRequestData : SensorReadConfRequestData
    {
    }

    public class LoraSensorReadConfResponseData : SensorReadConfResponseData
    {
        public LoraSensorReadConfResponseData(byte nConf, byte[] data, byte[] application)
            : base(nConf, data, application)
        {
        }
    }

    public class LoraSensorEnterServiceModeRequestData : OpRequestData
    {
        /// <summary>
        /// When left unset, Mode is ZeroLevelMeasuring, the value 0.
        /// </summary>
        public LoraSensorEnterServiceModeEnum Mode { get; set; }
    }

    public class LoraSensorServiceReadRequestData : SensorServiceReadRequestData
    {
    }

    public class LoraSensorServiceReadResponseData : SensorServiceReadResponseData
    {
    }

    public class LoraSensorServiceWriteRequestData : SensorServiceWriteRequestData
    {
    }

    public class LoraSensorWriteConfRequestData : SensorWriteConfRequestData
    {
    }

    /// <summary>
    /// Answer to ReadCurrentMeasuredData (30 bytes), kept as read.
    /// </summary>
    public class LoraSensorReadCurrentMeasuredDataResponseData : SensorRawResponseData
    {
        /// <summary>
        /// The data is passed to the base unchanged; no length check is made here.
        /// </summary>
        public LoraSensorReadCurrentMeasuredDataResponseData(byte[] data)
            : base(data)
        {
        }
    }

    /// <summary>
    /// Answer to ReadRawData (24 bytes), kept as read.
    /// </summary>
    public class LoraSensorReadRawDataResponseData : SensorRawResponseData
    {
        public LoraSensorReadRawDataResponseData(byte[] data)
            : base(data)
        {
        }
    }
}
