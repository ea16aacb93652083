/*
 * Defines three test jobs that each connect a toy of one kind, drive it through a fixed series of
 * SDK calls and check what came back. Run subscribes to the toy's events, takes CoreStub.Count as
 * a mark, runs the calls and passes the mark to SdkJobs.Settle before returning the event lines.
 * Each job returns 0 when its checks hold and 1 otherwise, or the result of SdkJobs.Fail when no
 * toy of the expected type connects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytavan;
using UnityEngine;

namespace Host
{
	/// <summary>The other toy kinds the SDK creates by type, each run against the toy stand-in under
	/// a name of its kind.</summary>
	public static class ToyKindJobs
	{
		/// <summary>
		/// Yields each job's name, description and method lazily, one per enumeration step.
		/// </summary>
		public static IEnumerable<Job> All
		{
			get
			{
				yield return new Job("v1toys", "a first-generation ball toy: roll, aim, boost, readings, name, sleep, charger options", FirstGeneration);
				yield return new Job("v2toys", "second-generation toys: drive, aim, lights, animations, sound, head and shoulders, raw motors, wake", SecondGeneration);
				yield return new Job("forceband", "a Force Band: modes, notifications, weapons, haptics, the game, sound, battery", ForceBand);
			}
		}

		/// <summary>Runs the calls, then prints what the toy received and what it raised since.</summary>
		private static List<string> Run(object toy, Action calls)
		{
			// Listen is called before the calls run so that events raised during them are
			// collected in the returned list.
			var events = SdkJobs.Listen(toy);
			// The count is taken before the calls, so Settle is given the position where this
			// run's traffic begins.
			var mark = CoreStub.Count;
			calls();
			SdkJobs.Settle(mark);
			return events;
		}

		public static int FirstGeneration(string[] args)
		{
			// The "as" cast yields null when the connected toy is not a BB8Toy, which the check
			// below reports as a failure.
			var ball = SdkJobs.ConnectToy("BB-", "BB-5E7A") as BB8Toy;
			if (ball == null)
				return SdkJobs.Fail("no ball connected");
			var events = Run(ball, () =>
			{
				ball.Roll(90f, 0.5f);
				ball.StartAiming();
				ball.RotateAim(45f);
				ball.StopAiming();
				ball.StartBoost();
				ball.StopBoost();
				ball.RequestTemperatureReading();
				ball.SetBluetoothName("Rolly");
				ball.GetBluetoothName();
				ball.RequestFCBCRC();
				ball.RequestChassisID();
				ball.RequestModel();
				ball.RequestSKU();
				ball.Ping();
				ball.RequestBatteryState();
				ball.SetAnimateInChargerOptionFlags(new List<AnimateInChargerOptionFlagsReceivedEventArgs.AnimateInChargerOptionFlags> { AnimateInChargerOptionFlagsReceivedEventArgs.AnimateInChargerOptionFlags.AutonomyInCradle });
				ball.RequestAnimateInChargerOptionFlags();
				ball.EnableCollisionDetection();
			});
			// A collision is pushed after collision detection was enabled and before soft sleep,
			// so both CollisionDetected and EnteredSoftSleep can appear.
			CoreStub.Push("collision");
			ball.EnterSoftSleep();
			// Settles from one below the current count, so only the newest pushed entry is covered
			// by this settle.
			SdkJobs.Settle(CoreStub.Count - 1);
			var names = new[] { "TemperatureReceived", "BluetoothNameReceived", "ChassisIDReceived", "SKUReceived", "BatteryStateChanged", "AnimateInChargerOptionsFlagsReceived(OptionFlags=AutonomyInCradle)", "CollisionDetected", "EnteredSoftSleep" };
			// Passes only if every expected name is the start of some event line, including the
			// exact option-flags text.
			return names.All(n => events.Any(e => e.StartsWith(n))) ? 0 : 1;
		}

		public static int SecondGeneration(string[] args)
		{
			var bb9e = SdkJobs.ConnectToy("GB-", "GB-9E01") as BB9EToy;
			if (bb9e == null)
				return SdkJobs.Fail("no BB-9E connected");
			var events = Run(bb9e, () =>
			{
				bb9e.Roll(180f, 0.4f);
				bb9e.StartAiming();
				bb9e.RotateAim(30f);
				bb9e.StopAiming();
				bb9e.SetHeadLED(1f);
				bb9e.SetBodyLED(0f, 0.5f, 1f);
				bb9e.PlayAnimation(4);
				bb9e.RequestSTVersion();
				bb9e.RequestNordicVersion();
				bb9e.RequestStatsID();
				bb9e.RequestPendingUpdateFlags();
				bb9e.SetBluetoothName("Nine");
				bb9e.GetBluetoothName();
			});
			// The three checks here start ok; later checks are joined with &=, so any single
			// failure makes the job return 1.
			var ok = events.Any(e => e.StartsWith("AnimationFinished")) && events.Any(e => e.Contains("Nine")) && events.Any(e => e.StartsWith("STVersionReceived"));
			Console.WriteLine("an R2-D2 standing on two legs");
			var r2 = SdkJobs.ConnectToy("D2-", "D2-0D2A") as R2D2Toy;
			if (r2 == null)
				return SdkJobs.Fail("no R2-D2 connected");
			// Set before the R2-D2 run so the shoulder setting is in place when its calls are
			// made.
			CoreStub.Set("doshoulder.action", "twolegs");
			events = Run(r2, () =>
			{
				r2.RotateAim(90f);
				r2.SetHeadRotation(-30f);
				r2.GetHeadRotation();
				r2.SetFrontRGB(1f, 0f, 0f);
				r2.SetHoloLensBrightness(0.5f);
				r2.PlayAudioFile(12, AudioPlaybackMode.OneShot);
				r2.RequestVolume();
				r2.RequestSTVersion();
			});
			// Of the received texts that start with c:aim or c:driveheadingspeed, the last must be
			// c:aim; Last throws if none match.
			ok &= CoreStub.Received(0).Last(t => t.StartsWith("c:aim") || t.StartsWith("c:driveheadingspeed")).StartsWith("c:aim");
			ok &= events.Any(e => e.StartsWith("HeadRotationReceived")) && events.Any(e => e.StartsWith("STVersionReceived"));
			Console.WriteLine("a mini");
			var mini = SdkJobs.ConnectToy("SM-", "SM-0M1N") as SytavanMiniToy;
			if (mini == null)
				return SdkJobs.Fail("no mini connected");
			events = Run(mini, () =>
			{
				mini.Wake();
				mini.DriveWithRawMotors(RawMotorMode.Forward, 0.6f, RawMotorMode.Reverse, 0.6f);
				mini.SetMainLED(0f, 1f, 0f);
				mini.GetBatteryPercentage();
				mini.GetBatteryVoltage();
				mini.GetVersion();
				mini.RequestChassisID();
				mini.SleepAndDisconnect();
			});
			ok &= events.Any(e => e.StartsWith("BatteryVoltageReceived")) && events.Any(e => e.StartsWith("VersionReceived"));
			return ok ? 0 : 1;
		}

		public static int ForceBand(string[] args)
		{
			var band = SdkJobs.ConnectToy("FB-", "FB-00C4") as ForceBandToy;
			if (band == null)
				return SdkJobs.Fail("no band connected");
			var responses = new List<string>();
			// Subscribed before Run so replies to the calls below are captured; each is formatted
			// as its type and comma-joined key=value pairs, for example one ending "weap=blaster".
			band.ReceivedResponse += (s, e) => responses.Add(e.Response.Type + " " + string.Join(",", e.Response.Data.Select(d => d.Key + "=" + d.Value)));
			Run(band, () =>
			{
				band.Mode = ForceBandToy.SystemMode.ForceDriving;
				band.GestureEventsEnabled = true;
				band.ButtonEventsEnabled = true;
				band.SetEnabledWeaponMask(new List<ForceBandToy.Weapon> { ForceBandToy.Weapon.Saber, ForceBandToy.Weapon.Blaster }, ForceBandToy.Weapon.Blaster);
				band.SetCurrentWeapon(ForceBandToy.Weapon.Blaster);
				band.ReadCurrentWeapon();
				band.PlayHapticPattern(ForceBandToy.HapticPatternType.ShortBuzz, 2);
				band.SetPlayUnlockModes(new List<ForceBandToy.PlayMode> { ForceBandToy.PlayMode.CombatTraining });
				band.FindHolocronNow(1f, 0f, 2f, ForceBandToy.HolocronType.Rare);
				band.SetAudioVolume(200);
				band.ReadAudioVolume();
				band.PlayAudioFile(8, ForceBandToy.AudioPlaybackMode.Immediately);
				band.SetLED(0, 0, 255);
				band.ReadBatteryState();
			});
			foreach (var response in responses)
				Console.WriteLine("  reply " + response);
			// The two checks match the blaster chosen with SetCurrentWeapon and the volume of 200
			// set with SetAudioVolume.
			return responses.Any(r => r.Contains("weap=blaster")) && responses.Any(r => r.Contains("vol=200")) ? 0 : 1;
		}
	}
}
