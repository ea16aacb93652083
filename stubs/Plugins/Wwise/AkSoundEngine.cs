// Stand-in for the Wwise sound engine plug-in: posting an event logs it and "plays" it for
// AkSoundEngine.EventSeconds of game time, then calls the end-of-event callback when one was asked
// for. Banks load and unload without sound; RTPC values are kept.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum AKRESULT
{
	AK_Success = 1,
	AK_Fail = 2
}

[Flags]
public enum AkCallbackType
{
	AK_EndOfEvent = 0x1,
	AK_EndOfDynamicSequenceItem = 0x2,
	AK_Marker = 0x4,
	AK_Duration = 0x8,
	AK_MusicSyncBeat = 0x100,
	AK_MusicSyncBar = 0x200
}

public static class AkCallbackManager
{
	public delegate void EventCallback(object in_cookie, AkCallbackType in_type, object in_info);
}

public static class AkSoundEngine
{
	private sealed class Playing
	{
		public uint Id;
		public float EndTime;
		public uint Flags;
		public AkCallbackManager.EventCallback Callback;
		public object Cookie;
	}

	private static readonly List<Playing> _playing = new List<Playing>();
	private static uint _nextPlayingId;

	/// <summary>How long a posted event plays, in seconds of game time.</summary>
	public static float EventSeconds = 1f;

	/// <summary>Every event posted, as "event id on object name".</summary>
	public static readonly List<string> Posted = new List<string>();

	/// <summary>The RTPC values set, by name.</summary>
	public static readonly Dictionary<string, float> RTPCValues = new Dictionary<string, float>();

	public static uint PostEvent(uint in_eventID, GameObject in_gameObjectID)
	{
		return PostEvent(in_eventID, in_gameObjectID, 0, null, null);
	}

	public static uint PostEvent(uint in_eventID, GameObject in_gameObjectID, uint in_uFlags, AkCallbackManager.EventCallback in_pfnCallback, object in_pCookie)
	{
		var line = in_eventID + " on " + (in_gameObjectID == null ? "nothing" : in_gameObjectID.name);
		Posted.Add(line);
		Debug.Log("Wwise: posted event " + line);
		var playing = new Playing { Id = ++_nextPlayingId, EndTime = Time.time + EventSeconds, Flags = in_uFlags, Callback = in_pfnCallback, Cookie = in_pCookie };
		if (in_pfnCallback != null && (in_uFlags & (uint)AkCallbackType.AK_EndOfEvent) != 0)
		{
			_playing.Add(playing);
			Pump.Ensure();
		}
		return playing.Id;
	}

	public static void StopAll()
	{
		Debug.Log("Wwise: stop all");
		FinishWhere(p => true);
	}

	public static AKRESULT SetRTPCValue(string in_pszRtpcName, float in_value)
	{
		RTPCValues[in_pszRtpcName] = in_value;
		return AKRESULT.AK_Success;
	}

	/// <summary>The 32-bit FNV-1 hash of the lower-case name, as Wwise makes its ids.</summary>
	public static uint GetIDFromString(string in_pszString)
	{
		unchecked
		{
			var hash = 2166136261u;
			foreach (var b in System.Text.Encoding.UTF8.GetBytes(in_pszString.ToLowerInvariant()))
				hash = (hash * 16777619u) ^ b;
			return hash;
		}
	}

	public static AKRESULT LoadBank(IntPtr in_pInMemoryBankPtr, uint in_uInMemoryBankSize, out uint out_bankID)
	{
		out_bankID = in_pInMemoryBankPtr == IntPtr.Zero || in_uInMemoryBankSize == 0 ? 0 : ++_nextPlayingId;
		Debug.Log("Wwise: " + (out_bankID == 0 ? "no bank loaded" : "loaded bank " + out_bankID + " of " + in_uInMemoryBankSize + " bytes"));
		return out_bankID == 0 ? AKRESULT.AK_Fail : AKRESULT.AK_Success;
	}

	public static AKRESULT UnloadBank(uint in_bankID, IntPtr in_pInMemoryBankPtr)
	{
		Debug.Log("Wwise: unloaded bank " + in_bankID);
		return AKRESULT.AK_Success;
	}

	private static void FinishWhere(Func<Playing, bool> done)
	{
		foreach (var p in _playing.Where(done).ToList())
		{
			_playing.Remove(p);
			p.Callback(p.Cookie, AkCallbackType.AK_EndOfEvent, null);
		}
	}

	/// <summary>Ends the events whose time is up, each frame.</summary>
	private sealed class Pump : MonoBehaviour
	{
		private static Pump _instance;

		public static void Ensure()
		{
			if (_instance == null)
			{
				_instance = new GameObject("AkSoundEngine").AddComponent<Pump>();
				DontDestroyOnLoad(_instance.gameObject);
			}
		}

		private void Update()
		{
			FinishWhere(p => p.EndTime <= Time.time);
		}

		private void OnDestroy()
		{
			_playing.Clear();
		}
	}
}

/// <summary>A Wwise event placed on an object: its id and the callbacks asked for.</summary>
public class AkEvent : MonoBehaviour
{
	public int eventID;

	public AkEventCallbackData m_callbackData;

	/// <summary>Set by a scene whose event is triggered by its object's start, the one trigger
	/// this stand-in plays.</summary>
	public bool postOnStart;

	protected void Start()
	{
		if (postOnStart)
			HandleEvent(null);
	}

	/// <summary>Posts the event on the object, as its trigger does; the methods named in its
	/// callback data are called on their objects when the callbacks come.</summary>
	public virtual void HandleEvent(GameObject in_gameObject)
	{
		var target = in_gameObject != null ? in_gameObject : gameObject;
		if (m_callbackData == null || m_callbackData.callbackFunc.Count == 0)
		{
			AkSoundEngine.PostEvent((uint)eventID, target);
			return;
		}
		var flags = (uint)m_callbackData.callbackFlags.Aggregate(0, (all, flag) => all | flag);
		AkSoundEngine.PostEvent((uint)eventID, target, flags, (cookie, type, info) =>
		{
			for (var i = 0; i < m_callbackData.callbackFunc.Count && i < m_callbackData.callbackGameObj.Count; i++)
				foreach (var component in m_callbackData.callbackGameObj[i].GetComponents<MonoBehaviour>())
				{
					var method = component.GetType().GetMethod(m_callbackData.callbackFunc[i], System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
					if (method != null)
						method.Invoke(component, new[] { cookie, type, info });
				}
		}, target);
	}
}

public class AkAmbient : AkEvent
{
}

public class AkGameObj : MonoBehaviour
{
}

public class AkEventCallbackData : ScriptableObject
{
	public List<int> callbackFlags = new List<int>();

	public List<string> callbackFunc = new List<string>();

	public List<GameObject> callbackGameObj = new List<GameObject>();

	public int uFlags;

	/// <summary>The component whose method callbackFunc names, and its type.</summary>
	public Type componentType;

	public MonoBehaviour componentInstance;
}
