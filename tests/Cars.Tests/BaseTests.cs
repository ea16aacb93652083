using System;
using System.Diagnostics;
using System.IO;
using AssemblyCSharp;
using ConditionsV2;
using Host;
using ModulePresentationV2;
using Runnables;
using UnityEngine;
using ValneRen;
using Xunit;
using static Host.SceneBuilder;

namespace Cars.Tests
{
	public class BaseTests
	{
		/// <summary>
		/// Counts how often it is run, so a test can tell whether a listener ran it and how many
		/// times.
		/// </summary>
		private class CountingRunnable : AbstractRunnableBehaviour
		{
			public int Runs;

			public override void Run()
			{
				Runs++;
			}
		}

		[Fact]
		public void ModulesJobShowsAndEndsAModule()
		{
			Assert.Equal(0, BaseJobs.Modules(new string[0]));
		}

		/// <summary>
		/// Android with Clicked runs once; BackClicked does not match the expected Clicked, so
		/// nothing runs; on iPhone the platform precondition fails, the presentation never shows,
		/// and its end runs nothing.
		/// </summary>
		[Theory]
		[InlineData(RuntimePlatform.Android, ConditionResolution.Clicked, 1)]
		[InlineData(RuntimePlatform.Android, ConditionResolution.BackClicked, 0)]
		[InlineData(RuntimePlatform.IPhonePlayer, ConditionResolution.Clicked, 0)]
		public void APresentationStartsOnlyWithItsPreconditionsAndRunsTheRunnableOfItsResolution(RuntimePlatform platform, ConditionResolution ending, int runs)
		{
			EngineLoop.Reset();
			var root = Inactive("Presenter");
			var onPlatform = Add<ApplicationPlatformConditionBehaviour>(root, "_expectedPlatform", platform);
			var start = Add<StartManuallyConditionBehaviour>(root);
			var end = Add<StartManuallyConditionBehaviour>(root, "_resolution", ending);
			var presentation = BaseJobs.Presentation(root, "Popup", new AbstractPassiveConditionBehaviour[] { onPlatform }, start, end);
			var runnable = Add<CountingRunnable>(root);
			// Runs the runnable only when the presentation ends with Clicked.
			Add<RunRunnableOnModuleEndedBehaviour>(root, "_presentation", presentation, "_expectedResolution", ConditionResolution.Clicked, "_runnable", runnable);
			root.SetActive(true);
			start.StartCondition();
			// The presentation shows only when the platform precondition holds.
			Assert.Equal(platform == RuntimePlatform.Android, presentation.IsShowing);
			end.StartCondition();
			Assert.Equal(runs, runnable.Runs);
		}

		[Fact]
		public void ConditionsJobChainsPresentationsOnTheAppGoingAwayAndBack()
		{
			Assert.Equal(0, BaseJobs.Conditions(new string[0]));
		}

		[Fact]
		public void ReportedJobDrivesTheAnimatorAndColours()
		{
			Assert.Equal(0, BaseJobs.Reported(new string[0]));
		}

		[Fact]
		public void GameSoundsPlayOneAtATime()
		{
			Assert.Equal(0, BaseJobs.GameSound(new string[0]));
		}

		[Fact]
		public void GameControlJobStartsPausesResumesAndQuitsTheGameFromReports()
		{
			Assert.Equal(0, RaceJobs.GameControl(new string[0]));
		}

		[Fact]
		public void BackButtonRunsTheNewestListenerThenTheDefault()
		{
			Assert.Equal(0, BaseJobs.BackButton(new string[0]));
		}

		[Fact]
		public void StopwatchShowsMinutesSecondsAndHundredths()
		{
			EngineLoop.Reset();
			var go = Inactive("Stopwatch");
			var timer = Add<DisplayTimer>(go, "_displayText", Add<UnityEngine.UI.Text>(go));
			go.SetActive(true);
			EngineLoop.Frame();
			timer.StartTimer();
			// The clock moves 75.437 s between start and stop, which is 1 minute, 15 seconds and
			// 43 hundredths, so the text reads 01:15:43.
			EngineLoop.Frame(75.437f);
			timer.StopTimer();
			EngineLoop.Frame();
			Assert.Equal("01:15:43", timer.GetText());
			Assert.Equal(0, BaseJobs.Stopwatch(new[] { "1" }));
			// A non-finite argument makes the job exit with 2.
			Assert.Equal(2, BaseJobs.Stopwatch(new[] { "Infinity" }));
		}

		[Theory]
		[InlineData("Android", "French", "Android/French")]
		[InlineData("IPhonePlayer", "Dutch", "IOS/English")]
		public void AppAudioFolderFollowsPlatformAndLanguage(string platform, string language, string folder)
		{
			Environment.SetEnvironmentVariable("CARS_PLATFORM", platform);
			Environment.SetEnvironmentVariable("CARS_LANGUAGE", language);
			try
			{
				BaseJobs.AudioFolder(new string[0]);
				// Android keeps French, while IPhonePlayer maps to the IOS folder and Dutch falls
				// back to English; the job stores the resulting path under the app audio key.
				Assert.Equal(Path.Combine(Application.persistentDataPath, folder), PlayerPrefsAdapter.GetString(ValneRen.DataPath.AppAudio));
			}
			finally
			{
				Environment.SetEnvironmentVariable("CARS_PLATFORM", null);
				Environment.SetEnvironmentVariable("CARS_LANGUAGE", null);
			}
		}

		[Fact]
		public void SliderShowsTheObjectOnlyOnItsValue()
		{
			Assert.Equal(0, BaseJobs.Slider(new string[0]));
		}

		[Fact]
		public void AnInterruptedWaitEnds()
		{
			Assert.Equal(0, BaseJobs.Wait(new string[0]));
		}

		[Fact]
		public void SavedSettingsSurviveARestartAndKeysOfTwoEnumsStayApart()
		{
			// A fresh folder for each run, so the first run cannot read settings left by an
			// earlier one.
			var dataDir = Path.Combine(Path.GetTempPath(), "cars-test-" + Guid.NewGuid());
			Assert.Contains("drive tutorial seen: True", RunHost(dataDir, "prefs", "set"));
			// The second process only reads, so finding the flag on its second output line shows
			// it was kept on disk between processes.
			Assert.Contains("drive tutorial seen: True", RunHost(dataDir, "prefs").Split('\n')[1]);
			PlayerPrefsAdapter.SetString(BundleID.LMQ_App, "bundle-7");
			// BundleID and BundleVersion both have an LMQ_App member; writing the version must not
			// overwrite the id, and KeyName gives the raw key the id is stored under.
			PlayerPrefsAdapter.SetString(BundleVersion.LMQ_App, "1.2.0");
			Assert.Equal("bundle-7", PlayerPrefsAdapter.GetString(BundleID.LMQ_App));
			Assert.Equal("bundle-7", PlayerPrefs.GetString(PlayerPrefsAdapter.KeyName(BundleID.LMQ_App)));
		}

		/// <summary>
		/// Starts the host program in a child dotnet process with its data folder taken from
		/// CARS_DATA_DIR, and returns everything the process printed.
		/// </summary>
		private static string RunHost(string dataDir, params string[] args)
		{
			var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
			start.ArgumentList.Add(typeof(Program).Assembly.Location);
			foreach (var arg in args)
				start.ArgumentList.Add(arg);
			start.Environment["CARS_DATA_DIR"] = dataDir;
			using (var process = Process.Start(start))
			{
				// Reads the output to the end before waiting, since waiting first can block
				// forever once the child fills the pipe.
				var output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return output;
			}
		}
	}
}
