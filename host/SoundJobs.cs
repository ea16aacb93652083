/*
 * Builds one inactive scene of the app's sound components and writes the English bank file and the
 * event localization file they read. It then activates the scene and fires each cue: a report, an
 * event's end, a touch, a slider move and the speaker switch. AkSoundEngine.Posted is counted from
 * a mark taken before the scene is built. The job passes when exactly seven events were posted,
 * the first being the greeting on its own object with the event ID chosen for the system language.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AssemblyCSharp;
using Cars.Audio;
using Cars.SMConditions;
using Cars.UI;
using Drive;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneBuilder;

namespace Host
{
	/// <summary>The app's sounds through the sound engine (Cars.Audio, SoundEffects, UI).</summary>
	public static class SoundJobs
	{
		public static IEnumerable<Job> All
		{
			get
			{
				yield return new Job("sounds", "the sound bank of the phone's language and the sound cues of the app", Sounds);
			}
		}

		public static int Sounds(string[] args)
		{
			EngineLoop.Reset();
			// The bank folder is named for the platform, Android or IOS, under LMQ_AppAudio in
			// persistent data.
			var banks = Path.Combine(Application.persistentDataPath, "LMQ_AppAudio", Application.platform == RuntimePlatform.Android ? "Android" : "IOS");
			Directory.CreateDirectory(banks);
			File.WriteAllBytes(Path.Combine(banks, "English_Soundbank.bnk"), new byte[256]);
			var localization = Path.Combine(Application.persistentDataPath, "LMQ_App");
			Directory.CreateDirectory(localization);
			// Under each <id> heading each line pairs a SystemLanguage number with an event ID.
			// For 1001, French (14) maps to 3001 and English (10) to 2001, and any other language
			// keeps 1001, as the final check expects.
			File.WriteAllText(Path.Combine(localization, "AkEventLocalizationData.txt"), "<1000>\n14,3000\n<1001>\n14,3001\n10,2001\n");
			var posted = AkSoundEngine.Posted.Count;
			var go = Inactive("Sounds");
			Add<LoadAudioBankBehaviour>(go, "_languageAudioBankName", Items(typeof(LoadAudioBankBehaviour), "LanguageAudioBankName",
				new object[] { "Language", SystemLanguage.English, "BankName", "English_Soundbank.bnk" }));
			var greeting = Add<LocalizedAkAmbient>(Inactive("Greeting", go), "eventID", 1001, "postOnStart", true);
			greeting.gameObject.AddComponent<AkGameObj>();
			var button = Add<SendReportBehaviour>(go);
			var chime = Add<AkAmbient>(Inactive("Chime", go), "eventID", 1002);
			Add<PostEventOnMonitorReported>(go, "_monitor", button, "_soundEvent", chime);
			var chimeEnded = Add<ReportOnWwiseCallbackBehaviour>(go, "_event", chime, "_callbackType", AkCallbackType.AK_EndOfEvent);
			chimeEnded.Reported += (s, e) => ConnectionJobs.Print("the chime ended");
			var engine = Add<AkEvent>(Inactive("Engine", go), "eventID", 1003);
			var exhaust = Add<AkEvent>(Inactive("Exhaust", go), "eventID", 1004);
			Add<PostEventOnWWiseCallbackBehaviour>(go, "_eventToListenTo", engine, "_callbackType", AkCallbackType.AK_EndOfEvent, "_eventToPost", exhaust);
			var wrapper = Add<EventHandlerWrapperBehaviour>(go, "_targetObject", go, "_targetType", new TypeReferences.ClassTypeReference(typeof(SendReportBehaviour)), "_eventName", "Reported", "_passthroughSender", false);
			var honk = Add<AkAmbient>(Inactive("Honk", go), "eventID", 1005);
			Add<SoundEventCollectionBehaviour>(go, "_callbackEventSoundPairs", List(Items(typeof(SoundEventCollectionBehaviour), "WwiseEventCallbackPair",
				new object[] { "WwiseEvent", honk, "Callback", wrapper })));
			DriveJobs.MainCamera();
			var pad = DriveJobs.Widget("TouchPad", 0f, 0f, 200f);
			var drag = Add<DragTouchBehaviour>(pad, "_cameraContainer", Add<MainCameraContainerBehaviour>(pad));
			Add<global::UI.DragTouchSoundsBehaviour>(pad, "_dragTouch", drag, "_touchStartedSfx", Add<AkAmbient>(Inactive("Tick", go), "eventID", 1006), "_touchEndedSfx", Add<AkAmbient>(Inactive("Tock", go), "eventID", 1007));
			var slider = Add<Slider>(go);
			slider.maxValue = 100f;
			Add<SetRTPCValueFromSliderBehaviour>(go, "_slider", slider, "_rtpcString", "SoundFX_Volume", "_sytavanPrefKey", BaseJobs.Pref(ValneRen.SytavanPrefKeyCategory.Settings, "SoundFX_Volume"));
			var speaker = Add<SoundEffects.ForceIphoneSpeakerBehaviour>(go);
			// Both objects are activated only after every component's fields are set, so each
			// component starts with its full setup.
			go.SetActive(true);
			pad.SetActive(true);
			EngineLoop.Frame();
			Console.WriteLine("the greeting plays as event {0} in {1}", greeting.eventID, Application.systemLanguage);
			Console.WriteLine("a button report plays the chime; the engine's end plays the exhaust");
			button.SendReport();
			engine.HandleEvent(null);
			// Time runs just past one event's length so the end-of-event callbacks that the chime
			// and engine cues wait for can come in.
			EngineLoop.RunFor(AkSoundEngine.EventSeconds + 0.1f);
			Console.WriteLine("a touch on the pad");
			var touch = DriveJobs.Touch(0f, 0f);
			drag.OnPointerDown(touch);
			drag.OnPointerUp(touch);
			Console.WriteLine("sound level slider to 70");
			slider.value = 70f;
			speaker.ForceToSpeaker();
			speaker.RestoreSpeakerDefaults();
			// Prints the RTPC value the slider set and the volume saved under the settings key.
			Console.WriteLine("  level {0}, saved {1}", AkSoundEngine.RTPCValues["SoundFX_Volume"], ValneRen.PlayerPrefsAdapter.GetInt(ValneRen.Settings.SoundFX_Volume));
			return AkSoundEngine.Posted.Count - posted == 7 && AkSoundEngine.Posted[posted] == greeting.eventID + " on Greeting" && greeting.eventID == (Application.systemLanguage == SystemLanguage.French ? 3001 : Application.systemLanguage == SystemLanguage.English ? 2001 : 1001) ? 0 : 1;
		}
	}
}
