/*
 * Ways a condition can resolve; None is zero and values follow declaration order, so
 * ClickedOption3 sits after BackClicked, not after ClickedOption2.
 */
using System.Diagnostics.CodeAnalysis;

namespace ConditionsV2
{
 	public enum ConditionResolution
	{
		None,
		HelpClicked,
		EndHelpClicked,
		AnimationEnded,
		TimerExpired,
		Clicked,
		ClickedOption1,
		ClickedOption2,
		FirmwareUpdated,
		BackClicked,
		ClickedOption3,
		ClickedOption4,
		ClickedOption5,
		ClickedOption6,
		ClickedOption7,
		ClickedOption8,
		ClickedOption9,
		ClickedOption10,
		RobotConnected,
	}
}
