/*
 * Marks a single achievement complete when a maneuver is detected while a saved script is playing
 * back. A flag set by ScriptStarted and cleared by ScriptFinished gates the maneuver handler. The
 * first maneuver seen while the flag is set writes 1 to the key, detaches all three handlers and
 * disables the component. If the key already holds 1 or more at Start, nothing is subscribed.
 */
using Cars.Driving.ManeuverDetectors;
using Cars.Studio;
using Cars.Utils;
using ValneRen;
using System;
using UnityEngine;

namespace Cars.Achievements
{
    public class ManeuverDuringScriptPlaybackAchievementBehaviour : AbstractAchievementReporter 
    {        
		[SytavanPref]
        [SerializeField]
        private string _achievementKey;
        [SerializeField]
        private AbstractManeuverDetectorBehaviour _maneuverDetector;
        [SerializeField]
        private PlaySavedScriptBehaviour _scriptPlayer;

        /// <summary>
        /// True only between ScriptStarted and ScriptFinished. Maneuvers outside that window are
        /// ignored.
        /// </summary>
        private bool _scriptPlaying;

        public override event EventHandler<StringEventArgs> AchievementEarned;

        private void Start()
        {
            if (PlayerPrefsAdapter.GetFloat(_achievementKey) >= 1f)
            {
                enabled = false;
                return;
            }

			_maneuverDetector.ManeuverDetected += _maneuverDetector_ManeuverDetected;
            _scriptPlayer.ScriptStarted += _scriptPlayer_ScriptStarted;
            _scriptPlayer.ScriptFinished += _scriptPlayer_ScriptFinished;
        }

        private void _maneuverDetector_ManeuverDetected(object sender, ManeuverDetectedEventArgs e)
        {
            if (_scriptPlaying)
            {
                PlayerPrefs.SetFloat(_achievementKey, 1f);
                Cleanup();
                enabled = false;
            }
        }

        private void _scriptPlayer_ScriptStarted(object sender, EventArgs e)
        {
            _scriptPlaying = true;
        }

        private void _scriptPlayer_ScriptFinished(object sender, EventArgs e)
        {
            _scriptPlaying = false;
        }

        /// <summary>
        /// The null checks let this run from OnDestroy after the referenced objects are gone. It is
        /// also called as soon as the achievement is earned.
        /// </summary>
        private void Cleanup()
        {
            if (_maneuverDetector != null)
            {
                _maneuverDetector.ManeuverDetected -= _maneuverDetector_ManeuverDetected;
            }
            if(_scriptPlayer != null)
            {
                _scriptPlayer.ScriptStarted -= _scriptPlayer_ScriptStarted;
                _scriptPlayer.ScriptFinished -= _scriptPlayer_ScriptFinished;
            }
        }

        private void OnDestroy()
        {
            Cleanup();
        }
    }
}
