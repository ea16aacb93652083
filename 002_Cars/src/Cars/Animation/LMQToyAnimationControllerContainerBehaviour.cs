/*
 * Forwards every call and property to the singleton LMQToyAnimationControllerBehaviour and
 * re-raises its started and completed events, so other components can reference a controller in
 * the inspector. The singleton is fetched in Awake and the events are hooked in Start, so this
 * container must have run Awake before any member is used, and events raised before its Start are
 * not relayed.
 */
using System;
using System.Collections.Generic;
using Cars.Utils;
using ModulePresentationV2;
using Sytavan.Utility;
using UnityEngine;

namespace Cars.Animation
{
	public class LMQToyAnimationControllerContainerBehaviour : MonoBehaviour, ILMQToyAnimationController
	{
		#region Member Variables
		ILMQToyAnimationController _animationController;
		#endregion
		
		#region Properties 
		public float SecondstoTimeout
		{
			get
			{
				return _animationController.SecondstoTimeout;
			}

			set
			{
				_animationController.SecondstoTimeout = value;
			}
		}

		public bool IsPlaying
		{
			get
			{
				return _animationController.IsPlaying;
			}
		}
		#endregion

		#region Events
		public event EventHandler<UShortEventArgs> AnimationComplete;
		public event EventHandler<EventArgs> AnimationStarted;
		#endregion

		#region Mono
		void Awake()
		{
			_animationController = LMQToyAnimationControllerBehaviour.Instance;
		}

		void Start()
		{
			_animationController.AnimationComplete += _toyAnimation_AnimationComplete;
			_animationController.AnimationStarted += _toyAnimation_AnimationStarted;
		}
		#endregion

		#region Functions
		public void PlayAnimation(List<ushort> sequence, bool shouldQueue = false)
		{
			_animationController.PlayAnimation(sequence, shouldQueue);
		}

		public void PlayAnimation(ushort bundleID, bool shouldQueue = false)
		{
			_animationController.PlayAnimation(bundleID, shouldQueue);
		}

		public void Stop()
		{
			_animationController.Stop();
		}

		public void ClearPendingAnimations()
		{
			_animationController.ClearPendingAnimations();
		}
		#endregion

		#region Handlers
		void _toyAnimation_AnimationComplete(object sender, UShortEventArgs e)
		{
			// Passes the original sender through, so listeners see the singleton rather than this
			// container as the sender.
			AnimationComplete.Raise(sender, e);
		}

		void _toyAnimation_AnimationStarted(object sender, EventArgs e)
		{
			AnimationStarted.Raise(sender, e);
		}
		#endregion
	}
}
