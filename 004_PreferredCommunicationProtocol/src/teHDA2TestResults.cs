using System.ComponentModel;

namespace PreferredCommunicationProtocol
{
	/// <summary>
	/// Enumeration of valid HDA2 test results.
	/// </summary>
	public enum teHDA2TestResults : byte
	{
		/// <summary>
		/// No results
		/// </summary>
		[Description("No Result")]
		eHDA2TestResultNoResult = 0,

		/// <summary>
		/// Test in progress.
		/// </summary>
		[Description("In Progress")]
		eHDA2TestResultInProgress,

		/// <summary>
		/// Test failed.
		/// </summary>
		[Description("Failed")]
		eHDA2TestResultFailed,

		/// <summary>
		/// Test passed.
		/// </summary>
		[Description("Passed")]
		eHDA2TestResultPassed,

		/// <summary>
		/// Open skipped
		/// </summary>
		[Description("Skipped Open")]
		eHDA2TestResultSkippedOpen,

		/// <summary>
		/// Result short skipped
		/// </summary>
		[Description("Skipped Short")]
		eHDA2TestResultSkippedShort,

		/// <summary>
		/// Result oil skipped
		/// </summary>
		[Description("Skipped Oil")]
		eHDA2TestResultSkippedOil,

		/// <summary>
		/// Result water skipped
		/// </summary>
		[Description("Skipped Water")]
		eHDA2TestResultSkippedWater,

		/// <summary>
		/// generic result test skipped
		/// </summary>
		[Description("Skipped Test")]
		eHDA2TestResultSkippedTest
	}
}
