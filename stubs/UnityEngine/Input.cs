// Stand-in for the engine's keyboard input: the host presses and releases keys, and a key is "down"
// or "up" during the frame after.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Return = 13,
		Escape = 27,
		Space = 32
	}

	public static class Input
	{
		private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> _pendingDown = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> _pendingUp = new HashSet<KeyCode>();

		/// <summary>Where the pointer is on the screen; the host moves it.</summary>
		public static Vector3 mousePosition { get; set; }

		public static void PressKey(KeyCode key)
		{
			_pendingDown.Add(key);
		}

		public static void ReleaseKey(KeyCode key)
		{
			_pendingUp.Add(key);
		}

		public static bool GetKey(KeyCode key)
		{
			return _held.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return _down.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return _up.Contains(key);
		}

		internal static void BeginFrame()
		{
			_down.Clear();
			_up.Clear();
			_down.UnionWith(_pendingDown);
			_held.UnionWith(_pendingDown);
			_up.UnionWith(_pendingUp);
			_held.ExceptWith(_pendingUp);
			_pendingDown.Clear();
			_pendingUp.Clear();
		}
	}
}
