using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using static Host.SceneBuilder;

namespace Cars.Tests
{
	public class AnimationTests
	{
		[Theory]
		[InlineData("animcatalogue")]
		[InlineData("animqueue")]
		[InlineData("gameeventanim")]
		[InlineData("randomanims")]
		[InlineData("animpack")]
		public void AnimationJobsRunThrough(string job)
		{
			// First throws when no job has this name, so a renamed or dropped job fails the test.
			Assert.Equal(0, Program.Jobs.First(j => j.Name == job).Run(new string[0]));
		}

	}
}
