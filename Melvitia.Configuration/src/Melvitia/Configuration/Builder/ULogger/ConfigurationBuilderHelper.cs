using Melvitia.Types;
using Melvitia.Configuration.Builder;
using Melvitia.Configuration.Types;
using Melvitia.Configuration.Types.ULogger;
using System;

namespace Melvitia.Configuration.Builder.ULogger
{
    /// <summary>
    /// Helps with decoding configuration bytes from file and hide details which configuratino type is it. This class decodes specific configuration inside which have to be initiailzed in advance
    /// </summary>
    public static class ConfigurationBuilderHelper
    {
        /// <summary>
        /// Decoding always starts at offset 0 of data; failure throws rather than returning a
        /// partial configuration.
        /// </summary>
        public static ConfigurationULogger DecodeConf(FirmwareMelvitiaType fw, Byte[] data)
        {
            var conf = new ConfigurationULogger();
            // No log handler is attached, so decode log messages are dropped.
            var configDec = new ConfigurationBuilderULogger(null, ConfigurationBuilderULogger.ConfId_WhoEncodedEnum.MelvitiaVision);

            ConfigurationBuilderError outError;
            if (false == configDec.Decode(data, 0, conf, fw, out outError))
            {
                throw new Exception(string.Format("Decode configuration failed: {0}", outError));
            }

            return conf;
        }
    }
}
