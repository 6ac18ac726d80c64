using System.ComponentModel;

namespace PreferredCommunicationProtocol
{
	/// <summary>
	/// Preferred Communications Model IDs.
	/// </summary>
	public enum ModelID : int
	{
		/// <summary>
		/// Invalid
		/// </summary>
		[Description("Invalid")]
		eAppCodeModelIDInvalid = 0,

		/// <summary>
		/// Test
		/// </summary>
		[Description("JC-Test")]
		eAppCodeModelIDTest,

		/// <summary>
		/// DBOARD
		/// </summary>
		[Description("DBoard")]
		eAppCodeModelIDDBOARD,

		/// <summary>
		/// TBOARD
		/// </summary>
		[Description("TBoard")]
		eAppCodeModelIDTBOARD,

		/// <summary>
		/// JCD4B
		/// </summary>
		[Description("TG-D4B")]
		eAppCodeModelIDJCD4B,

		/// <summary>
		/// JCVLM2
		/// </summary>
		[Description("TG-VLM-2")]
		eAppCodeModelIDJCVLM = 6,

		/// <summary>
		/// JCVLM4
		/// </summary>
		[Description("TG-VLM-4")]
		eAppCodeModelIDJCVLM4,

		/// <summary>
		/// JCCD2
		/// </summary>
		[Description("JC-CD2")]
		eAppCodeModelIDJCCD2,

		/// <summary>
		/// JC10
		/// </summary>
		[Description("JC-10")]
		eAppCodeModelIDJC10 = 10,

		/// <summary>
		/// JC13
		/// </summary>
		[Description("JC-13")]
		eAppCodeModelIDJC13 = 13,

		/// <summary>
		/// JC15
		/// </summary>
		[Description("JC-15")]
		eAppCodeModelIDJC15 = 15,

		/// <summary>
		/// JC22
		/// </summary>
		[Description("JC-22")]
		eAppCodeModelIDJC22 = 22,

		/// <summary>
		/// JC23
		/// </summary>
		[Description("JC-23")]
		eAppCodeModelIDJC23 = 23,

		/// <summary>
		/// JC30 - TG
		/// </summary>
		[Description("JC-30")]
		eAppCodeModelIDJC30 = 30,

		/// <summary>
		/// JC33 - BG
		/// </summary>
		[Description("JC-33")]
		eAppCodeModelIDJC33 = 33,

		/// <summary>
		/// JC43 - BV
		/// </summary>
		[Description("JC-43")]
		eAppCodeModelIDJC43 = 43,

		/// <summary>
		/// JC46 - FSC2
		/// </summary>
		[Description("FSC2")]
		eAppCodeModelIDJCFSC2 = 47,

		/// <summary>
		/// AppCodeModelID_ROHAN - PPUI for Leak Detection
		/// </summary>
		[Description("ROHAN")]
		eAppCodeModelIDROHAN = 99,

		/// <summary>
		/// Norroto D1
		/// </summary>
		[Description("Norroto D1")]
		NorrotoD1 = 100,

		/// <summary>
		/// Norroto D2
		/// </summary>
		[Description("Norroto D2")]
		NorrotoD2 = 101,

		/// <summary>
		/// Norroto D2 G2
		/// </summary>
		[Description("Norroto D2 G2")]
		NorrotoD2G2 = 102,

		/// <summary>
		/// Norroto D3
		/// </summary>
		[Description("Norroto D3")]
		NorrotoD3 = 103,

		/// <summary>
		/// Norroto DBDO
		/// </summary>
		[Description("Norroto DBDO")]
		NorrotoDBDO = 104,

		/// <summary>
		/// Norroto B
		/// </summary>
		[Description("Norroto B")]
		NorrotoB = 105,

		/// <summary>
		/// Norroto C
		/// </summary>
		[Description("Norroto C")]
		NorrotoC = 106,
	}
}
