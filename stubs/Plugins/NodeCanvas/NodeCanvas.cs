// Stand-in for the NodeCanvas plug-in's task framework (its state-machine graphs are assets this
// project does not hold): tasks with their parameters and the graph's blackboard. The host plays
// the graph's part: it runs an action task (Graph.Run) or checks a condition task (Graph.Check),
// and frames update the running actions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace NodeCanvas.Framework
{
	/// <summary>A named value of the blackboard.</summary>
	public class Variable
	{
		public Variable(string name, Type varType)
		{
			this.name = name;
			this.varType = varType;
		}

		public string name { get; private set; }

		public Type varType { get; private set; }

		public object value { get; set; }
	}

	/// <summary>The values a graph's tasks share.</summary>
	public class Blackboard
	{
		private readonly Dictionary<string, Variable> _variables = new Dictionary<string, Variable>();

		public IDictionary<string, Variable> variables
		{
			get { return _variables; }
		}

		public Variable AddVariable(string name, Type type)
		{
			var variable = new Variable(name, type);
			if (type.IsValueType)
				variable.value = Activator.CreateInstance(type);
			_variables[name] = variable;
			return variable;
		}

		public Variable GetVariable(string name)
		{
			Variable variable;
			return _variables.TryGetValue(name, out variable) ? variable : null;
		}

		public Variable SetValue(string name, object value)
		{
			var variable = GetVariable(name) ?? AddVariable(name, value != null ? value.GetType() : typeof(object));
			variable.value = value;
			return variable;
		}

		public T GetValue<T>(string name)
		{
			var variable = GetVariable(name);
			return variable != null && variable.value is T ? (T)variable.value : default(T);
		}
	}

	/// <summary>A task parameter, set in the graph.</summary>
	[Serializable]
	public abstract class BBParameter
	{
		public string name { get; set; }

		public abstract object objectValue { get; set; }
	}

	[Serializable]
	public class BBParameter<T> : BBParameter
	{
		public BBParameter()
		{
		}

		public BBParameter(T value)
		{
			this.value = value;
		}

		public T value { get; set; }

		public override object objectValue
		{
			get { return value; }
			set { this.value = (T)value; }
		}

		public static implicit operator BBParameter<T>(T value)
		{
			return new BBParameter<T>(value);
		}
	}

	/// <summary>The graph that owns tasks: its blackboard and the object it runs on.</summary>
	public class Graph : ScriptableObject
	{
		private readonly List<ActionTask> _running = new List<ActionTask>();
		private TaskRunner _runner;

		public Blackboard blackboard { get; set; } = new Blackboard();

		/// <summary>The object the graph runs on; its coroutines are the tasks' coroutines.</summary>
		public Component agent { get; set; }

		internal MonoBehaviour Runner
		{
			get
			{
				if (_runner == null)
				{
					_runner = (agent != null ? agent.gameObject : new GameObject(name + " graph")).AddComponent<TaskRunner>();
					_runner.Graph = this;
				}
				return _runner;
			}
		}

		/// <summary>Runs an action task as the state machine does when its state is entered.</summary>
		public Status Run(ActionTask task)
		{
			task.Execute(this);
			if (task.isRunning && !_running.Contains(task))
			{
				_running.Add(task);
				Runner.enabled = true;
			}
			return task.status;
		}

		/// <summary>Checks a condition task as a transition does.</summary>
		public bool Check(ConditionTask task)
		{
			return task.Check(this);
		}

		internal void UpdateTasks()
		{
			foreach (var task in _running.ToList())
			{
				if (task.isRunning)
					task.Update();
				if (!task.isRunning)
					_running.Remove(task);
			}
		}

		private sealed class TaskRunner : MonoBehaviour
		{
			public Graph Graph;

			private void Update()
			{
				Graph.UpdateTasks();
			}
		}
	}

	public abstract class Task
	{
		private bool _initialized;

		/// <summary>The graph running this task.</summary>
		public Graph ownerSystem { get; private set; }

		public Component agent
		{
			get { return ownerSystem != null ? ownerSystem.agent : null; }
		}

		public Blackboard blackboard
		{
			get { return ownerSystem != null ? ownerSystem.blackboard : null; }
		}

		public string name
		{
			get { return GetType().Name; }
		}

		protected virtual string info
		{
			get { return name; }
		}

		public string summaryInfo
		{
			get { return info; }
		}

		/// <summary>Called once, the first time the task runs; an error text stops it.</summary>
		protected virtual string OnInit()
		{
			return null;
		}

		internal bool Initialize(Graph graph)
		{
			ownerSystem = graph;
			if (_initialized)
				return true;
			_initialized = true;
			var error = OnInit();
			if (error != null)
			{
				Debug.LogError("Task " + name + ": " + error);
				return false;
			}
			return true;
		}

		protected Coroutine StartCoroutine(IEnumerator routine)
		{
			return ownerSystem.Runner.StartCoroutine(routine);
		}
	}

	public abstract class ActionTask : Task
	{
		public Status status { get; private set; } = Status.Resting;

		public bool isRunning
		{
			get { return status == Status.Running; }
		}

		public float elapsedTime { get; private set; }

		protected virtual void OnExecute()
		{
		}

		protected virtual void OnUpdate()
		{
		}

		protected virtual void OnStop()
		{
		}

		protected virtual void OnPause()
		{
		}

		protected void EndAction()
		{
			EndAction(true);
		}

		protected void EndAction(bool success)
		{
			if (!isRunning)
				return;
			status = success ? Status.Success : Status.Failure;
			OnStop();
		}

		internal void Execute(Graph graph)
		{
			if (isRunning)
				return;
			if (!Initialize(graph))
			{
				status = Status.Error;
				return;
			}
			status = Status.Running;
			elapsedTime = 0f;
			OnExecute();
		}

		internal void Update()
		{
			elapsedTime += Time.deltaTime;
			OnUpdate();
		}

		/// <summary>Stops a running task, as leaving its state does.</summary>
		public void Stop()
		{
			if (!isRunning)
				return;
			status = Status.Resting;
			OnStop();
		}
	}

	public abstract class ConditionTask : Task
	{
		private bool _yielded;
		private bool _yieldValue;

		protected virtual bool OnCheck()
		{
			return true;
		}

		/// <summary>Makes the next check give the value, whatever OnCheck says.</summary>
		protected void YieldReturn(bool value)
		{
			_yielded = true;
			_yieldValue = value;
		}

		internal bool Check(Graph graph)
		{
			if (!Initialize(graph))
				return false;
			if (_yielded)
			{
				_yielded = false;
				return _yieldValue;
			}
			return OnCheck();
		}
	}
}

namespace NodeCanvas.StateMachines
{
}

namespace ParadoxNotion.Design
{
	[AttributeUsage(AttributeTargets.Class)]
	public class CategoryAttribute : Attribute
	{
		public CategoryAttribute(string category)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class RequiredFieldAttribute : Attribute
	{
	}
}
