/*
 * Concrete SgxSensor request and response types that mostly reuse the shared sensor bases
 * unchanged. Decoding of the ping answer happens in the SensorPingResponseData constructor, while
 * the configuration and measurement answers keep their byte arrays as given.
 */
namespace Melvitia.CommService.Common.OperationThreads.SgxSensor
{
    public enum SgxSensorEnterServiceModeEnum
    {
        BothActsOff,
        ActForwardOn,
        ActTurnedOnInBackAndForthDirections,
        ActAtFullPowerOnInBackAndForthDirections
    }

    public class SgxSensorPingResponseData : SensorPingResponseData
    {
        /// <summary>
        /// The answer goes to the base unchanged; bytes 0-17 are indexed directly, so a shorter
        /// answer throws, while an 18-byte answer yields BattP and CustId of 0 through ByteAt.
        /// </summary>
        public SgxSensorPingResponseData(byte[] data)
            : base(data)
        {
        }
    }

    public class SgxSensorReadConfRequestData : SensorReadConfRequestData
    {
    }

    public class SgxSensorReadConfResponseData : SensorReadConfResponseData
    {
        /// <summary>
        /// The base stores data and application by reference, without copying or checking length.
        /// </summary>
        public SgxSensorReadConfResponseData(byte nConf, byte[] data, byte[] application)
            : base(nConf, data, application)
        {
        }
    }

    public class SgxSensorEnterServiceModeRequestData : OpRequestData
    {
        /// <summary>
        /// Left unset, this is BothActsOff, the enum's zero value.
        /// </summary>
        public SgxSensorEnterServiceModeEnum Mode { get; set; }
    }

    public class SgxSensorServiceReadRequestData : SensorServiceReadRequestData
    {
    }

    public class SgxSensorServiceReadResponseData : SensorServiceReadResponseData
    {
    }

    public class SgxSensorServiceWriteRequestData : SensorServiceWriteRequestData
    {
    }

    public class SgxSensorWriteConfRequestData : SensorWriteConfRequestData
    {
    }

    /// <summary>
    /// Answer to command 0x11 (30 bytes), kept as read.
    /// </summary>
    public class SgxSensorReadCurrentMeasuredDataResponseData : SensorRawResponseData
    {
        /// <summary>
        /// No length is checked here; the base keeps the array as passed.
        /// </summary>
        public SgxSensorReadCurrentMeasuredDataResponseData(byte[] data)
            : base(data)
        {
        }
    }

    /// <summary>
    /// Answer to command 0x12 (24 bytes), kept as read.
    /// </summary>
    public class SgxSensorReadRawDataResponseData : SensorRawResponseData
    {
        public SgxSensorReadRawDataResponseData(byte[] data)
            : base(data)
        {
        }
    }
}
