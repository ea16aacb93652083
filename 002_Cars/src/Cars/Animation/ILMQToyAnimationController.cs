using System;
using System.Collections.Generic;
using Cars.Utils;

namespace Cars.Animation
{
	/// <summary>
	/// Plays the car's animation bundles one at a time, queued or not, and tells when one starts and
	/// when one completes.
	/// </summary>
	public interface ILMQToyAnimationController
	{
		float SecondstoTimeout { get; set; }

		bool IsPlaying { get; }

		event EventHandler<UShortEventArgs> AnimationComplete;

		event EventHandler<EventArgs> AnimationStarted;

		void PlayAnimation(List<ushort> sequence, bool shouldQueue = false);

		void PlayAnimation(ushort bundleID, bool shouldQueue = false);

		void Stop();

		void ClearPendingAnimations();
	}
}
