using System.ComponentModel;

namespace PreferredCommunicationProtocol
{
	/// <summary>
	/// Enumeration of valid firmware and bootloader hardware IDs.
	/// </summary>
	public enum teHardwareIDs : byte
	{
		/// <summary>
		/// Invalid ID
		/// </summary>
		[Description("Invalid")]
		eHardwareIDInvalid = 0,

		/// <summary>
		/// Part number: 190872-1M - 1M
		/// </summary>
		[Description("1M")]
		eHardwareID190872_1M,

		/// <summary>
		/// Part number: 190875 - 512K NVSRAM Interface
		/// </summary>
		eHardwareID190875,

		/// <summary>
		/// Part number: 190872-512K - 512K
		/// </summary>
		[Description("512K")]
		eHardwareID190872_512K,

		/// <summary>
		/// Part number: 190874 - 512 External SPI NVSRAM Interface
		/// </summary>
		eHardwareID190874,
	}
}
