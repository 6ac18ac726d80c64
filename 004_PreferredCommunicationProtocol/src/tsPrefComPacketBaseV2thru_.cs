namespace PreferredCommunicationProtocol
{
	/// <summary>
	/// Packet interface for the P506A communication protocol.
	/// </summary>
	public interface tsPrefComPacketBaseV2thru_ : PacketBase
	{
		/// <summary>
		/// Gets or sets the packet type
		/// </summary>
		tePrefComPacketTypes PacketType { get; set; }

		/// <summary>
		/// Gets or sets the protocol version
		/// </summary>
		byte ProtocolVersion { get; set; }

		/// <summary>
		/// Gets or sets the packet data.
		/// </summary>
		byte[] Data { get; set; }

		/// <summary>
		/// Gets or sets the CRC
		/// </summary>
		ushort CRC { get; set; }
	}
}
