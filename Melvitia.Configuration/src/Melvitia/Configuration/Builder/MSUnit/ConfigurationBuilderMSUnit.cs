/*
 * Provides the MSUnit Decode overloads, which hand back a fresh ConfigurationBuilderMSUnitError
 * through the out parameter.
 */
using Melvitia.Configuration.Builder.Resources;
using Melvitia.Configuration.Types;
using Melvitia.ServiceUtils;
using Melvitia.ServiceUtils.EventHandlers;
using Melvitia.Types;
using Melvitia.Utils.ConvertUtils;
using System;

namespace Melvitia.Configuration.Builder.MSUnit
{
    /// <summary> Configuration builder for MSUnit. Inherits <see cref="ConfigurationBuilder"/>. </summary>
    public class ConfigurationBuilderMSUnit : ConfigurationBuilder
    {
        public bool Decode(byte[] aInput, int aIndex, Melvitia.Configuration.Types.Configuration aOutput, out ConfigurationBuilderMSUnitError aErrorSummary)
        {
            // The short overload passes default DateTime values for both the device time and the
            // related system time.
            return Decode(aInput, aIndex, aOutput, new DateTime(), new DateTime(), out aErrorSummary);
        }

        public bool Decode(byte[] aInput, int aIndex, Melvitia.Configuration.Types.Configuration aOutput, DateTime aDeviceTime, DateTime aRelatedSystemTimee, out ConfigurationBuilderMSUnitError aErrorSummary)
        {
            aErrorSummary = new ConfigurationBuilderMSUnitError();

            return true;
        }

        /// <summary>
        /// No log handler is given to the base class.
        /// </summary>
        public ConfigurationBuilderMSUnit() : base(null) { }
    }
}
