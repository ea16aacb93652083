using System;

namespace Settings
{
	/// <summary>
	/// Typed get and set of int, string, bool and float settings keyed by enum values. Each getter
	/// takes a default value, and the interface also exposes a default key and a bool default.
	/// </summary>
	public interface IPlayerPrefsAdapter
	{
		System.Enum DefaultKey { get; set; }

		bool DefaultValue { get; }

		void SetInt(Enum key, int value);
		int GetInt(Enum key, int defaultValue);

		void SetString(Enum key, string value);
		string GetString(Enum key, string defaultValue);

		void SetBool(Enum key, bool value);
		bool GetBool(Enum key, bool defaultValue);

		float GetFloat (Enum key, float defaultValue);
		void SetFloat (Enum key, float value);
	}
}
