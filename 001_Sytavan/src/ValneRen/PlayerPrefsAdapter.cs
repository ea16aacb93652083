using System;
using UnityEngine;

namespace ValneRen {

	/// <summary>
	/// Stored preferences by key. An enum key is stored under "Type.Member" (for example
	/// "Tutorial.Drive"), so members of the same name in two enums do not share a value; a string
	/// key is stored as it is. A bool is stored as the int 1 or 0.
	/// </summary>
	public static class PlayerPrefsAdapter
	{
		private static readonly IPlayerPrefsAdapter Adapter = new EnginePlayerPrefsAdapter();

		public static string KeyName(Enum key)
		{
			return key.GetType().Name + "." + key;
		}

		public static void SetInt(Enum key, int value) { Adapter.SetInt(key, value); }
		public static int GetInt(Enum key) { return Adapter.GetInt(key); }
		public static void SetString(Enum key, string value) { Adapter.SetString(key, value); }
		public static string GetString(Enum key) { return Adapter.GetString(key); }
		public static void SetBool(Enum key, bool value) { Adapter.SetBool(key, value); }
		public static bool GetBool(Enum key) { return Adapter.GetBool(key); }
		public static void SetFloat(Enum key, float value) { Adapter.SetFloat(key, value); }
		public static float GetFloat(Enum key) { return Adapter.GetFloat(key); }

		public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
		public static int GetInt(string key) { return PlayerPrefs.GetInt(key); }
		public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
		public static string GetString(string key) { return PlayerPrefs.GetString(key); }
		public static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }
		public static bool GetBool(string key) { return PlayerPrefs.GetInt(key) == 1; }
		public static void SetFloat(string key, float value) { PlayerPrefs.SetFloat(key, value); }
		public static float GetFloat(string key) { return PlayerPrefs.GetFloat(key); }

		/// <summary>
		/// The engine's PlayerPrefs behind the enum keys.
		/// </summary>
		private sealed class EnginePlayerPrefsAdapter : IPlayerPrefsAdapter
		{
			public void SetInt(Enum key, int value) { PlayerPrefsAdapter.SetInt(KeyName(key), value); }
			public int GetInt(Enum key) { return PlayerPrefsAdapter.GetInt(KeyName(key)); }
			public void SetString(Enum key, string value) { PlayerPrefsAdapter.SetString(KeyName(key), value); }
			public string GetString(Enum key) { return PlayerPrefsAdapter.GetString(KeyName(key)); }
			public void SetBool(Enum key, bool value) { PlayerPrefsAdapter.SetBool(KeyName(key), value); }
			public bool GetBool(Enum key) { return PlayerPrefsAdapter.GetBool(KeyName(key)); }
			public float GetFloat(Enum key) { return PlayerPrefsAdapter.GetFloat(KeyName(key)); }
			public void SetFloat(Enum key, float value) { PlayerPrefsAdapter.SetFloat(KeyName(key), value); }
		}
	}

	public static class SytavanPrefProvider
	{
		/// <summary>
		/// The enum of the same name as the category, such as ValneRen.Tutorial for Tutorial.
		/// </summary>
		public static Type GetKeyType(SytavanPrefKeyCategory category)
		{
			return typeof(SytavanPrefKeyCategory).Assembly.GetType("ValneRen." + category);
		}
	}

	/// <summary>
	/// A stored-preference key picked in the inspector: a category and a member of its enum.
	/// </summary>
	[Serializable]
	public class SytavanPrefEnumSelector
	{
		[SerializeField]
		private SytavanPrefKeyCategory _category;

		[SerializeField]
		private string _key;

		public Enum Key
		{
			get { return (Enum)Enum.Parse(SytavanPrefProvider.GetKeyType(_category), _key); }
		}
	}

	/// <summary>
	/// Marks a string field that holds a stored-preference key.
	/// </summary>
	public sealed class SytavanPrefAttribute : PropertyAttribute
	{
	}
}
