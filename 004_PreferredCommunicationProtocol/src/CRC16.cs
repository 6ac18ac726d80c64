namespace PreferredCommunicationProtocol
{
	/// <summary>
	/// Packet CRC: CRC-16 with the reflected polynomial 0xA001 and initial value 0 (CRC-16/ARC).
	/// </summary>
	public static class CRC16
	{
		/// <summary>
		/// Computes the CRC over every byte of data, least significant bit first.
		/// </summary>
		public static ushort CRCrev16(byte[] data)
		{
			ushort crc = 0;
			foreach (byte b in data)
			{
				crc ^= b;
				for (int bit = 0; bit < 8; bit++)
				{
					crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
				}
			}
			return crc;
		}
	}
}
