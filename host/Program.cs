using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Host
{
	/// <summary>One thing the program offers, started by name from the command line.</summary>
	public sealed class Job
	{
		public Job(string name, string usage, Func<string[], int> run)
		{
			Name = name;
			Usage = usage;
			Run = run;
		}

		public string Name { get; private set; }

		public string Usage { get; private set; }

		public Func<string[], int> Run { get; private set; }
	}

	public static class Program
	{
		/// <summary>Every job, area by area.</summary>
		public static readonly Job[] Jobs = SdkJobs.All.Concat(SdkServiceJobs.All).Concat(ToyKindJobs.All).Concat(BaseJobs.All).Concat(ConnectionJobs.All).Concat(DataJobs.All).Concat(DriveJobs.All).Concat(SoundJobs.All).Concat(RaceJobs.All).Concat(PitStopJobs.All).Concat(AnimationJobs.All).Concat(StudioJobs.All).Concat(GraphJobs.All).Concat(ContentJobs.All).Concat(UpdateJobs.All).Concat(ScreenJobs.All).Concat(AchievementJobs.All).Concat(AppJobs.All).Concat(FilmJobs.All).ToArray();

		/// <summary>The iOS build links the fingerprint library into the app, so "__Internal" is that library.</summary>
		static Program()
		{
			// Any library name other than "__Internal" returns IntPtr.Zero, which leaves the
			// runtime's own lookup to find it. A resolver can be set only once per assembly, so
			// this stays in the static constructor.
			NativeLibrary.SetDllImportResolver(typeof(Cars.WatchWithMe.NativeFingerPrintManager.iOSNativeFingerprintManager).Assembly, (name, assembly, path) => name == "__Internal" ? NativeLibrary.Load("audio_fingerprint", assembly, path) : IntPtr.Zero);
		}

		public static int Main(string[] args)
		{
			// Both settings are needed: the default covers threads started later, and
			// CurrentCulture covers the thread already running, so "F1" and parsed floats always
			// use a point.
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			if (args.Length == 0 || args[0] == "list")
			{
				foreach (var job in Jobs)
					Console.WriteLine("{0,-16} {1}", job.Name, job.Usage);
				return 0;
			}
			var found = Jobs.FirstOrDefault(j => j.Name == args[0]);
			if (found == null)
			{
				Console.Error.WriteLine("No job named '" + args[0] + "'; 'list' names them.");
				// An unknown name exits with 2, kept apart from a job's own failure (1).
				return 2;
			}
			try
			{
				return found.Run(args.Skip(1).ToArray());
			}
			finally
			{
				// Runs even when the job throws. The exit code is then the job's own result.
				EngineLoop.Quit();
			}
		}
	}
}
