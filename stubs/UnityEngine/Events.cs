// Stand-in for the engine's UnityEvent and UnityAction (UnityEngine.Events).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	public abstract class UnityEventBase
	{
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		private readonly List<UnityAction> _listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { _listeners.Add(call); }
		/// <summary>
		/// List.Remove drops only the first matching entry of a listener added more than once,
		/// while Unity removes every matching entry.
		/// </summary>
		public void RemoveListener(UnityAction call) { _listeners.Remove(call); }
		public void RemoveAllListeners() { _listeners.Clear(); }

		public void Invoke()
		{
			foreach (var listener in _listeners.ToArray())
				listener();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { _listeners.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { _listeners.Remove(call); }
		public void RemoveAllListeners() { _listeners.Clear(); }

		public void Invoke(T0 arg0)
		{
			foreach (var listener in _listeners.ToArray())
				listener(arg0);
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		private readonly List<UnityAction<T0, T1>> _listeners = new List<UnityAction<T0, T1>>();

		public void AddListener(UnityAction<T0, T1> call) { _listeners.Add(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { _listeners.Remove(call); }
		public void RemoveAllListeners() { _listeners.Clear(); }

		public void Invoke(T0 arg0, T1 arg1)
		{
			foreach (var listener in _listeners.ToArray())
				listener(arg0, arg1);
		}
	}
}
