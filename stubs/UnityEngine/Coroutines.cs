// Stand-in for the engine's coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	/// <summary>A running routine: a stack of enumerators (a nested IEnumerator runs inside its parent).</summary>
	public sealed class Coroutine : YieldInstruction
	{
		private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		private object _wait;
		private int _waitFrame;
		private float _resumeAt;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Owner = owner;
			Routine = routine;
			_stack.Push(routine);
		}

		internal MonoBehaviour Owner { get; private set; }

		internal IEnumerator Routine { get; private set; }

		internal bool Done { get; private set; }

		internal void Stop()
		{
			Done = true;
			EngineLoop.Finished(this);
		}

		internal bool Ready(bool endOfFrame)
		{
			if (_wait is WaitForEndOfFrame)
				return endOfFrame;
			if (endOfFrame || Time.frameCount <= _waitFrame)
				return false;
			if (_wait is WaitForSeconds)
				return Time.time >= _resumeAt;
			if (_wait is Coroutine)
				return ((Coroutine)_wait).Done;
			if (_wait is AsyncOperation)
				return ((AsyncOperation)_wait).isDone;
			return true;
		}

		/// <summary>Runs the routine until it waits on something or ends.</summary>
		internal void Step()
		{
			while (!Done)
			{
				var top = _stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					EngineLoop.Report(e);
					Stop();
					return;
				}
				if (!moved)
				{
					_stack.Pop();
					if (_stack.Count == 0)
						Stop();
					continue;
				}
				var current = top.Current;
				if (current is IEnumerator)
				{
					_stack.Push((IEnumerator)current);
					continue;
				}
				_wait = current;
				_waitFrame = Time.frameCount;
				if (current is WaitForSeconds)
					_resumeAt = Time.time + ((WaitForSeconds)current).Seconds;
				return;
			}
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float Seconds;

		public WaitForSeconds(float seconds)
		{
			Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>
	/// No physics step is modelled: a routine yielding this resumes on the next frame, as with
	/// null, while Unity resumes it after the next fixed update.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	/// <summary>A wait the routine polls each frame: it goes on once keepWaiting is false.</summary>
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		private float _until = -1f;

		public WaitForSecondsRealtime(float time)
		{
			waitTime = time;
		}

		public float waitTime { get; set; }

		public override bool keepWaiting
		{
			get
			{
				if (_until < 0)
					_until = Time.realtimeSinceStartup + waitTime;
				return Time.realtimeSinceStartup < _until;
			}
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		private readonly Func<bool> _predicate;

		public WaitUntil(Func<bool> predicate)
		{
			_predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return !_predicate(); }
		}
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		private readonly Func<bool> _predicate;

		public WaitWhile(Func<bool> predicate)
		{
			_predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return _predicate(); }
		}
	}

	/// <summary>Work that finishes later (scene loads, requests); a routine waits until isDone.</summary>
	public class AsyncOperation : YieldInstruction
	{
		private bool _isDone;

		/// <summary>Raised on the main thread when the work is done.</summary>
		public event Action<AsyncOperation> completed;

		public virtual bool isDone
		{
			get { return _isDone; }
			internal set
			{
				var finished = value && !_isDone;
				_isDone = value;
				if (finished && completed != null)
					completed(this);
			}
		}

		public virtual float progress
		{
			// Only 0 or 1 here, unlike Unity, whose operations also report values in between.
			get { return isDone ? 1f : 0f; }
		}

		public bool allowSceneActivation { get; set; } = true;
	}
}
