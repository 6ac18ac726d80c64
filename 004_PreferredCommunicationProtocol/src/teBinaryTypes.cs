using System.ComponentModel;

namespace PreferredCommunicationProtocol
{
	/// <summary>
	/// Enumeration of valid binary types.
	/// </summary>
	public enum teBinaryTypes : byte
	{
		/// <summary>
		/// Binary type invalid.
		/// </summary>
		[Description("Invalid")]
		eBinaryTypeInvalid = 0,

		/// <summary>
		/// Binary running is the Bootloader.
		/// </summary>
		[Description("Bootloader")]
		eBinaryTypeBootloader,

		/// <summary>
		/// Binary running is the Firmware.
		/// </summary>
		[Description("Firmware")]
		eBinaryTypeFirmwareAppCode,

		/// <summary>
		/// Binary running is the Demo Firmware.
		/// </summary>
		[Description("Demo Firmware")]
		eBinaryTypeDemoFirmwareAppCode,
	}
}
