using System.Collections.Generic;

namespace PreferredCommunicationProtocol
{
	/// <summary>
	/// Base interface for communication packets
	/// </summary>
	public interface PacketBase
	{
		/// <summary>
		/// Returns a byte array representing the packet data
		/// </summary>
		/// <returns>Byte array</returns>
		byte[] ToByteArray();

		/// <summary>
		/// Populates the packet from a byte array.
		/// </summary>
		/// <param name="data">Byte array</param>
		void FromByteArray(byte[] data);

		/// <summary>
		/// Populates the packet from a BYTE collection.
		/// </summary>
		/// <param name="data">Byte collection</param>
		void FromByteArray(IEnumerable<byte> data);
	}
}
