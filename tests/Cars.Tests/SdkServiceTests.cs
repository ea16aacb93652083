/*
 * Runs the SDK service jobs of the host program and checks how the band audio uploader reports
 * errors. Each case must raise exactly one error code: a failed uploader creation, a manifest with
 * the wrong header or a non-numeric sector, or a listed file that is not there.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using Sytavan;
using UnityEngine;
using Xunit;

namespace Cars.Tests
{
	public class SdkServiceTests
	{
		[Theory]
		[InlineData("firmware")]
		[InlineData("fbversion")]
		[InlineData("audioupload")]
		[InlineData("fbaudio")]
		[InlineData("bluetooth")]
		[InlineData("stats")]
		public void ServiceJobsRunThrough(string job)
		{
			Assert.Equal(0, Program.Jobs.First(j => j.Name == job).Run(new string[0]));
		}

		[Fact]
		public void ABandUploadStopsWhenNoUploaderCanBeMade()
		{
			var band = (ForceBandToy)SdkJobs.ConnectToy("FB-", "FB-00C4");
			band.SendSistr(SistrFactory.MakeSistr('x', "createupman"));
			var uploader = new ForceBandAudioUploader(band);
			var errors = new List<ForceBandAudioUploader.ErrorCode>();
			uploader.AudioUploadError += (s, e) => errors.Add(e.ErrorCode);
			var mark = CoreStub.Count;
			uploader.UploadManifestPatch(SdkServiceJobs.WriteFile("m.csv", "Filename,Starting Sector\na.wav,0\n"), Application.temporaryCachePath);
			// Two frames let the uploader run and raise its error.
			EngineLoop.Frames(2);
			Assert.Equal(new[] { ForceBandAudioUploader.ErrorCode.CreateAudioUploaderFailed }, errors);
			// Besides the error, no audio-upload text may be sent once the uploader cannot be
			// made.
			Assert.DoesNotContain(CoreStub.Received(mark), text => text.StartsWith("x:au("));
		}

		[Theory]
		[InlineData("Name,Sector\na.wav,0\n", ForceBandAudioUploader.ErrorCode.ManifestFormatError)]
		[InlineData("Filename,Starting Sector\na.wav,first\n", ForceBandAudioUploader.ErrorCode.ManifestFormatError)]
		[InlineData("Filename,Starting Sector\nnot-there.wav,0\n", ForceBandAudioUploader.ErrorCode.InternalError)]
		public void ABandUploadFailsOnABadManifestOrAMissingFile(string manifest, ForceBandAudioUploader.ErrorCode expected)
		{
			var band = (ForceBandToy)SdkJobs.ConnectToy("FB-", "FB-00C4");
			var uploader = new ForceBandAudioUploader(band);
			var errors = new List<ForceBandAudioUploader.ErrorCode>();
			uploader.AudioUploadError += (s, e) => errors.Add(e.ErrorCode);
			uploader.UploadManifestPatch(SdkServiceJobs.WriteFile("m.csv", manifest), Application.temporaryCachePath);
			EngineLoop.Frames(2);
			Assert.Equal(new[] { expected }, errors);
		}
	}
}
