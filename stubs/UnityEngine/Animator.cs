// Stand-in for the engine's Animator. It keeps its parameters (a trigger reads as a bool until reset).
// The host plays the controller asset: it puts state-machine behaviours on states with AddBehaviour
// and says which state is entered with Play; the behaviours of the state left get OnStateExit and
// those of the state entered get OnStateEnter.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string _name;

		public int shortNameHash
		{
			get { return Animator.StringToHash(_name ?? string.Empty); }
		}

		public int fullPathHash
		{
			get { return Animator.StringToHash("Base Layer." + _name); }
		}

		public bool IsName(string name)
		{
			return name == _name || name == "Base Layer." + _name;
		}

		public float normalizedTime { get; internal set; }

		public float length
		{
			get { return 1f; }
		}
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
	}

	public class RuntimeAnimatorController : Object
	{
	}

	public class Animator : Behaviour
	{
		private readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();
		private readonly Dictionary<int, string> _names = new Dictionary<int, string>();
		private List<KeyValuePair<string, StateMachineBehaviour>> _behaviours = new List<KeyValuePair<string, StateMachineBehaviour>>();
		private string _state;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public float speed { get; set; } = 1f;

		/// <summary>A stable hash of a state or parameter name.</summary>
		public static int StringToHash(string name)
		{
			unchecked
			{
				var hash = (int)2166136261;
				foreach (var c in name)
					hash = (hash ^ c) * 16777619;
				return hash;
			}
		}

		private void Set(string name, object value)
		{
			var id = StringToHash(name);
			_names[id] = name;
			_parameters[id] = value;
		}

		private T Get<T>(int id)
		{
			object value;
			return _parameters.TryGetValue(id, out value) && value is T ? (T)value : default(T);
		}

		public void SetBool(string name, bool value) { Set(name, value); }
		public void SetBool(int id, bool value) { _parameters[id] = value; }
		public bool GetBool(string name) { return Get<bool>(StringToHash(name)); }
		public bool GetBool(int id) { return Get<bool>(id); }
		public void SetTrigger(string name) { Set(name, true); }
		public void SetTrigger(int id) { _parameters[id] = true; }
		public void ResetTrigger(string name) { Set(name, false); }
		public void ResetTrigger(int id) { _parameters[id] = false; }
		public void SetFloat(string name, float value) { Set(name, value); }
		public float GetFloat(string name) { return Get<float>(StringToHash(name)); }
		public void SetInteger(string name, int value) { Set(name, value); }
		public int GetInteger(string name) { return Get<int>(StringToHash(name)); }

		/// <summary>The parameters set so far, by name, as "name=value".</summary>
		public IEnumerable<string> Parameters
		{
			get { return _names.Select(p => p.Value + "=" + _parameters[p.Key]); }
		}

		public T GetBehaviour<T>() where T : StateMachineBehaviour
		{
			return GetBehaviours<T>().FirstOrDefault();
		}

		public T[] GetBehaviours<T>() where T : StateMachineBehaviour
		{
			return _behaviours.Select(b => b.Value).OfType<T>().ToArray();
		}

		/// <summary>Puts a state-machine behaviour on a state, as the controller asset would.</summary>
		public T AddBehaviour<T>(string state) where T : StateMachineBehaviour
		{
			var behaviour = ScriptableObject.CreateInstance<T>();
			_behaviours.Add(new KeyValuePair<string, StateMachineBehaviour>(state, behaviour));
			return behaviour;
		}

		/// <summary>A copy made by Instantiate gets its own state-machine behaviours, as each animator does.</summary>
		internal void OwnBehaviours()
		{
			_behaviours = _behaviours.Select(b => new KeyValuePair<string, StateMachineBehaviour>(b.Key, (StateMachineBehaviour)ScriptableObject.CreateInstance(b.Value.GetType()))).ToList();
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { _name = _state };
		}

		/// <summary>Leaves the current state and enters the named one.</summary>
		public void Play(string stateName)
		{
			Play(stateName, 0);
		}

		public void Play(string stateName, int layer)
		{
			if (_state != null)
				foreach (var b in _behaviours.Where(b => b.Key == _state).ToList())
					b.Value.OnStateExit(this, new AnimatorStateInfo { _name = _state }, layer);
			_state = stateName;
			foreach (var b in _behaviours.Where(b => b.Key == stateName).ToList())
				b.Value.OnStateEnter(this, new AnimatorStateInfo { _name = stateName }, layer);
		}
	}

	public class Renderer : Component
	{
		private Material _material;

		public bool enabled { get; set; } = true;

		public Material sharedMaterial { get; set; }

		public Material material
		{
			get { return _material ?? (_material = sharedMaterial == null ? new Material() : new Material(sharedMaterial)); }
			set { _material = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Material : Object
	{
		public Material()
		{
		}

		public Material(Material source)
		{
			color = source.color;
			name = source.name;
		}

		public Color color { get; set; } = Color.white;
	}
}
