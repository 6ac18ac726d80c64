using System.ComponentModel;

namespace PreferredCommunicationProtocol
{
	/// <summary>
	/// Enumeration of valid bootloader model IDs.
	/// </summary>
	public enum teBootloaderModelIDs : byte
	{
		/// <summary>
		/// Model invalid.
		/// </summary>
		[Description("Invalid")]
		eBootloaderModelIDInvalid = 0,

		/// <summary>
		/// Model is the 32k bootloader.
		/// </summary>
		[Description("32K")]
		eBootloaderModelIDBootloader32K,

		/// <summary>
		/// Model is the 64k bootloader.
		/// </summary>
		[Description("64K")]
		eBootloaderModelIDBootloader64K
	}
}
