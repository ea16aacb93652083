/*
 * Exercises content fetching, downloading and toy updates against the stubbed core, either by
 * running whole jobs that must return the expected exit code or by building scenes directly.
 * Direct tests take the stub's message count as a mark, step the engine loop, then check messages
 * after the mark and files left on disk.
 */
using System;
using System.IO;
using Cars.ContentManagement;
using Cars.SytavanPlatform;
using Cars.ToyUpdate;
using Cars.ToyUpdate.Strategies;
using Host;
using UnityEngine;
using Xunit;
using static Host.SceneBuilder;

namespace Cars.Tests
{
	public class UpdateTests
	{
		[Fact]
		public void ContentFetchJobKeepsWhatIsMissingForThisCarAndPhone()
		{
			Assert.Equal(0, ContentJobs.Fetch(new string[0]));
		}

		[Fact]
		public void ContentDownloadJobFillsTheLookupAndFailsOffline()
		{
			Assert.Equal(0, ContentJobs.Download(new string[0]));
		}

		[Fact]
		public void UploadSessionJobWritesToALinkedOrPutAwayCarAndFailsWithBluetoothOff()
		{
			Assert.Equal(0, UpdateJobs.UploadSession(new string[0]));
		}

		[Fact]
		public void FirmwareUpdateJobBringsBothChipsToTheDownloadedVersions()
		{
			Assert.Equal(0, UpdateJobs.FirmwareUpdate(new string[0]));
		}

		[Fact]
		public void AFirmwareUpdateWaitsWhileTheCarIsOffItsCharger()
		{
			var scene = UpdateJobs.Downloaded("2.175", "1.8.140", "none");
			CoreStub.Set("batterystate", "discharging");
			scene.Car.RequestBatteryState();
			// Three frames let the battery reply arrive before the strategy starts, so the update
			// begins with the car known to be discharging.
			EngineLoop.Frames(3);
			var strategy = UpdateJobs.Strategy<FirmwareUpdateStrategy>(scene);
			var mark = CoreStub.Count;
			strategy.StartUpdate();
			EngineLoop.RunFor(5f);
			Assert.DoesNotContain(CoreStub.Received(mark), text => text.Contains("firmwareupdate"));
		}

		[Fact]
		public void AnimationUpdateJobCompletesWhenCurrentAndWritesWhenTheCarAsksAgain()
		{
			Assert.Equal(0, UpdateJobs.AnimationUpdate(new string[0]));
		}

		/// <summary>
		/// A null CRC and "3" both expect exit code 0, while "9" expects 1.
		/// </summary>
		[Theory]
		[InlineData(null, 0)]
		[InlineData("3", 0)]
		[InlineData("9", 1)]
		public void AudioUpdateJobWritesTheCarsLanguageWithoutAskingWhenThePhoneIsOnTheCarsNetwork(string audioCrc, int exit)
		{
			NativeEnvironment.Set("CARS_TOY_AUDIO_CRC", audioCrc);
			try
			{
				Assert.Equal(exit, UpdateJobs.AudioUpdate(new string[0]));
			}
			finally
			{
				// Clearing the variable in finally keeps one case's CRC from reaching later tests,
				// even when the assertion fails.
				NativeEnvironment.Set("CARS_TOY_AUDIO_CRC", null);
			}
		}

		[Fact]
		public void UpdatesJobWaitsForTheNetworkAppliesEachUpdateAndSearchesAfterEachDrop()
		{
			Assert.Equal(0, UpdateJobs.Updates(new string[0]));
		}

		[Fact]
		public void ABundleTheServiceDoesNotHoldFailsAsNotFound()
		{
			EngineLoop.Reset();
			ContentJobs.Service();
			var handler = new ContentFetchHandler();
			BundleFetchErrorEventArgs failure = null;
			handler.OnFailedManifestFetch += (s, e) => failure = e;
			ClientToUse.Production.ContentClient().FetchBundle("LMQ_Missing", handler);
			// If the failure event never fires within five seconds, failure stays null and the
			// assertion below throws instead of comparing.
			EngineLoop.RunUntil(() => failure != null, 5f);
			Assert.Equal(FetchFailureType.NotFound, failure.FailureType);
		}

		[Fact]
		public void AFileThatDoesNotMatchItsManifestFailsTheDownloadAndIsNotKept()
		{
			ContentJobs.Service();
			var scene = ContentJobs.Build();
			ContentJobs.PublishAll(77);
			ContentJobs.PublishVoice("English", 1234);
			// Overwriting the cached copy with other text makes the file differ from the published
			// content before the download starts.
			File.WriteAllText(Path.Combine(Application.temporaryCachePath, "content-service", "LMQ_App", "AkEventLocalizationData.txt"), "changed");
			var outcome = "";
			scene.FetchAndDownload.Completed += (s, e) => outcome = "completed";
			scene.FetchAndDownload.NetworkError += (s, e) => outcome = "network error";
			scene.FetchAndDownload.FetchAndDownload();
			// Either event ends the wait; the test then requires the network-error one and that
			// the file never reached persistent data.
			EngineLoop.RunUntil(() => outcome != "", 30f);
			Assert.Equal("network error", outcome);
			Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "LMQ_App", "AkEventLocalizationData.txt")));
		}

		[Fact]
		public void TheCarsVoiceIsNotFetchedWhenTheCarHoldsItAlready()
		{
			ContentJobs.Service();
			var scene = ContentJobs.Build();
			ContentJobs.PublishAll(77);
			var image = Path.Combine(Application.temporaryCachePath, "AudioImage.bin");
			// The published voice image is written to disk so the utility can compute the last
			// block and header CRC the car would report.
			File.WriteAllBytes(image, ContentJobs.PublishVoice("English", 1234));
			var util = Add<ToyAudioImageUtil>(scene.Root);
			var lastBlock = util.GetLastBlock(image);
			CoreStub.Set("lastfile", lastBlock.ToString());
			CoreStub.Set("audioheadercrc", util.GenerateBlocksHeaderCRC(image, lastBlock).ToString());
			System.Collections.Generic.List<Sytavan.Platform.Content.Bundle> fetched = null;
			scene.FetchManager.ContentFetchComplete += (s, e) => fetched = e.ReceivedBundles;
			scene.FetchManager.StartFetch(scene.Fetchers);
			EngineLoop.RunUntil(() => fetched != null, 30f);
			// The voice bundle must be skipped, the car's audio CRC must read back as the
			// published 1234, and no language may be left pending.
			Assert.DoesNotContain(fetched, b => b.Name == "LMQ_ToyAudio_English");
			Assert.Equal("1234", CoreStub.Get("audiocrc"));
			Assert.True(string.IsNullOrEmpty(scene.Data.PendingLanguage));
		}

	}
}
