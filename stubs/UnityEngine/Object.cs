// Stand-in for the engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		private static int _nextId;
		private readonly int _id = ++_nextId;
		private string _name = string.Empty;
		internal bool _destroyed;

		public virtual string name
		{
			get { return _name; }
			set { _name = value; }
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID()
		{
			return _id;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		internal static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o._destroyed;
		}

		/// <summary>A destroyed object compares equal to null, as in the engine.</summary>
		public static bool operator ==(Object a, Object b)
		{
			return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public override bool Equals(object other)
		{
			var o = other as Object;
			return other == null ? IsNull(this) : !ReferenceEquals(o, null) && this == o;
		}

		public override int GetHashCode()
		{
			return _id;
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		/// <summary>Destroys at the end of the frame, or after <paramref name="t"/> seconds.</summary>
		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj))
				EngineLoop.ScheduleDestroy(obj, t);
		}

		public static void DestroyObject(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void DestroyObject(Object obj, float t)
		{
			Destroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!IsNull(obj))
				EngineLoop.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
			{
				go = go.transform.root.gameObject;
				go._dontDestroyOnLoad = true;
				go._scene = "DontDestroyOnLoad";
			}
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Clone(original, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloner.Clone(original, parent);
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, null);
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return FindObjectsOfType<T>().FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return EngineLoop.Live<T>().Where(o => (o as GameObject ?? (o as Component)?.gameObject)?.activeInHierarchy ?? true).ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		internal bool _dontDestroyOnLoad;
		internal bool _asset;
		internal string _scene = SceneManagement.SceneManager.Current;
		private Transform _transform;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			_transform = (Transform)Attach(this, typeof(Transform));
			EngineLoop.Register(this);
			foreach (var type in components)
				AddComponent(type);
		}

		public Transform transform
		{
			get { return _transform; }
		}

		/// <summary>A UI object: its Transform becomes a RectTransform, keeping its place in the hierarchy.</summary>
		private RectTransform BecomeRect()
		{
			var old = _transform;
			var rect = new RectTransform { _gameObject = this, localPosition = old.localPosition, localScale = old.localScale };
			_components[_components.IndexOf(old)] = rect;
			_transform = rect;
			EngineLoop.Register(rect);
			var parent = old.parent;
			foreach (var child in old._children.ToList())
				child.SetParent(rect, false);
			old.SetParent(null, false);
			old._destroyed = true;
			rect.SetParent(parent, false);
			return rect;
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		/// <summary>
		/// Any string is accepted here, and CompareTag and the tag searches just compare strings.
		/// Unity throws when a tag that is not defined in the project is assigned.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public int layer { get; set; }

		public SceneManagement.Scene scene
		{
			get { return new SceneManagement.Scene { _name = _transform.root.gameObject._scene }; }
		}

		public bool activeSelf
		{
			get { return _activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (var t = _transform; t != null; t = t.parent)
					if (!t.gameObject._activeSelf || t.gameObject._asset)
						return false;
				return !_destroyed;
			}
		}

		public bool CompareTag(string value)
		{
			return tag == value;
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value)
				return;
			_activeSelf = value;
			EngineLoop.Refresh(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		/// <summary>Adds a component; on an active object it gets Awake and OnEnable at once.</summary>
		public Component AddComponent(Type componentType)
		{
			var c = Attach(this, componentType);
			EngineLoop.Refresh(c);
			return c;
		}

		internal static Component Attach(GameObject go, Type componentType)
		{
			if (componentType == typeof(RectTransform) && go._transform != null && !(go._transform is RectTransform))
				return go.BecomeRect();
			var c = (Component)Activator.CreateInstance(componentType, true);
			Cloner.InitDefaults(c, 0);
			c._gameObject = go;
			go._components.Add(c);
			EngineLoop.Register(c);
			return c;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			return _components.FirstOrDefault(c => !IsNull(c) && type.IsInstanceOfType(c));
		}

		public T[] GetComponents<T>()
		{
			return _components.Where(c => !IsNull(c)).OfType<T>().ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			return _components.Where(c => !IsNull(c) && type.IsInstanceOfType(c)).ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return _transform.SelfAndDescendants()
				.Where(t => includeInactive || t.gameObject.activeInHierarchy)
				.SelectMany(t => t.gameObject.GetComponents(type)).ToArray();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return _transform.SelfAndDescendants()
				.Where(t => includeInactive || t.gameObject.activeInHierarchy)
				.SelectMany(t => t.gameObject.GetComponents<T>()).ToArray();
		}

		/// <summary>
		/// Inactive objects on the way up are searched too in this stub. Unity's
		/// GetComponentInParent without includeInactive only returns components on active objects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (var t = _transform; t != null; t = t.parent)
			{
				var c = t.gameObject.GetComponent<T>();
				if (c != null)
					return c;
			}
			return default(T);
		}

		/// <summary>
		/// Collects from inactive objects as well, unlike Unity's default, which leaves inactive
		/// objects out.
		/// </summary>
		public T[] GetComponentsInParent<T>()
		{
			var found = new List<T>();
			for (var t = _transform; t != null; t = t.parent)
				found.AddRange(t.gameObject.GetComponents<T>());
			return found.ToArray();
		}

		/// <summary>Finds an active object by name, or by a path of names separated by '/'.</summary>
		public static GameObject Find(string name)
		{
			// Trimming drops a leading '/', so "/A" also matches an A that has a parent. In Unity
			// a leading '/' matches only objects at the root.
			var parts = name.Trim('/').Split('/');
			foreach (var go in EngineLoop.Live<GameObject>())
			{
				if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy)
					continue;
				var t = go.transform;
				var match = true;
				for (var i = parts.Length - 2; i >= 0 && match; i--)
				{
					t = t.parent;
					match = t != null && t.name == parts[i];
				}
				if (match)
					return go;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectsWithTag(tag).FirstOrDefault();
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return EngineLoop.Live<GameObject>().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject _gameObject;
		internal bool _awoken;
		internal bool _enabledCalled;
		internal bool _started;

		public GameObject gameObject
		{
			get { return _gameObject; }
		}

		public Transform transform
		{
			get { return _gameObject.transform; }
		}

		public override string name
		{
			get { return _gameObject.name; }
			set { _gameObject.name = value; }
		}

		public string tag
		{
			get { return _gameObject.tag; }
			set { _gameObject.tag = value; }
		}

		public bool CompareTag(string value)
		{
			return _gameObject.CompareTag(value);
		}

		public T GetComponent<T>()
		{
			return _gameObject.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return _gameObject.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return _gameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return _gameObject.GetComponentInChildren<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return _gameObject.GetComponentInChildren<T>(includeInactive);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return _gameObject.GetComponentsInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return _gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return _gameObject.GetComponentInParent<T>();
		}

		public T[] GetComponentsInParent<T>()
		{
			return _gameObject.GetComponentsInParent<T>();
		}
	}

	public class Behaviour : Component
	{
		private bool _enabled = true;

		/// <summary>Setting it calls OnEnable or OnDisable when the object is active.</summary>
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value)
					return;
				_enabled = value;
				EngineLoop.Refresh(this);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return _enabled && gameObject.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>Runs the routine at once up to its first yield; it goes on in the frames after.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return EngineLoop.StartCoroutine(this, routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
				routine.Stop();
		}

		public void StopCoroutine(IEnumerator routine)
		{
			EngineLoop.StopCoroutines(this, routine);
		}

		public void StopAllCoroutines()
		{
			EngineLoop.StopCoroutines(this, null);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	public class Transform : Component, IEnumerable
	{
		private Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();

		public Vector3 localPosition { get; set; }

		public Vector3 localScale { get; set; } = Vector3.one;

		/// <summary>The rotation in degrees about each axis, as kept; nothing here turns by it.</summary>
		public Vector3 eulerAngles { get; set; }

		/// <summary>
		/// Always world +z in this stub, whatever eulerAngles holds. Unity's forward turns with the
		/// rotation.
		/// </summary>
		public Vector3 forward
		{
			get { return new Vector3(0f, 0f, 1f); }
		}

		/// <summary>
		/// The world position is only the sum of local positions up the parent chain. Parent scale
		/// and rotation, which Unity applies, are left out: a child at (1,0,0) under a parent at
		/// (5,0,0) with scale 2 is at (6,0,0) here and at (7,0,0) in Unity.
		/// </summary>
		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.position + localPosition; }
			set { localPosition = _parent == null ? value : value - _parent.position; }
		}

		/// <summary>A point of this transform's space in the world (no rotation here).</summary>
		public Vector3 TransformPoint(Vector3 point)
		{
			return position + new Vector3(point.x * localScale.x, point.y * localScale.y, point.z * localScale.z);
		}

		public Transform parent
		{
			get { return _parent; }
			set { SetParent(value); }
		}

		public Transform root
		{
			get { return _parent == null ? this : _parent.root; }
		}

		public int childCount
		{
			get { return _children.Count; }
		}

		public void SetParent(Transform newParent)
		{
			SetParent(newParent, true);
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			var world = position;
			if (_parent != null)
				_parent._children.Remove(this);
			_parent = newParent;
			if (newParent != null)
				newParent._children.Add(this);
			if (worldPositionStays)
				position = world;
			EngineLoop.Refresh(gameObject);
		}

		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException here. Unity throws
		/// its own exception with a "Transform child out of bounds" message.
		/// </summary>
		public Transform GetChild(int index)
		{
			return _children[index];
		}

		/// <summary>
		/// A root object gives 0 here. In Unity it gives its place among the scene's root objects.
		/// </summary>
		public int GetSiblingIndex()
		{
			return _parent == null ? 0 : _parent._children.IndexOf(this);
		}

		/// <summary>
		/// Does nothing for a root object here. Unity reorders the scene's root objects.
		/// </summary>
		public void SetSiblingIndex(int index)
		{
			if (_parent == null)
				return;
			_parent._children.Remove(this);
			_parent._children.Insert(Math.Max(0, Math.Min(index, _parent._children.Count)), this);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		/// <summary>Finds a child by name, or by a path of names separated by '/'.</summary>
		public Transform Find(string n)
		{
			var t = this;
			foreach (var part in n.Split('/'))
			{
				t = t._children.FirstOrDefault(c => c.name == part);
				if (t == null)
					return null;
			}
			return t;
		}

		public bool IsChildOf(Transform other)
		{
			for (var t = this; t != null; t = t._parent)
				if (t == other)
					return true;
			return false;
		}

		public IEnumerator GetEnumerator()
		{
			return _children.ToList().GetEnumerator();
		}

		internal IEnumerable<Transform> SelfAndDescendants()
		{
			yield return this;
			foreach (var child in _children.ToList())
				foreach (var t in child.SelfAndDescendants())
					yield return t;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DisallowMultipleComponent : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		/// <summary>
		/// The types are dropped, so AddComponent here never adds the required components, which
		/// Unity adds along with the component.
		/// </summary>
		public RequireComponent(Type type)
		{
		}

		public RequireComponent(Type type, Type type2)
		{
		}
	}

	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSaveInEditor = 4,
		NotEditable = 8,
		DontSaveInBuild = 16,
		DontUnloadUnusedAsset = 32,
		DontSave = 52,
		HideAndDontSave = 61
	}

	/// <summary>Copies an object, its children and components as the engine does: serialized fields
	/// (public or [SerializeField]) are copied, and references inside the copy point at the copy.</summary>
	internal static class Cloner
	{
		public static Object Clone(Object original, Transform parent)
		{
			var sourceGo = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			var copy = CopyTree(sourceGo.transform, parent, map);
			foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
				CopyFields(pair.Key, pair.Value, map);
			foreach (var animator in map.Values.OfType<Animator>())
				animator.OwnBehaviours();
			copy.gameObject.name = sourceGo.name + "(Clone)";
			EngineLoop.Refresh(copy.gameObject);
			return map[original];
		}

		private static Transform CopyTree(Transform source, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name) { tag = source.gameObject.tag, layer = source.gameObject.layer };
			go._activeSelf = false;
			var sourceRect = source as RectTransform;
			if (sourceRect != null)
			{
				var rect = go.AddComponent<RectTransform>();
				rect.sizeDelta = sourceRect.sizeDelta;
				rect.pivot = sourceRect.pivot;
			}
			map[source.gameObject] = go;
			map[source] = go.transform;
			// Only position and scale carry over to the copy, and the kept eulerAngles stay at
			// zero. Unity's copy keeps the rotation as well.
			go.transform.localPosition = source.localPosition;
			go.transform.localScale = source.localScale;
			go.transform.SetParent(parent, false);
			foreach (var c in source.gameObject._components.Where(c => !(c is Transform) && !Object.IsNull(c)))
			{
				var cc = GameObject.Attach(go, c.GetType());
				map[c] = cc;
				if (c is Behaviour)
					((Behaviour)cc).enabled = ((Behaviour)c).enabled;
			}
			foreach (var child in source._children.ToList())
				CopyTree(child, go.transform, map);
			go._activeSelf = source.gameObject._activeSelf;
			return go.transform;
		}

		private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			for (var type = source.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
			{
				foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Serialized(f))
						continue;
					f.SetValue(target, CopyValue(f.GetValue(source), map));
				}
			}
		}

		/// <summary>As the engine's serializer does, a serialized array, list, string or serializable
		/// class left null gets an empty value.</summary>
		internal static void InitDefaults(object target, int depth)
		{
			for (var type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
			{
				foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Serialized(f) || f.GetValue(target) != null)
						continue;
					var t = f.FieldType;
					if (t.IsArray)
						f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
					else if (t == typeof(string))
						f.SetValue(target, string.Empty);
					else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
						f.SetValue(target, Activator.CreateInstance(t));
					else if (depth < 7 && t.IsClass && t.IsSerializable && !t.FullName.StartsWith("System.") && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
					{
						var value = Activator.CreateInstance(t);
						InitDefaults(value, depth + 1);
						f.SetValue(target, value);
					}
				}
			}
		}

		private static bool Serialized(FieldInfo f)
		{
			return (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized && !f.IsInitOnly;
		}

		private static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
				return value;
			var uo = value as Object;
			if (!ReferenceEquals(uo, null))
			{
				Object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : uo;
			}
			var array = value as Array;
			if (array != null)
			{
				var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (var i = 0; i < array.Length; i++)
					copy.SetValue(CopyValue(array.GetValue(i), map), i);
				return copy;
			}
			var type = value.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (var item in (IList)value)
					list.Add(CopyValue(item, map));
				return list;
			}
			if (type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type))
			{
				var copy = type.IsValueType ? value : Activator.CreateInstance(type, true);
				if (!type.IsValueType)
					CopyFields(value, copy, map);
				return copy;
			}
			return value;
		}
	}
}
