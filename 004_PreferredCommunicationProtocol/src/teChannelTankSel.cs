using System.ComponentModel;

namespace PreferredCommunicationProtocol
{
	/// <summary>
	/// Enumeration of valid channel configs.
	/// </summary>
	public enum teChannelTankSel : byte
	{
		/// <summary>
		/// Channel is unused.
		/// </summary>
		[Description("None")]
		eChannelTankSelNone = 0,

		/// <summary>
		/// Channel is configured for Tank 1.
		/// </summary>
		[Description("Tank 1")]
		eChannelTankSel1,

		/// <summary>
		/// Channel is configured for Tank 2.
		/// </summary>
		[Description("Tank 2")]
		eChannelTankSel2,

		/// <summary>
		/// Channel is configured as common 
		/// </summary>
		[Description("Common")]
		eChannelTankSelCommon,
	}
}
