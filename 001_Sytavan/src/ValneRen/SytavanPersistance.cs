/*
 * Declares the enum vocabulary for stored preferences: SytavanPrefKeyCategory names eleven groups,
 * each matched by an enum type of the same name in this file. IPlayerPrefsAdapter reads and writes
 * int, string, bool and float values keyed by any System.Enum value. The interface holds no state,
 * and how a key becomes a storage entry depends on whatever implements it.
 */
using System;
using UnityEngine;

namespace ValneRen {
	
	public enum SytavanPrefKeyCategory
	{
		AppStats,
		FTUE,
		AppRatingStatus,
		Tutorial,
		BundleID,
		BundleVersion,
		DataPath,
		Settings,
		AssetVersion,
		ToyStats,
		Achievements
	}

	public enum AppStats
	{
		LaunchCount,
		Declined,
		InitialConnectionComplete,
		BluetoothConnected,
		MusicVolume,
		SoundFXVolume,
		UpdatedAudioCRC,
		PendingLanguageInfo,
		LanguageSelectionSeen,
		HasDeclinedRating,
		HasRated,
		LegalTermsAccepted
	}

	public enum FTUE
	{
		FTUE_SequenceSeen,
		FTUE_LanguageSelection
	}

	public enum AppRatingStatus
	{
		Done
	}

	public enum Tutorial
	{
		Drive,
		PitStop,
		ActingStudio
	}

	/// <summary>
	/// Every accessor takes System.Enum, so any enum member is accepted at compile time and boxed
	/// on the call; nothing ties a key to the value type stored under it.
	/// </summary>
	public interface IPlayerPrefsAdapter
	{
		void SetInt(Enum key, int value);

		int GetInt(Enum key);

		void SetString(Enum key, string value);

		string GetString(Enum key);

		void SetBool(Enum key, bool value);

		bool GetBool(Enum key);

		float GetFloat(Enum key);

		void SetFloat(Enum key, float value);
	}

	public enum BundleID
	{
		LMQ_App,
		LMQ_AppAudio,
		LMQ_FirmwareNordic,
		LMQ_FirmwareST,
		LMQ_Animation,
		LMQ_RobotAudio
	}

	/// <summary>
	/// Lists the same names in the same order as BundleID, so matching members also share integer
	/// values; only the enum type tells such keys apart.
	/// </summary>
	public enum BundleVersion
	{
		LMQ_App,
		LMQ_AppAudio,
		LMQ_FirmwareNordic,
		LMQ_FirmwareST,
		LMQ_Animation,
		LMQ_RobotAudio
	}

	public enum DataPath
	{
		Animations,
		AnimationData,
		AnimationManifest,
		Localization,
		FirmwareST,
		FirmwareNordic,
		AppAudio,
		AnimationDataMap,
		RobotAudio,
		FirmwareAudioNordic
	}

	public enum Settings
	{
		HeadlightsOn,
		SleepWhileCharging,
		SoundFX_Volume,
		Music_Volume,
		Toy_Volume,
		RC_Controls_On
	}

	public enum AssetVersion
	{
		ST_Version,
		Nordic_Version
	}

	public enum ToyStats
	{
		Volume,
		MainAppCorrupt,
		PendingSTVersion,
		PendingNordicVersion,
		ToyName,
		AnimationVersion
	}

	/// <summary>
	/// Members take implicit values from 0, so inserting one before the end shifts every later
	/// value.
	/// </summary>
	public enum Achievements
	{
		achieve_psp1,
		achieve_psp2,
		achieve_psp3,
		achieve_psp4,
		achieve_psp5,
		achieve_psp6,
		achieve_psp7,
		achieve_psp8,
		achieve_psp9,
		achieve_garage1,
		achieve_garage2,
		achieve_actingstudio1,
		achieve_actingstudio2,
		achieve_actingstudio3,
		achieve_actingstudio4,
		achieve_actingstudio5,
		achieve_actingstudio6,
		achieve_actingstudio7,
		achieve_driving1,
		achieve_driving2,
		achieve_driving3,
		achieve_driving4,
		achieve_racingpsp1,
		achieve_racingpsp2,
		achieve_racingpsp3,
		achieve_racingpsp4,
		achieve_racing1,
		achieve_racing2,
		achieve_racing3,
		achieve_racing4,
		achieve_racing5,
		achieve_racing6,
		trophy_fireball,
		trophy_thunderhollow,
		trophy_thomasvillle,
		trophy_piston
	}
}
