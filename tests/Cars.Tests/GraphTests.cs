using System.Linq;
using AssemblyCSharp;
using Cars.SMActionTasks;
using Cars.SMConditions;
using Cars.SMActionTasks.ModulePresentation;
using Cars.SMActionTasks.ToyAdapterActions;
using Cars.TutorialSystem;
using ModulePresentationV2;
using Host;
using UnityEngine;
using ValneRen;
using Xunit;
using static Host.SceneBuilder;

namespace Cars.Tests
{
	public class GraphTests
	{
		[Theory]
		[InlineData("animtasks")]
		[InlineData("scenetasks")]
		[InlineData("moduletasks")]
		[InlineData("uitasks")]
		[InlineData("cartasks")]
		[InlineData("flowtasks")]
		[InlineData("eventtask")]
		[InlineData("popups")]
		[InlineData("tutorial")]
		public void GraphJobsRunThrough(string job)
		{
			// Looks the job up by name in the host's job list; an unknown name would make First
			// throw.
			Assert.Equal(0, Program.Jobs.First(j => j.Name == job).Run(new string[0]));
		}

		[Fact]
		public void AScaledWaitStopsWithTheClockWhileARealTimeWaitEnds()
		{
			EngineLoop.Reset();
			var graph = GraphJobs.NewGraph(new GameObject("Flow").AddComponent<SendReportBehaviour>());
			var scaled = NewTask<WaitActionTask>("_waitActionType", WaitActionTypes.WaitForSeconds, "_secondsToWait", 0.5f);
			var real = NewTask<WaitActionTask>("_waitActionType", WaitActionTypes.WaitForSecondsRealTime, "_secondsToWait", 0.5f);
			// With the time scale at 0, the scaled 0.5 s wait never ends, while the real-time wait
			// finishes within the one second run.
			Time.timeScale = 0f;
			graph.Run(scaled);
			graph.Run(real);
			EngineLoop.RunFor(1f);
			Assert.True(scaled.isRunning);
			Assert.Equal(NodeCanvas.Status.Success, real.status);
		}

		[Fact]
		public void ADismissalPassesTheResolutionCheckOnceAndOnlyWithItsCode()
		{
			EngineLoop.Reset();
			var go = Inactive("Flow");
			var prefab = EngineLoop.Prefab("HelpPopup");
			Add<ModuleBehaviour>(prefab);
			var factory = Add<ModuleFactoryBehaviour>(go, "_viewPrefab", prefab.GetComponent<ModuleBehaviour>());
			go.SetActive(true);
			var graph = GraphJobs.NewGraph(factory);
			var help = NewTask<OnModuleDismissedWithResolutionActionTask>("_moduleFactory", factory, "_expectedResolution", ConditionsV2.ConditionResolution.HelpClicked);
			graph.Check(help);
			graph.Run(NewTask<ModuleFactoryActionTask>("_moduleFactory", factory, "_dismissOnEnd", true));
			// ClickedOption2 is not the expected HelpClicked, so the check stays false.
			Object.FindObjectOfType<ModuleBehaviour>().Dismiss((int)ConditionsV2.ConditionResolution.ClickedOption2);
			EngineLoop.Frame();
			Assert.False(graph.Check(help));
			graph.Run(NewTask<ModuleFactoryActionTask>("_moduleFactory", factory, "_dismissOnEnd", true));
			Object.FindObjectOfType<ModuleBehaviour>().Dismiss((int)ConditionsV2.ConditionResolution.HelpClicked);
			EngineLoop.Frame();
			Assert.True(graph.Check(help));
			// The matching dismissal passes once, and the next check is false again.
			Assert.False(graph.Check(help));
		}

		[Fact]
		public void ADoneTutorialOpensOnlyFromTheHelpButton()
		{
			EngineLoop.Reset();
			// Marks the drive tutorial as done, so loading the scene must not open it.
			PlayerPrefsAdapter.SetBool(ValneRen.Tutorial.Drive, true);
			var go = Inactive("DriveTutorial");
			var sceneLoaded = Add<SendReportBehaviour>(go);
			var help = Add<SendReportBehaviour>(go);
			var reporter = Add<LoadTutorialReporterBehaviour>(go, "_helpButtonReporter", help, "_valneRenKey", BaseJobs.Pref(SytavanPrefKeyCategory.Tutorial, "Drive"), "_sceneLoadedReporter", sceneLoaded);
			var opened = 0;
			reporter.Reported += (s, e) => opened++;
			go.SetActive(true);
			EngineLoop.Frame();
			sceneLoaded.SendReport();
			// The scene-loaded report opens nothing for a done tutorial, while the help report
			// opens it once.
			Assert.Equal(0, opened);
			help.SendReport();
			Assert.Equal(1, opened);
		}

		[Fact]
		public void PlayingACarSoundSendsItsSectorAndRunsUntilItsStateIsLeft()
		{
			var car = ConnectionJobs.BuildApp();
			ConnectionJobs.Connect(car);
			// Only messages received after this count are checked.
			var mark = CoreStub.Count;
			var play = NewTask<PlayLMQAudioClipActionTask>("_toyAdapter", car, "_clipStartingSector", 40, "_playbackMode", Sytavan.AudioPlaybackMode.OneShot);
			// The task reports Running after sending, since it ends only when its state is left.
			Assert.Equal(NodeCanvas.Status.Running, GraphJobs.NewGraph(car).Run(play));
			SdkJobs.Settle(mark);
			Assert.Contains(CoreStub.Received(mark), c => c.Contains("40"));
		}
	}
}
