/*
 * Base for components that pick a random animation from one manifest category and pass its bundle
 * id to the animation controller. Subclasses decide when to call PlayAnimation, and Start must
 * have cached the category's entries before that call.
 */
using System;
using UnityEngine;

namespace Cars.Animation
{
	public abstract class AbstractRandomAnimationPlayerBehaviour : MonoBehaviour
	{
		[SerializeField]
		LMQToyAnimationControllerContainerBehaviour _animationController;
		[SerializeField]
		AnimationManifestProviderBehaviour _animationManifest;
		[SerializeField]
		string _manifestCategory;
		
		AnimationManifestData[] _manifestData;


		protected virtual void Start()
		{
			// The null-conditional leaves _manifestData null when the provider has no list for
			// this category, which PlayAnimation treats as nothing to play.
			_manifestData = _animationManifest.GetAnimationsByCategory(_manifestCategory)?.ToArray();
		}

		protected void PlayAnimation(bool shouldQueue = false)
		{
			if(_manifestData == null || _manifestData.Length == 0)
			{
				return;
			}
			
			// Without queueing, a request made while an animation is running is dropped rather
			// than interrupting it.
			if(_animationController.IsPlaying && !shouldQueue)
			{
				return;
			}

			var index = UnityEngine.Random.Range(0, _manifestData.Length);
			_animationController.PlayAnimation((ushort)_manifestData[index].BundleId, shouldQueue);
		}
	}
}
