/*
 * Single scene-wide controller that sends animation bundle ids to the toy adapter one at a time
 * and queues further requests when asked. Each play subscribes to the adapter's bundle-complete
 * event and starts a timeout coroutine. Whichever of the two comes first for the current bundle
 * raises AnimationComplete, clears _isPlaying and starts the next queued bundle, unless Stop was
 * called. Stop only blocks advancing the queue; it does not halt the running animation, and the
 * flag resets on the next play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cars.ToyAdapter;
using Cars.Utils;
using Sytavan.Utility;
using UnityEngine;

namespace Cars.Animation
{
	public class LMQToyAnimationControllerBehaviour : SingletonBehaviour<LMQToyAnimationControllerBehaviour>, ILMQToyAnimationController
	{
		[SerializeField]
		LMQToyAdapterContainerBehaviour _toyAdapter;
		[SerializeField]
		float _secondsToTimeout;

		public float SecondstoTimeout
		{
			get
			{
				return _secondsToTimeout;
			}
			set
			{
				_secondsToTimeout = value;
			}
		}


		ushort _currentBundleId;
		bool _isPlaying;
		bool _isStopped;
		public bool IsPlaying
		{
			get
			{
				return _isPlaying;
			}
		}

		Queue<ushort> _pendingBundleIds = new Queue<ushort>();
		Coroutine _timeoutCoroutine;


		public event EventHandler<EventArgs> AnimationStarted;
		public event EventHandler<UShortEventArgs> AnimationComplete;

		
		#region Public

		/// <summary>
		/// Each element goes through the single-bundle overload in order. Example: for [3, 7, 9]
		/// while idle, 3 plays; without shouldQueue, 7 and 9 are dropped, and with it they are
		/// queued.
		/// </summary>
		public void PlayAnimation(List<ushort> sequence, bool shouldQueue = false)
		{
			for(int index = 0; index < sequence.Count; index++)
			{
				PlayAnimation(sequence[index], shouldQueue);
			}
		}

		public void PlayAnimation(ushort bundleId, bool shouldQueue = false)
		{
			// While idle, a request plays at once whatever shouldQueue is; while busy, it is
			// queued only when shouldQueue is true and otherwise dropped.
			if(!_isPlaying)
			{
				_isStopped = false;
				StopTimeoutTimer();
				_isPlaying = true;
				// Removing the handler before adding it keeps exactly one subscription, so one
				// completion cannot be handled twice.
				Unsubscribe();
				_toyAdapter.ExecuteAnimationBundleComplete += _toyAdapter_ExecuteAnimationBundleComplete;
				_toyAdapter.ExecuteAnimationProfile(bundleId);
				_currentBundleId = bundleId;
				// The timer receives the bundle id it guards and checks it again when it expires.
				_timeoutCoroutine = StartCoroutine(TimeoutTimer(_currentBundleId));

				AnimationStarted.Raise(this, EventArgs.Empty);
			}
			else if(shouldQueue)
			{
				_pendingBundleIds.Enqueue(bundleId);
			}
		}

		public void Stop()
		{
			_isStopped = true;
		}

		public void ClearPendingAnimations()
		{
			_pendingBundleIds.Clear();
		}

		void StopTimeoutTimer()
		{
			if(_timeoutCoroutine != null)
			{
				StopCoroutine(_timeoutCoroutine);
				_timeoutCoroutine = null;
			}
		}

		void StartAnyPendingAnimations()
		{
			if(_pendingBundleIds.Count > 0)
			{
				var bundleID = _pendingBundleIds.Dequeue();
				PlayAnimation(bundleID);
			}
		}
		#endregion

		#region
		void _toyAdapter_ExecuteAnimationBundleComplete(object sender, EventArgs e)
		{
			Unsubscribe();
			// Completion is raised before _isPlaying is cleared, so a listener that calls
			// PlayAnimation from this event sees a busy controller; its request is queued or
			// dropped as shouldQueue says.
			AnimationComplete.Raise(this, new UShortEventArgs(_currentBundleId));

			
			StopTimeoutTimer();
			_isPlaying = false;
			
			if(_pendingBundleIds.Count > 0 && !_isStopped)
			{
				var bundleID = _pendingBundleIds.Dequeue();
				PlayAnimation(bundleID);
			}
		}

		IEnumerator TimeoutTimer(ushort bundleId)
		{
			// The wait length is read when the coroutine starts, so changing SecondstoTimeout
			// later affects only later plays.
			yield return new WaitForSeconds(_secondsToTimeout);

			if(_isPlaying
				&& _currentBundleId == bundleId)
			{
				Unsubscribe();
				AnimationComplete.Raise(this, new UShortEventArgs(_currentBundleId));
				_isPlaying = false;

				// Cleared first, so the next bundle plays rather than being dropped.
				if(_pendingBundleIds.Count > 0 && !_isStopped)
				{
					var bundleID = _pendingBundleIds.Dequeue();
					PlayAnimation(bundleID);
				}
			}

		}

		void Unsubscribe()
		{
			if(_toyAdapter != null)
			{
				_toyAdapter.ExecuteAnimationBundleComplete -= _toyAdapter_ExecuteAnimationBundleComplete;
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			StopTimeoutTimer();
			Unsubscribe();
		}
		#endregion
	}
}
