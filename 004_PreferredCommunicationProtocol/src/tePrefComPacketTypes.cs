namespace PreferredCommunicationProtocol
{
	/// <summary>
	/// Enumeration of valid packet types.
	/// </summary>
	public enum tePrefComPacketTypes : byte
	{
		/// <summary>
		/// Packet with the protocol the application supports.
		/// </summary>
		ePrefComProtocolVersionPacket,

		/// <summary>
		/// Request packet for ID information.
		/// </summary>
		ePrefComIDRequestPacket,

		/// <summary>
		/// Response packet for ID information.
		/// </summary>
		ePrefComIDResponsePacket,

		/// <summary>
		/// Request to execute the bootloader.
		/// </summary>
		ePrefComBootloaderRequest,

		/// <summary>
		/// Re-boot request packet.
		/// </summary>
		ePrefComReboot,

		/// <summary>
		/// Write application firmware definition packet.
		/// </summary>
		ePrefComWriteAppDef,

		/// <summary>
		/// Erase flash block packet.
		/// </summary>
		ePrefComEraseFlashBlock,

		/// <summary>
		/// Write flash buffer packet.
		/// </summary>
		ePrefComWriteFlashBuf,

		/// <summary>
		/// Erase application firmware packet.
		/// </summary>
		ePrefComEraseApp,

		/// <summary>
		/// Verify application firmware packet.
		/// </summary>
		ePrefComVerifyApp,

		/// <summary>
		/// Write bootloader definition packet.
		/// </summary>
		ePrefComWriteBootloaderDef,

		/// <summary>
		/// Begin bootloader update packet.
		/// </summary>
		ePrefComBeginBootloaderUpdate,

		/// <summary>
		/// End bootloader update packet.
		/// </summary>
		ePrefComEndBootloaderUpdate,

		/// <summary>
		/// Write item packet.
		/// </summary>
		ePrefComWriteItem,

		/// <summary>
		/// Write item response packet.
		/// </summary>
		ePrefComWriteItemResponse,

		/// <summary>
		/// Read item packet.
		/// </summary>
		ePrefComReadItem,

		/// <summary>
		/// Read item response packet.
		/// </summary>
		ePrefComReadItemResponse,

		/// <summary>
		/// Read alarm history response packet.
		/// </summary>
		ePrefComReadAlarmHistoryHeader,

		/// <summary>
		/// Read alarm history packet.
		/// </summary>
		ePrefComReadAlarmHistory,

		/// <summary>
		/// Read calibration history response packet.
		/// </summary>
		ePrefComReadCalHistoryHeader,

		/// <summary>
		/// Read calibration history packet.
		/// </summary>
		ePrefComReadCalHistory,

		/// <summary>
		/// Read delivery history response packet.
		/// </summary>
		ePrefComReadDeliveryHistoryHeader,

		/// <summary>
		/// Read delivery history packet.
		/// </summary>
		ePrefComReadDeliveryHistory,

		/// <summary>
		/// Read daily consumption history response packet.
		/// </summary>
		ePrefComReadDailyConsumptionHistoryHeader,

		/// <summary>
		/// Read daily consumption history packet.
		/// </summary>
		ePrefComReadDailyConsumptionHistory,

		/// <summary>
		/// Read weekly consumption history response packet.
		/// </summary>
		ePrefComReadWeeklyConsumptionHistoryHeader,

		/// <summary>
		/// Read weekly consumption history packet.
		/// </summary>
		ePrefComReadWeeklyConsumptionHistory,

		/// <summary>
		/// Read HDA2 test history response packet.
		/// </summary>
		ePrefComReadHDA2TestHistoryHeader,

		/// <summary>
		/// Read HDA2 test history packet.
		/// </summary>
		ePrefComReadHDA2TestHistory,

		/// <summary>
		/// Read blowdown data.
		/// </summary>
		ePrefComReadBlowdownHistoryHeader,

		/// <summary>
		/// Read blowdown history packet.
		/// </summary>
		ePrefComReadBlowdownHistory,

		/// <summary>
		/// Read cycle history response packet.
		/// </summary>
		ePrefComReadCycleHistoryHeader,

		/// <summary>
		/// Read cycle history packet.
		/// </summary>
		ePrefComReadCycleHistory,
	}
}
