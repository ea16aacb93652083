/*
 * Runs the screen, achievement and app jobs of the host program, each passing when it returns exit
 * code 0. The rate-me job runs once with each platform set in CARS_PLATFORM, which is cleared in
 * finally so later tests do not inherit it.
 */
using Host;
using Xunit;

namespace Cars.Tests
{
	public class ScreenTests
	{
		[Fact]
		public void ConnectScreenJobGatesOnTheTermsUpdatesTheCarAndGoesToTheDriveScreen()
		{
			Assert.Equal(0, ScreenJobs.ConnectScreen(new string[0]));
		}

		[Fact]
		public void ConnectButtonJobShowsEachStepAndResetsWhenStartIsTapped()
		{
			Assert.Equal(0, ScreenJobs.ConnectButton(new string[0]));
		}
	
		[Fact]
		public void AchievementsJobShowsDetailsClosesThemOnAScrollAndSwitchesToTrophies()
		{
			Assert.Equal(0, AchievementJobs.Browse(new string[0]));
		}

		[Fact]
		public void EarnAchievementsJobStoresEachKindOfProgress()
		{
			Assert.Equal(0, AchievementJobs.Earn(new string[0]));
		}
	
		[Fact]
		public void DriveScreenJobKeepsTheMapTabAndTheControlsAcrossVisits()
		{
			Assert.Equal(0, ScreenJobs.DriveScreen(new string[0]));
		}
	
		[Fact]
		public void RaceFlowJobShowsTheTrackCountsDownRacesAndAwardsTheTrophy()
		{
			Assert.Equal(0, ScreenJobs.RaceFlow(new string[0]));
		}
	
		[Fact]
		public void CarStatusJobTurnsTheWheelFollowsTheBatteryAndShowsTheVersions()
		{
			Assert.Equal(0, ScreenJobs.CarStatus(new string[0]));
		}

		[Fact]
		public void UiGlueJobPlaysSoundsFindsTheMainCameraAndReactsToEachInput()
		{
			Assert.Equal(0, ScreenJobs.UiGlue(new string[0]));
		}
	
		[Fact]
		public void PermissionsJobGrantsExplainsRetriesAndSendsToTheSettingsPage()
		{
			Assert.Equal(0, AppJobs.Permissions(new string[0]));
		}

		[Theory]
		[InlineData("Android")]
		[InlineData("IPhonePlayer")]
		public void RateMeJobAsksOnTheRightLaunchesAndOpensThePhonesStore(string platform)
		{
			System.Environment.SetEnvironmentVariable("CARS_PLATFORM", platform);
			try
			{
				Assert.Equal(0, AppJobs.RateMe(new string[0]));
			}
			finally
			{
				System.Environment.SetEnvironmentVariable("CARS_PLATFORM", null);
			}
		}
	}
}
