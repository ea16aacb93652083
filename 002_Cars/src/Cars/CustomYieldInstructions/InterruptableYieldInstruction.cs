using System;
using UnityEngine;

namespace Cars.CustomYieldInstructions
{
	public class InterruptableYieldInstruction : CustomYieldInstruction
	{
		/// <summary>
		/// Called on every keepWaiting poll; a handler can call Stop(true) to end the wait in the
		/// same frame.
		/// </summary>
		public event Action<InterruptableYieldInstruction> OnKeepWaiting;

		private bool _stop;

		/// <summary>
		/// Calling this causes the keepWaiting loop to stop and then reset back to false
		/// </summary>
		/// <param name="condition">Stop condition.</param>
		public void Stop(bool condition)
		{
			_stop = condition;
		}

		public override bool keepWaiting
		{
			get
			{
				if (_stop)
				{
					// The flag resets when it is read, so the instruction can be yielded again.
					_stop = false;

					return false;
				}

				if (OnKeepWaiting == null)
				{
					return true;
				}

				OnKeepWaiting(this);

				if (_stop)
				{
					_stop = false;

					return false;
				}

				return true;
			}
		}
	}
}
