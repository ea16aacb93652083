/*
 * Runs each studio job by name with no arguments and expects exit code 0.
 */
using System.Linq;
using Host;
using Xunit;

namespace Cars.Tests
{
	public class StudioTests
	{
		[Theory]
		[InlineData("studiotiles")]
		[InlineData("studiopreview")]
		[InlineData("studiodrag")]
		[InlineData("studioplay")]
		[InlineData("studioscripts")]
		[InlineData("playsaved")]
		[InlineData("studiotutorial")]
		[InlineData("studioblocks")]
		public void StudioJobsRunThrough(string job)
		{
			// First throws if no job carries the name, which fails the case.
			Assert.Equal(0, Program.Jobs.First(j => j.Name == job).Run(new string[0]));
		}
	}
}
