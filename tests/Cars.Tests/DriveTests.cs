/*
 * Runs the host program's driving, sound and race jobs. It also checks single behaviours in built
 * scenes: a greeting under a language the event file lacks, the limits on speed and steering sent
 * to the car, a track with no collision limit, and opponents finishing while the player is in the
 * pit.
 */
using System.Linq;
using Cars.Driving;
using Cars.Driving.ManeuverDetectors;
using Cars.ToyAdapter;
using Host;
using UnityEngine;
using Xunit;
using static Host.SceneBuilder;

namespace Cars.Tests
{
	public class DriveTests
	{
		[Theory]
		[InlineData("dragdrive")]
		[InlineData("sliderdrive")]
		[InlineData("holdbuttons")]
		[InlineData("driveswitch")]
		[InlineData("maneuvers")]
		[InlineData("sounds")]
		public void DrivingJobsRunThrough(string job)
		{
			Assert.Equal(0, Program.Jobs.First(j => j.Name == job).Run(new string[0]));
		}

		[Fact]
		public void AGreetingKeepsItsEventInALanguageTheEventFileLacks()
		{
			// The static localization field is cleared through reflection before and after the
			// job. This makes the German setting be read fresh and keeps it from leaking into
			// other tests.
			var loaded = typeof(Cars.Audio.LocalizedAkAmbient).GetField("_localizationUtil", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
			loaded.SetValue(null, null);
			System.Environment.SetEnvironmentVariable("CARS_LANGUAGE", "German");
			try
			{
				Assert.Equal(0, SoundJobs.Sounds(new string[0]));
			}
			finally
			{
				System.Environment.SetEnvironmentVariable("CARS_LANGUAGE", null);
				loaded.SetValue(null, null);
			}
		}

		[Fact]
		public void DrivingClampsSpeedAndSteeringToTheControllersLimits()
		{
			LMQToyAdapterContainerBehaviour car;
			var driving = DriveJobs.DriveScene(out car);
			var mark = CoreStub.Count;
			driving.Drive(new Vector2(1f, 1f));
			EngineLoop.Frame();
			// Full stick in both axes is clamped by the controller's limits. The last command sent
			// is compared exactly, including the float as printed.
			Assert.Equal("c:setackermannsteeringparameters(angle=-15;speed=0.32000002;)", CoreStub.Received(mark).Last());
		}

		[Theory]
		[InlineData("race")]
		[InlineData("racedisplay")]
		[InlineData("pitstop")]
		public void RaceJobsRunThrough(string job)
		{
			Assert.Equal(0, Program.Jobs.First(j => j.Name == job).Run(new string[0]));
		}

		[Fact]
		public void ATrackWithoutACollisionLimitNeverCallsForAPit()
		{
			var scene = RaceJobs.BuildRace(0);
			var required = 0;
			scene.Race.PitStopRequired += (s, e) => required++;
			scene.Root.SetActive(true);
			EngineLoop.Frame();
			scene.Race.SetTrackData(scene.Track);
			scene.Race.StartGame();
			CoreStub.Push("collision");
			// One collision is counted, yet PitStopRequired must never fire.
			RaceJobs.DriveOn(1f, 0.06f);
			Assert.Equal(1, scene.Race.PlayerCollisionCount);
			Assert.Equal(0, required);
		}

		[Fact]
		public void OpponentsFinishingWhileThePlayerIsInThePitLeaveTheFirstAsWinner()
		{
			var scene = RaceJobs.BuildRace(2);
			var wins = 0;
			scene.Race.OpponentWins += (s, e) => wins++;
			scene.Root.SetActive(true);
			EngineLoop.Frame();
			scene.Race.SetTrackData(scene.Track);
			Cars.Racing.Racer.AbstractRacer first = null;
			foreach (var racer in scene.Race.Racers)
				racer.FinishedRace += (s, e) => first = first ?? (Cars.Racing.Racer.AbstractRacer)s;
			scene.Race.StartGame();
			scene.Race.StartPitStop();
			// Runs up to 300 seconds until two racers have finished. The player stays in the pit
			// all that time, so exactly one win is raised and the first finisher must be the
			// winner.
			Assert.True(EngineLoop.RunUntil(() => scene.Race.Racers.Count(r => r.HasFinishedRace) == 2, 300f));
			Assert.True(scene.Race.InPit);
			Assert.Equal(1, wins);
			Assert.Same(first, scene.Race.WinningRacer);
		}
	}
}
