using System.Collections.Generic;

namespace Melvitia.Configuration.Builder.RSLogger
{
    /// <summary>
    /// RSLogger-es konfiguráció generálásakori hibák
    /// </summary>
    public class ConfigurationBuilderRSLoggerError : ConfigurationBuilderError
    {
        /// <summary>
        /// Hibakódok
        /// </summary>
        public HashSet<ConfigurationBuilderRSLoggerErrorEnum> Errors { get; private set; }

        /// <summary>
        /// Hiba van
        /// </summary>
        public override bool IsError { get { return Errors.Count > 0; } }

        /// <summary>
        /// Konstruktor
        /// </summary>
        public ConfigurationBuilderRSLoggerError() : base()
        {
            Errors = new HashSet<ConfigurationBuilderRSLoggerErrorEnum>();
        }

        /// <summary>
        /// Hiba hozzáadása
        /// </summary>
        /// <param name="error">Hibakód</param>
        public void AddError(ConfigurationBuilderRSLoggerErrorEnum error)
        {
            // Adding a code that is already present leaves the set unchanged, so each code is
            // counted once.
            Errors.Add(error);
        }

        /// <summary>
        /// Hibaüzenetek szöveggé konvertálása.
        /// </summary>
        /// <returns>Hibaüzenetek szöveggé konvertálva</returns>
        public override string ToString()
        {
            string result = "";

            // HashSet does not define an enumeration order, so codes may not appear in the order
            // they were added.
            foreach (ConfigurationBuilderRSLoggerErrorEnum err in Errors)
            {
                result = result + err.ToString() + ", ";
            }

            // Strips the trailing ", " added after the last code, so two codes A and B give "A,
            // B". An empty set gives "", and any non-empty result is at least two characters long.
            if (result.Length > 1)
                result = result.Substring(0, result.Length - 2);

            return result;
        }
    }
}
