/*
 * Plays race audio in response to the race manager's lifecycle events, and every handler posts a
 * sound-engine event on this game object. Crowd ambience starts when track data is set, and a
 * cheer plays on each bonus maneuver; both use event IDs taken from the serialized AkAmbient
 * components. Music events are looked up by name from the current track data, so playing, stopping
 * and pausing music all depend on that data already being set. Disabling the object stops the
 * crowd cheer and the track's music.
 */
using UnityEngine;

namespace Cars.Racing
{
	public class RacingAudioManager : MonoBehaviour
	{
		[SerializeField]
		private RaceManagerBehaviour _raceManager;

		[SerializeField]
		private AkAmbient _ambientCrowdAudio;

		[SerializeField]
		private AkAmbient _crowdCheerAudio;

		[SerializeField]
		private AkAmbient _stopCrowdCheerAudio;

		/// <summary>
		/// Subscriptions are made in Start, so events raised before this object's first frame are
		/// not heard.
		/// </summary>
		private void Start()
		{
			_raceManager.TrackDataSet += _raceManager_TrackDataSet;
			_raceManager.GameStarted += _raceManager_GameStarted;
			_raceManager.GameFinished += _raceManager_GameFinished;
			_raceManager.Paused += _raceManager_Paused;
			_raceManager.UnPaused += _raceManager_UnPaused;
			_raceManager.BonusManeuverExecuted += _raceManager_ManeuverExecuted;
		}

		private void _raceManager_ManeuverExecuted(object sender, Driving.ManeuverDetectors.ManeuverDetectedEventArgs e)
		{
			AkSoundEngine.PostEvent((uint)_crowdCheerAudio.eventID, this.gameObject);
		}

		private void _raceManager_TrackDataSet(object sender, System.EventArgs e)
		{
			AkSoundEngine.PostEvent((uint)_ambientCrowdAudio.eventID, this.gameObject);
		}

		private void _raceManager_GameStarted(object sender, System.EventArgs e)
		{
			// GetIDFromString turns the track's event name into the numeric ID that PostEvent
			// needs. Unlike the pause handlers, there is no null check here, so TrackData must be
			// set before the game starts.
			uint eventID = AkSoundEngine.GetIDFromString(_raceManager.TrackData.PlayMusicEventName);
			AkSoundEngine.PostEvent(eventID, this.gameObject);
		}

		private void _raceManager_GameFinished(object sender, System.EventArgs e)
		{
			uint stopMusicEventID = AkSoundEngine.GetIDFromString(_raceManager.TrackData.StopMusicEventName);
			AkSoundEngine.PostEvent(stopMusicEventID, this.gameObject);
		}

		private void _raceManager_Paused(object sender, System.EventArgs e)
		{
			if (_raceManager.TrackData != null)
			{
				uint eventID = AkSoundEngine.GetIDFromString(_raceManager.TrackData.PauseMusicEventName);
				AkSoundEngine.PostEvent(eventID, this.gameObject);
			}
		}

		private void _raceManager_UnPaused(object sender, System.EventArgs e)
		{
			if (_raceManager.TrackData != null)
			{
				// Resuming posts the play-music event again rather than a separate resume event.
				uint eventID = AkSoundEngine.GetIDFromString(_raceManager.TrackData.PlayMusicEventName);
				AkSoundEngine.PostEvent(eventID, this.gameObject);
			}
		}

		private void OnDisable()
		{
			// The stop-cheer event is always posted. Music is stopped only if the race manager and
			// its track data still exist, because OnDisable also runs during teardown.
			AkSoundEngine.PostEvent((uint)_stopCrowdCheerAudio.eventID, this.gameObject);

			if (_raceManager != null && _raceManager.TrackData != null)
			{
				uint pauseMusicEventID = AkSoundEngine.GetIDFromString(_raceManager.TrackData.StopMusicEventName);
				AkSoundEngine.PostEvent(pauseMusicEventID, this.gameObject);
			}
		}

		private void OnDestroy()
		{
			// The null check handles the race manager being destroyed first during scene teardown.
			if (_raceManager != null)
			{
				_raceManager.GameStarted -= _raceManager_GameStarted;
				_raceManager.GameFinished -= _raceManager_GameFinished;
				_raceManager.Paused -= _raceManager_Paused;
				_raceManager.UnPaused -= _raceManager_UnPaused;
			}
		}
	} 
}
