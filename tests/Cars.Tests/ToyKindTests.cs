/*
 * Runs toy-kind jobs by name and checks that an R2-D2 roll issued in the two-legs state is sent
 * only after frames pass.
 */
using System.Linq;
using Host;
using Sytavan;
using UnityEngine;
using Xunit;

namespace Cars.Tests
{
	public class ToyKindTests
	{
		[Theory]
		[InlineData("v1toys")]
		[InlineData("v2toys")]
		[InlineData("forceband")]
		public void ToyKindJobsRunThrough(string job)
		{
			Assert.Equal(0, Program.Jobs.First(j => j.Name == job).Run(new string[0]));
		}

		[Fact]
		public void ARollQueuedOnTwoLegsGoesOutWithItsSpeedOnceOnThree()
		{
			var r2 = (R2D2Toy)SdkJobs.ConnectToy("D2-", "D2-0D2A");
			CoreStub.Set("doshoulder.action", "twolegs");
			var mark = CoreStub.Count;
			r2.Roll(90f, 0.5f);
			// Nothing may drive right after Roll; three frames later the roll, with boost 0, must
			// be the last message received.
			Assert.DoesNotContain(CoreStub.Received(mark), t => t.StartsWith("c:driveheadingspeed"));
			EngineLoop.Frames(3);
			Assert.Equal("c:driveheadingspeed(heading=90;speed=0.5;boost=0;)", CoreStub.Received(mark).Last());
		}
	}
}
