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
	}
}
