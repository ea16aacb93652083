using System.Collections;
using UnityEngine;

namespace Cars.Utils
{
	/// <summary>
	/// Runs an animation of AnimationDuration seconds: Evaluate is called each frame with the part
	/// done, from 0 to 1, and a last time with 1.
	/// </summary>
	public abstract class AbstractAnimationEvaluatorBehaviour : MonoBehaviour
	{
		private Coroutine _animation;

		public float AnimationDuration { get; set; }

		public abstract void Evaluate(float percentComplete);

		public void StartAnimation()
		{
			StopAnimation();
			_animation = StartCoroutine(Animate());
		}

		public void StopAnimation()
		{
			if (_animation != null)
			{
				StopCoroutine(_animation);
				_animation = null;
			}
		}

		private IEnumerator Animate()
		{
			for (var elapsed = 0f; elapsed < AnimationDuration; elapsed += Time.deltaTime)
			{
				Evaluate(elapsed / AnimationDuration);
				yield return null;
			}
			_animation = null;
			Evaluate(1f);
		}
	}
}
