/*
 * Relays any of its source game events as its own EventTriggered and plays a toy animation on
 * request. PlayAnimation looks up the animations listed under _manifestCategory in the given
 * manifest, picks one at random and runs its bundle through the toy adapter. AnimationFinished is
 * raised when the adapter reports the bundle complete, or at once when there is nothing to play.
 * OnDestroy removes the adapter subscription and the source subscriptions.
 */
using System;
using System.Collections.Generic;
using Cars.Animation;
using Cars.ToyAdapter;
using UnityEngine;

namespace Cars.GameEvent
{
	public class GameEventToyAnimationBehaviour : AbstractGameEventBehaviour 
	{
		[SerializeField]
		private LMQToyAdapterContainerBehaviour _toyAdapter = default(LMQToyAdapterContainerBehaviour);
		
		[SerializeField]
		private AbstractGameEventBehaviour[] _event = default(AbstractGameEventBehaviour[]);
		
		[SerializeField]
		private string _manifestCategory = default(string);

		public override event EventHandler<EventArgs> EventTriggered;
		public event EventHandler<EventArgs> AnimationFinished;
		
		void Awake()
		{	
			if (_event != null)
			{
				for (int i = 0; i < _event.Length; i++)
				{
					_event[i].EventTriggered+= Handle_EventTriggered;
				}
			}
		}
		
		void Handle_EventTriggered (object sender, EventArgs e)
		{
			EventTriggered.Raise(this, e);
		}
		
		public void	PlayAnimation(AnimationManifestProviderBehaviour _manifest)
		{
			List<AnimationManifestData> animations = _manifest.GetAnimationsByCategory(_manifestCategory);
			
			// couldnt find a manifest entry for the event -- just call its finished immediatly
			if (animations == null || animations.Count == 0)
			{
				// Reports finished at once when the category is missing or holds no
				// animations.
				AnimationFinished.Raise();
				return;
			}
			
			if (animations != null && animations.Count > 0) 
			{
				// The upper bound is exclusive, so four animations give an index from 0 to 3.
				int random = UnityEngine.Random.Range(0,animations.Count);
				int bundle = animations[random].BundleId;
			
				// The completion handler is attached before the bundle starts, so a completion
				// raised during ExecuteAnimationProfile is still caught.
				_toyAdapter.ExecuteAnimationBundleComplete += ToyAdapter_ExecuteAnimationBundleComplete;
				_toyAdapter.ExecuteAnimationProfile((ushort)bundle);
			}
		}
		
		void ToyAdapter_ExecuteAnimationBundleComplete (object sender, EventArgs e)
		{
			if (_toyAdapter != null)
			{
				// The handler removes itself, so one completion raises AnimationFinished once
				// unless PlayAnimation subscribes again.
				_toyAdapter.ExecuteAnimationBundleComplete -= ToyAdapter_ExecuteAnimationBundleComplete;
			}
				
			AnimationFinished.Raise();
		}

		void OnDestroy()
		{
			if (_toyAdapter != null)
			{
				_toyAdapter.ExecuteAnimationBundleComplete -= ToyAdapter_ExecuteAnimationBundleComplete;
			}
			
			if (_event!= null) 
			{
				for (int i = 0; i < _event.Length; i++)
				{
					if (_event[i] != null)
					{
						_event[i].EventTriggered -= Handle_EventTriggered;
					}
				}
			}
		}
	}
}
