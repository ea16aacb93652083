/*
 * Runs the host program's animation jobs and checks that the localized animation packer writes a
 * copy of each source file for every language. A language gets the sound id written into its copy
 * only when its lookup lists that sound.
 */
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
			// Each named job must be in Program.Jobs, because First throws when it finds no match,
			// and it must return 0 when run with no arguments.
			Assert.Equal(0, Program.Jobs.First(j => j.Name == job).Run(new string[0]));
		}

		[Fact]
		public void EachLanguageGetsItsOwnSoundIdInAFolderOfItsOwn()
		{
			// A random folder name under the temporary cache keeps each run's files apart.
			var root = Path.Combine(Application.temporaryCachePath, Path.GetRandomFileName());
			var source = Path.Combine(root, "source");
			Directory.CreateDirectory(source);
			var frames = new byte[] { 0xFF, 0, 0, 0x07, 0, 0, 0, 0xFE };
			File.WriteAllBytes(Path.Combine(source, "wave.bin"), frames);
			// The language folders come in the file system's order; with the id swapped between
			// them, one of the two runs has a language without it after the one with it.
			foreach (var withId in new[] { "English", "French" })
			{
				var languages = Path.Combine(root, withId, "languages");
				foreach (var language in new[] { "English", "French" })
				{
					Directory.CreateDirectory(Path.Combine(languages, language));
					// Only the language named by withId maps wave.wav to an id, and the other
					// lists an unrelated sound.
					File.WriteAllText(Path.Combine(languages, language, "lookup.txt"), language == withId ? "wave.wav,258\n" : "honk.wav,7\n");
				}
				var output = Path.Combine(root, withId, "localized");
				new Cars.Animation.RobotAnimationPacker().GenerateLocalizedAnimations(source, languages, output);
				// Each language has its own output folder. The language with the id must get the
				// changed bytes, and the other must get the source frames byte for byte.
				foreach (var language in new[] { "English", "French" })
					Assert.Equal(language == withId ? new byte[] { 0xFF, 0, 0, 0x07, 1, 2, 0, 0xFE } : frames, File.ReadAllBytes(Path.Combine(output, language, "wave.bin")));
			}
		}
	}
}
