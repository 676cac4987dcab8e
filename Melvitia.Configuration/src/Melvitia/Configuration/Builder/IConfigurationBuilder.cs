using Melvitia.Configuration.Types;

namespace Melvitia.Configuration.Builder
{
	/// <summary> Interface with methods for coding and decoding configurations and error result summary. Not used in this time. </summary>
	interface IConfigurationBuilder
	{
		/// <summary>
		/// Declared without an access modifier, so it is visible only inside this assembly.
		/// </summary>
		void Encode (Melvitia.Configuration.Types.Configuration aInput, byte[] aOutput);
		void Decode (byte[] aInput, Melvitia.Configuration.Types.Configuration aOutput);
	}
}
