using System;
using System.Collections;
using UnityEngine;

namespace Cars.Utils
{
	/// <summary>
	/// Calls back once, a number of seconds after Start, on the owner's coroutines; starting it
	/// again restarts the count.
	/// </summary>
	public class Timer
	{
		private readonly MonoBehaviour _owner;
		private readonly float _seconds;
		private readonly TimerType _type;
		private readonly Action _expired;
		private Coroutine _running;

		public Timer(MonoBehaviour owner, float seconds, TimerType type, Action expired)
		{
			_owner = owner;
			_seconds = seconds;
			_type = type;
			_expired = expired;
		}

		public void Start()
		{
			Stop();
			_running = _owner.StartCoroutine(Run());
		}

		public void Stop()
		{
			if (_running != null)
			{
				_owner.StopCoroutine(_running);
				_running = null;
			}
		}

		private IEnumerator Run()
		{
			if (_type == TimerType.Realtime)
			{
				yield return new WaitForSecondsRealtime(_seconds);
			}
			else
			{
				yield return new WaitForSeconds(_seconds);
			}
			_running = null;
			_expired();
		}
	}
}
