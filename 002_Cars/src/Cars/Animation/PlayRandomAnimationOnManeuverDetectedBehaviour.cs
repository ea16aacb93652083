/*
 * Plays a random animation from the configured category whenever any of the assigned maneuver
 * detectors reports a maneuver. The detectors are subscribed in Start, after the base class has
 * cached the category list, and the event arguments are not used.
 */
using UnityEngine;

using Cars.Driving.ManeuverDetectors;
using ModulePresentationV2.Game;

namespace Cars.Animation
{
	public class PlayRandomAnimationOnManeuverDetectedBehaviour : AbstractRandomAnimationPlayerBehaviour
	{
		[SerializeField]
		AbstractManeuverDetectorBehaviour[] _maneuverDetectors;
		[SerializeField]
		bool _shouldQueue;
		
		protected override void Start ()
		{
			base.Start();

			for(int index = 0; index < _maneuverDetectors.Length; ++index)
			{
				_maneuverDetectors[index].ManeuverDetected += Handle_ManeuverDetected;
			}
		}

		void Handle_ManeuverDetected (object sender, ManeuverDetectedEventArgs e)
		{
			PlayAnimation(_shouldQueue);
		}
	}
}
