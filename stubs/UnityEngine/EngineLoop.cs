// Stand-in for the engine's player loop: the one class the host and the tests drive. It runs frames
// (Start, Update, coroutines, LateUpdate, end of frame, destruction), sends the engine's messages by
// name, pauses and quits.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		private static readonly List<Object> _live = new List<Object>();
		private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		private static readonly List<KeyValuePair<Object, float>> _toDestroy = new List<KeyValuePair<Object, float>>();
		private static readonly List<Action> _nextFrame = new List<Action>();
		private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> _messages = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		/// <summary>Seconds of game time one frame lasts.</summary>
		public static float FrameSeconds = 1f / 30f;

		/// <summary>Exceptions thrown by the project's messages and coroutines; the engine logs them and goes on.</summary>
		public static readonly List<Exception> Errors = new List<Exception>();

		public static bool IsQuitting { get; private set; }

		/// <summary>A prefab asset: an active object outside every scene, which gets no messages
		/// and is not found; Instantiate makes scene objects of it.</summary>
		public static GameObject Prefab(string name)
		{
			var go = new GameObject(name);
			go._asset = true;
			go._scene = null;
			return go;
		}

		internal static void Register(Object o)
		{
			_live.Add(o);
		}

		internal static IEnumerable<T> Live<T>() where T : Object
		{
			return _live.Where(o => !o._destroyed && !((o as GameObject ?? (o as Component)?.gameObject)?.transform.root.gameObject._asset ?? false)).OfType<T>().ToList();
		}

		#region Messages

		/// <summary>Calls a message by name on a component: private ones and those of base classes too.</summary>
		public static object Send(Object target, string message, params object[] args)
		{
			var method = Find(target.GetType(), message, args.Length);
			if (method == null)
				return null;
			try
			{
				return method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException);
				return null;
			}
		}

		private static MethodInfo Find(Type type, string message, int argCount)
		{
			var key = new KeyValuePair<Type, string>(type, message + argCount);
			MethodInfo method;
			if (_messages.TryGetValue(key, out method))
				return method;
			for (var t = type; t != null && method == null; t = t.BaseType)
				method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == message && m.GetParameters().Length == argCount && !m.IsAbstract);
			return _messages[key] = method;
		}

		internal static void Report(Exception e)
		{
			Errors.Add(e);
			Debug.LogException(e);
		}

		/// <summary>Brings the object's components in line with its state: Awake on first activation,
		/// OnEnable when active and enabled, OnDisable when not.</summary>
		internal static void Refresh(GameObject go)
		{
			foreach (var t in go.transform.SelfAndDescendants().ToList())
				foreach (var c in t.gameObject._components.ToList())
					Refresh(c);
		}

		internal static void Refresh(Component c)
		{
			if (c._destroyed || c is Transform)
				return;
			if (!c.gameObject.activeInHierarchy)
			{
				if (c._enabledCalled)
				{
					c._enabledCalled = false;
					Send(c, "OnDisable");
				}
				return;
			}
			if (!c._awoken)
			{
				c._awoken = true;
				Send(c, "Awake");
				if (c._destroyed)
					return;
			}
			var want = !(c is Behaviour) || ((Behaviour)c).enabled;
			if (want && !c._enabledCalled)
			{
				c._enabledCalled = true;
				Send(c, "OnEnable");
			}
			else if (!want && c._enabledCalled)
			{
				c._enabledCalled = false;
				Send(c, "OnDisable");
			}
		}

		#endregion

		#region Frames

		/// <summary>Runs one frame of <paramref name="seconds"/> (FrameSeconds when not given).</summary>
		public static void Frame(float seconds = -1f)
		{
			Time.Advance(seconds < 0 ? FrameSeconds : seconds);
			Input.BeginFrame();
			Networking.UnityWebRequest.Pump();
			var pending = _nextFrame.ToList();
			_nextFrame.Clear();
			foreach (var action in pending)
				action();
			foreach (var c in Behaviours().Where(c => !c._started).ToList())
			{
				if (c._destroyed || !c._enabledCalled)
					continue;
				c._started = true;
				var routine = Send(c, "Start") as IEnumerator;
				if (routine != null && !c._destroyed)
					StartCoroutine((MonoBehaviour)c, routine);
			}
			foreach (var c in Behaviours().Where(c => c._started).ToList())
				if (c._enabledCalled && !c._destroyed)
					Send(c, "Update");
			StepCoroutines(false);
			foreach (var c in Behaviours().Where(c => c._started).ToList())
				if (c._enabledCalled && !c._destroyed)
					Send(c, "LateUpdate");
			StepCoroutines(true);
			foreach (var pair in _toDestroy.Where(p => p.Value <= Time.time).ToList())
			{
				_toDestroy.Remove(pair);
				DestroyNow(pair.Key);
			}
		}

		/// <summary>Work the engine finishes at the start of the next frame (asynchronous loads).</summary>
		internal static void NextFrame(Action action)
		{
			_nextFrame.Add(action);
		}

		public static void Frames(int count)
		{
			for (var i = 0; i < count; i++)
				Frame();
		}

		/// <summary>Runs frames for the given seconds of frame time.</summary>
		public static void RunFor(float seconds)
		{
			var end = Time.unscaledTime + seconds;
			while (Time.unscaledTime < end - 1e-4f)
				Frame(Math.Min(FrameSeconds, end - Time.unscaledTime));
		}

		/// <summary>Runs frames until the condition holds; false if it did not within the given seconds of frame time.</summary>
		public static bool RunUntil(Func<bool> condition, float maxSeconds = 10f)
		{
			var end = Time.unscaledTime + maxSeconds;
			while (!condition())
			{
				if (Time.unscaledTime >= end)
					return false;
				Frame();
			}
			return true;
		}

		private static IEnumerable<Component> Behaviours()
		{
			return _live.OfType<MonoBehaviour>().Where(c => !c._destroyed).ToList();
		}

		/// <summary>The application going to the background (true) or coming back (false).</summary>
		public static void Pause(bool paused)
		{
			foreach (var c in Behaviours().Where(c => c._enabledCalled))
				Send(c, "OnApplicationPause", paused);
		}

		/// <summary>Quits: OnApplicationQuit, then every object is destroyed.</summary>
		public static void Quit()
		{
			IsQuitting = true;
			foreach (var c in Behaviours().Where(c => c._enabledCalled))
				Send(c, "OnApplicationQuit");
			foreach (var go in Live<GameObject>().Where(g => g.transform.parent == null))
				DestroyNow(go);
			_coroutines.Clear();
			_toDestroy.Clear();
			IsQuitting = false;
		}

		/// <summary>Quits and starts afresh, with time at zero: each test and each job starts here.</summary>
		public static void Reset()
		{
			Quit();
			_live.Clear();
			_nextFrame.Clear();
			Errors.Clear();
			Time.Reset();
			SceneManagement.SceneManager.Reset();
		}

		#endregion

		#region Destruction

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			_toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj._destroyed)
				return;
			var go = obj as GameObject;
			if (go == null && obj is Transform)
				go = ((Transform)obj).gameObject;
			if (go != null)
			{
				foreach (var child in go.transform._children.ToList())
					DestroyNow(child.gameObject);
				foreach (var c in go._components.Where(c => !(c is Transform)).ToList())
					DestroyNow(c);
				go.transform.SetParent(null, false);
				go.transform._destroyed = true;
				go._destroyed = true;
				_live.Remove(go.transform);
				_live.Remove(go);
				return;
			}
			var component = (Component)obj;
			if (component._enabledCalled)
			{
				component._enabledCalled = false;
				Send(component, "OnDisable");
			}
			if (component._awoken)
				Send(component, "OnDestroy");
			component._destroyed = true;
			component.gameObject._components.Remove(component);
			_live.Remove(component);
			_coroutines.RemoveAll(co => co.Owner == component);
		}

		#endregion

		#region Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine(owner, routine);
			_coroutines.Add(co);
			co.Step();
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (var co in _coroutines.Where(c => c.Owner == owner && (routine == null || c.Routine == routine)).ToList())
				co.Stop();
		}

		internal static void Finished(Coroutine co)
		{
			_coroutines.Remove(co);
		}

		private static void StepCoroutines(bool endOfFrame)
		{
			foreach (var co in _coroutines.ToList())
			{
				if (co.Done)
					continue;
				if (co.Owner._destroyed || !co.Owner.gameObject.activeInHierarchy)
				{
					co.Stop();
					continue;
				}
				if (co.Ready(endOfFrame))
					co.Step();
			}
		}

		#endregion
	}
}
