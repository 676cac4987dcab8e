/*
 * Holds the decoded fields of a DigiSond probe's EEPROM as plain properties: identity strings, a
 * serial number, a kind byte, and two parallel calibration sets (the active one and its backup),
 * each made of four float coefficients and a probe version byte.
 */
using Melvitia.Types;

namespace Melvitia.Configuration.Types.Sonds
{
    /// <summary>
    /// Content of the 255-byte EEPROM of a DigiSond probe: identity, calibration and its backup copy.
    /// </summary>
    public class DigiSondConfiguration
    {
        public string DevName { get; set; }
        public string ManufSer { get; set; }
        public SerialNumberType SerialNumber { get; private set; }
        public byte Kind { get; set; }

        public float CalibTK { get; set; }
        public float CalibTQ { get; set; }
        public float CalibRHK { get; set; }
        public float CalibRHQ { get; set; }
        public byte ProbeVersion { get; set; }

        public float BackupCalibTK { get; set; }
        public float BackupCalibTQ { get; set; }
        public float BackupCalibRHK { get; set; }
        public float BackupCalibRHQ { get; set; }
        public byte BackupProbeVersion { get; set; }

        /// <summary>
        /// Strings start empty and SerialNumber is created here. Its setter is private, so callers
        /// change it in place rather than replacing it.
        /// </summary>
        public DigiSondConfiguration()
        {
            DevName = string.Empty;
            ManufSer = string.Empty;
            SerialNumber = new SerialNumberType();
        }
    }
}
