// Stand-in for the engine's scenes (UnityEngine.SceneManagement): a scene is a named set of root
// objects. Loading one runs the builder the host registered for its name (the scene's content),
// then raises sceneLoaded; a single load first destroys the other scenes' objects (but not those
// kept with DontDestroyOnLoad). An asynchronous load or unload finishes on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive
	}

	public struct Scene
	{
		internal string _name;

		public string name
		{
			get { return _name; }
		}

		public bool isLoaded
		{
			get { return _name != null && SceneManager._loaded.Contains(_name); }
		}

		public bool IsValid()
		{
			return isLoaded;
		}

		public GameObject[] GetRootGameObjects()
		{
			var n = _name;
			return EngineLoop.Live<GameObject>().Where(g => g.transform.parent == null && g._scene == n).ToArray();
		}

		public static bool operator ==(Scene a, Scene b)
		{
			return a._name == b._name;
		}

		public static bool operator !=(Scene a, Scene b)
		{
			return a._name != b._name;
		}

		public override bool Equals(object other)
		{
			return other is Scene && this == (Scene)other;
		}

		public override int GetHashCode()
		{
			return (_name ?? string.Empty).GetHashCode();
		}
	}

	public static class SceneManager
	{
		internal const string FirstScene = "Main";
		internal static readonly List<string> _loaded = new List<string> { FirstScene };
		private static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();
		private static string _active = FirstScene;
		internal static string _building;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;

		/// <summary>The scene new objects belong to: the one being built, else the active one.</summary>
		internal static string Current
		{
			get { return _building ?? _active; }
		}

		/// <summary>Says what a scene holds: the builder runs each time the scene is loaded.</summary>
		public static void RegisterBuilder(string sceneName, Action builder)
		{
			_builders[sceneName] = builder;
		}

		public static int sceneCount
		{
			get { return _loaded.Count; }
		}

		public static Scene GetActiveScene()
		{
			return new Scene { _name = _active };
		}

		public static Scene GetSceneAt(int index)
		{
			return new Scene { _name = _loaded[index] };
		}

		public static Scene GetSceneByName(string name)
		{
			return new Scene { _name = _loaded.Contains(name) ? name : null };
		}

		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.isLoaded)
				return false;
			var previous = GetActiveScene();
			_active = scene.name;
			if (activeSceneChanged != null)
				activeSceneChanged(previous, scene);
			return true;
		}

		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		/// <summary>
		/// The scene's content is built and sceneLoaded is raised before this call returns, unlike
		/// Unity, where the load completes on the next frame.
		/// </summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			var previous = GetActiveScene();
			if (mode == LoadSceneMode.Single)
			{
				foreach (var name in _loaded.ToList())
					Unload(name);
				_active = sceneName;
			}
			// An unregistered name still becomes a loaded, empty scene, unlike Unity, which logs
			// an error and loads nothing.
			if (!_loaded.Contains(sceneName))
				_loaded.Add(sceneName);
			Action builder;
			if (_builders.TryGetValue(sceneName, out builder))
			{
				_building = sceneName;
				try
				{
					builder();
				}
				finally
				{
					_building = null;
				}
			}
			var scene = new Scene { _name = sceneName };
			if (sceneLoaded != null)
				sceneLoaded(scene, mode);
			if (mode == LoadSceneMode.Single && activeSceneChanged != null)
				activeSceneChanged(previous, scene);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return LoadSceneAsync(sceneName, LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			var operation = new AsyncOperation();
			EngineLoop.NextFrame(() =>
			{
				LoadScene(sceneName, mode);
				operation.isDone = true;
			});
			return operation;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			var operation = new AsyncOperation();
			EngineLoop.NextFrame(() =>
			{
				Unload(sceneName);
				operation.isDone = true;
			});
			return operation;
		}

		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			return UnloadSceneAsync(scene.name);
		}

		private static void Unload(string sceneName)
		{
			if (!_loaded.Remove(sceneName))
				return;
			var scene = new Scene { _name = sceneName };
			foreach (var root in scene.GetRootGameObjects().Where(g => !g._dontDestroyOnLoad))
				EngineLoop.DestroyNow(root);
			if (sceneUnloaded != null)
				sceneUnloaded(scene);
		}

		internal static void Reset()
		{
			_loaded.Clear();
			_loaded.Add(FirstScene);
			_active = FirstScene;
			_building = null;
			sceneLoaded = null;
			sceneUnloaded = null;
			activeSceneChanged = null;
			_builders.Clear();
		}
	}
}

namespace UnityEngine
{
	public static class Resources
	{
		public static AsyncOperation UnloadUnusedAssets()
		{
			// Nothing is freed and the operation is done at once, unlike Unity, which unloads
			// unused assets asynchronously.
			return new AsyncOperation { isDone = true };
		}
	}
}
