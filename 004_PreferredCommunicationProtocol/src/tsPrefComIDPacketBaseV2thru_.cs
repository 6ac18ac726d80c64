namespace PreferredCommunicationProtocol
{
	/// <summary>
	/// BASE Packet interface for the P506A communication protocol ID Packet.
	/// </summary>
	public interface tsPrefComIDPacketBaseV2thru_ : PacketBase
	{
		/// <summary>
		/// Gets or sets the binary type running currently.
		/// </summary>
		teBinaryTypes RunningBinaryType { get; set; }

		/// <summary>
		/// Gets or sets the firmware hardware ID.
		/// </summary>
		teHardwareIDs AppFirmwareHardwareID { get; set; }

		/// <summary>
		/// Gets or sets the firmware binary type.
		/// </summary>
		teBinaryTypes AppFirmwareBinaryType { get; set; }

		/// <summary>
		/// Gets or sets the firmware major version number.
		/// </summary>
		byte AppFirmwareMajorVer { get; set; }

		/// <summary>
		/// Gets or sets the firmware minor version number.
		/// </summary>
		byte AppFirmwareMinorVer { get; set; }

		/// <summary>
		/// Gets or sets the firmware app model ID for the model currently programmed.
		/// </summary>
		ModelID AppModelID { get; set; }

		/// <summary>
		/// Gets or sets the firmware model major version number.
		/// </summary>
		byte AppModelMajorVersion { get; set; }

		/// <summary>
		/// Gets or sets the firmware model minor version number.
		/// </summary>
		byte AppModelMinorVersion { get; set; }

		/// <summary>
		/// Gets or sets the app item map version.
		/// </summary>
		byte AppModelItemMapVersion { get; set; }

		/// <summary>
		/// Gets or sets the app firmware MRAM map version.
		/// </summary>
		byte AppMRAMMapVersion { get; set; }

		/// <summary>
		/// Gets or sets the bootloaded hardware ID.
		/// </summary>
		teHardwareIDs BootloaderHardwareID { get; set; }

		/// <summary>
		/// Gets or sets the bootloader binary type.
		/// </summary>
		teBinaryTypes BootloaderBinaryType { get; set; }

		/// <summary>
		/// Gets or sets the bootloader major version number.
		/// </summary>
		byte BootloaderFirmwareMajorVer { get; set; }

		/// <summary>
		/// Gets or sets the bootloader minor version number.
		/// </summary>
		byte BootloaderFirmwareMinorVer { get; set; }

		/// <summary>
		/// Gets or sets the bootloader model ID.
		/// </summary>
		teBootloaderModelIDs BootloaderModelID { get; set; }

		/// <summary>
		/// Gets or sets the bootloader model major version number.
		/// </summary>
		byte BootloaderModelMajorVer { get; set; }

		/// <summary>
		/// Gets or sets the bootloader model minor version number.
		/// </summary>
		byte BootloaderModelMinorVer { get; set; }

		/// <summary>
		/// Gets or sets the 24 byte ASCII model ID string.
		/// </summary>
		byte[] ModelIDString { get; set; }
	}
}
