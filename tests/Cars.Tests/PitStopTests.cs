/*
 * Runs the pit stop jobs of the host program and checks that repairing a car twice with the same
 * type counts one incorrect attempt and leaves a blank icon in the tray.
 */
using System.Linq;
using Cars.PitStopPanic;
using Host;
using UnityEngine;
using Xunit;

namespace Cars.Tests
{
	public class PitStopTests
	{
		[Theory]
		[InlineData("pitstoppanic")]
		[InlineData("pitrepair")]
		[InlineData("pittray")]
		[InlineData("pitscore")]
		[InlineData("pitevents")]
		[InlineData("racepit")]
		[InlineData("pittutorial")]
		public void PitStopJobsRunThrough(string job)
		{
			Assert.Equal(0, Program.Jobs.First(j => j.Name == job).Run(new string[0]));
		}

		[Fact]
		public void AWrongRepairFailsAndPutsABlankInTheTray()
		{
			var pit = PitStopJobs.Build(1);
			var lane = pit.Lanes.CarLanes[0];
			pit.Easy.onClick.Invoke();
			pit.Countdown.SendReport();
			// Steps the game for up to 5 s until a car is in the lane.
			PitStopJobs.Run(pit, 5f, () => !lane.Vacant);
			var wrong = 0;
			lane.InncorrectRepairAttemped += (s, e) => wrong++;
			var need = lane.GetAllActiveIcons()[0].RepairType;
			Assert.True(PitStopJobs.Repair(pit, lane, need));
			Assert.True(PitStopJobs.Repair(pit, lane, need));
			Assert.Equal(1, wrong);
			Assert.True(PitStopJobs.Run(pit, 5f, () => pit.Tray.SpawnedRepairIcons.Any(i => i.RepairType == RepairType.None)));
		}
	}
}
