/*
 * Runs the film jobs of the host program, each passing when it returns 0. Two of them are also run
 * with iOS as the platform, once with each microphone permission answer. The last test checks that
 * the event importer refuses a timeline and an event list of different lengths.
 */
using System.Linq;
using Host;
using Xunit;

namespace Cars.Tests
{
	public class FilmTests
	{
		[Fact]
		public void FilmUnpackJobUnpacksTheDownloadedFilmsOnce()
		{
			Assert.Equal(0, FilmJobs.Unpack(new string[0]));
		}

		[Fact]
		public void FilmSelectJobLoadsTheFilmInTheAppsLanguageAndListens()
		{
			Assert.Equal(0, FilmJobs.Select(new string[0]));
		}

		[Fact]
		public void FilmListenJobFiresTheFilmsMomentsAsItPlays()
		{
			Assert.Equal(0, FilmJobs.Listen(new string[0]));
		}

		[Fact]
		public void FilmEventsJobShowsTipsByWeightAndAnimatesTheCar()
		{
			Assert.Equal(0, FilmJobs.Events(new string[0]));
		}

		[Fact]
		public void FilmExtrasJobShowsPopupsTestsTheMicrophoneAndRunsTheTestListener()
		{
			Assert.Equal(0, FilmJobs.Extras(new string[0]));
		}
	
		/// <summary>On iOS the listener starts whatever the microphone's answer.</summary>
		[Theory]
		[InlineData("filmlisten", "allow")]
		[InlineData("filmextras", "deny")]
		public void FilmJobsRunOnIPhoneThroughTheFingerprintLibraryLinkedIntoTheApp(string job, string answer)
		{
			// Both variables are cleared in finally so later tests run without them.
			System.Environment.SetEnvironmentVariable("CARS_PLATFORM", "IPhonePlayer");
			System.Environment.SetEnvironmentVariable("CARS_PERMISSION_ANSWER", answer);
			try
			{
				Assert.Equal(0, Program.Jobs.First(j => j.Name == job).Run(new string[0]));
			}
			finally
			{
				System.Environment.SetEnvironmentVariable("CARS_PLATFORM", null);
				System.Environment.SetEnvironmentVariable("CARS_PERMISSION_ANSWER", null);
			}
		}

		[Fact]
		public void AFilmWhoseTimelineAndEventsDifferInLengthIsRefused()
		{
			var importer = new Cars.WatchWithMe.MovieEventDataImporter();
			// One timeline entry against an empty event list; the id is the first 36 characters of
			// a real moment id.
			Assert.Throws<Cars.WatchWithMe.JSONArrayMismatchException>(() => importer.GetMovieEventData("[{\"id\":\"" + FilmJobs.MomentId("English", 0).Substring(0, 36) + "\",\"timestamp\":3}]", "[]"));
		}
	}
}
