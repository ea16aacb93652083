/*
 * Maps capacitive touch locations on the toy to manifest categories and plays a random animation
 * from the matching category when the toy adapter reports a touch. Start loads each entry's
 * animation list, builds the location lookup, subscribes to touch responses and, if configured,
 * turns touch sensing on. OnDestroy removes the subscription and switches sensing back off. Plays
 * go to the controller without queueing, so touches during playback are dropped.
 */
using System;
using UnityEngine;

using ModulePresentationV2.Game;

using Cars.ToyAdapter;
using Cars.Sensors;
using Sytavan;
using System.Collections.Generic;

namespace Cars.Animation
{
	public class PlayRandomAnimationOnCapacitiveTouchResponseBehaviour : MonoBehaviour
	{
		[Serializable]
		public class CapTouchAnimationData
		{
			[SerializeField]
			CapacitiveTouchLocation _touchLocation;
			[SerializeField]
			string _manifestCategory;
			
			AnimationManifestData[] _manifestData;

			public CapacitiveTouchLocation TouchLocation
			{
				get
				{
					return _touchLocation;
				}
			}

			public string ManifestCategory
			{
				get
				{
					return _manifestCategory;
				}
			}

			public void LoadManifestData(AnimationManifestProviderBehaviour manifestProvider)
			{
				// The category must be one the provider has entries for, since
				// GetAnimationsByCategory gives null otherwise.
				_manifestData = manifestProvider.GetAnimationsByCategory(_manifestCategory).ToArray();
			}
			public void PlayRandomAnimation(LMQToyAnimationControllerContainerBehaviour controller)
			{
				// Integer Random.Range excludes the upper bound, so with 4 entries the index is 0
				// to 3.
				var index = UnityEngine.Random.Range(0, _manifestData.Length);
				controller.PlayAnimation((ushort)_manifestData[index].BundleId);
			}
		}


		[SerializeField]
		LMQToyAdapterContainerBehaviour _toyAdapter;
		[SerializeField]
		LMQToyAnimationControllerContainerBehaviour _animationController;
		[SerializeField]
		AnimationManifestProviderBehaviour _manifestProvider;
		[SerializeField]
		CapTouchAnimationData[] _animationData;
		[SerializeField]
		bool _enableCapTouch;

		Dictionary<CapacitiveTouchLocation, CapTouchAnimationData> _animationLookup = new Dictionary<CapacitiveTouchLocation, CapTouchAnimationData>();

		void Start()
		{
			for(int index = 0; index < _animationData.Length; index++)
			{
				_animationData[index].LoadManifestData(_manifestProvider);

				// When two entries share a location, the first one in the array is used; later
				// ones still load their data but are never played.
				if(!_animationLookup.ContainsKey(_animationData[index].TouchLocation))
				{
					_animationLookup.Add(_animationData[index].TouchLocation, _animationData[index]);
				}
			}

			_toyAdapter.CapacitiveTouchResponseReceived += _toyAdapter_CapacitiveTouchResponseReceived;

			if(_enableCapTouch)
			{
				_toyAdapter.EnableCapacitiveTouch(true);
			}
		}

		void _toyAdapter_CapacitiveTouchResponseReceived(object sender, CapacitiveTouchEventArgs e)
		{
			// Touches at locations with no configured entry are ignored.
			if(_animationLookup.ContainsKey(e.TouchLocation))
			{
				_animationLookup[e.TouchLocation].PlayRandomAnimation(_animationController);
			}
		}
		
		void OnDestroy()
		{
			if(_toyAdapter != null)
			{
				_toyAdapter.CapacitiveTouchResponseReceived -= _toyAdapter_CapacitiveTouchResponseReceived;

				if(_enableCapTouch)
				{
					_toyAdapter.EnableCapacitiveTouch(false);
				}
			}
		}
	}
}
