/*
 * Shows race progress as a strip of car icons placed between a start marker and a finish marker,
 * plus a progress slider for the player. When track data is set, it tints and shows one opponent
 * image per opponent entry, hides the rest, and pairs each racer with an icon in the order of the
 * race manager's racer list. During a race, each frame places every icon's x at start.x plus the
 * racer's fraction of the track length times the marker distance. Restarting snaps all icons back
 * to the start.
 */
using Cars.Racing.Racer;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Cars.Racing
{
	public class RacingLEDBehaviour : MonoBehaviour
	{
		[SerializeField]
		private RaceManagerBehaviour _raceManager;

		[SerializeField]
		private Image _playerCarImage;

		[SerializeField]
		private Image[] _opponentImages;

		[SerializeField]
		private Slider _progressSlider;

		[SerializeField]
		private RectTransform _startPointTransform;

		[SerializeField]
		private RectTransform _finishPointTransform;

		/// <summary>
		/// This list is built in the TrackDataSet handler, and both the Restarted handler and
		/// Update index it, so track data must be set before either runs.
		/// </summary>
		private List<RacerUIConnection> _racerUIConnections;
		private float _ledLength;

		private class RacerUIConnection
		{
			public RacerUIConnection(RectTransform transform, AbstractRacer racer)
			{
				this.Transform = transform;
				this.Racer = racer;
			}

			public RectTransform Transform { get; set; }

			public AbstractRacer Racer { get; set; }
		}

		private void Start()
		{
			_raceManager.TrackDataSet += _raceManager_TrackDataSet;
			_raceManager.Restarted += _raceManager_Restarted;
		}

		private void _raceManager_Restarted(object sender, System.EventArgs e)
		{
			_progressSlider.value = 0;
			var pos = _startPointTransform.localPosition;
			for (int i = 0; i < _racerUIConnections.Count; i++)
			{
				// Only x and y come from the start marker; each icon keeps its own z.
				pos.z = _racerUIConnections[i].Transform.localPosition.z;
				_racerUIConnections[i].Transform.localPosition = pos;
			}
		}

		private void _raceManager_TrackDataSet(object sender, System.EventArgs e)
		{
			_progressSlider.value = 0;

			_racerUIConnections = new List<RacerUIConnection>();

			var opponentIndex = 0;

			for (int i = 0; i < _opponentImages.Length; i++)
			{
				// Opponent images past the length of OpponentData are hidden, and image i takes
				// its color from OpponentData[i].
				if (i < _raceManager.TrackData.OpponentData.Length)
				{
					_opponentImages[i].gameObject.SetActive(true);
					_opponentImages[i].color = _raceManager.TrackData.OpponentData[i].Color; 
				}
				else
				{
					_opponentImages[i].gameObject.SetActive(false);
				}
			}

			for (int i = 0; i < _raceManager.Racers.Count; i++)
			{
				if (_raceManager.Racers[i] is PlayerRacer)
				{
					_playerCarImage.rectTransform.localPosition = _startPointTransform.localPosition;
					_racerUIConnections.Add(new RacerUIConnection(_playerCarImage.rectTransform, _raceManager.Racers[i]));
					continue;
				}

				// opponentIndex counts only non-player racers, so the k-th opponent in Racers gets
				// image k. There must be at least as many opponent images as non-player racers.
				_racerUIConnections.Add(new RacerUIConnection(_opponentImages[opponentIndex].rectTransform, _raceManager.Racers[i]));
				_opponentImages[opponentIndex].gameObject.SetActive(true);
				_opponentImages[opponentIndex].rectTransform.localPosition = _startPointTransform.localPosition;
				opponentIndex++;
			}

			// This is the marker distance in local units. For example, start at x = -200 and
			// finish at 200 gives 400, so a racer halfway down the track is drawn at x = 0.
			_ledLength = Mathf.Abs(_startPointTransform.localPosition.x - _finishPointTransform.localPosition.x);
		}

		private void Update()
		{
			if (_raceManager.IsRacing)
			{
				var localPos = _startPointTransform.localPosition;

				// Progress is the player's fraction of TrackLength, and the slider shows that
				// fraction directly, filling as it goes from 0 to 1.
				var progress = _raceManager.Player.TrackPosition / _raceManager.TrackLength;
				_progressSlider.value = progress;

				localPos.x = _startPointTransform.localPosition.x + (progress * _ledLength);
				_playerCarImage.rectTransform.localPosition = localPos;

				// The player is also in the connection list, so its icon is placed again here with
				// the same formula.
				for (int i = 0; i < _racerUIConnections.Count; i++)
				{
					progress = _racerUIConnections[i].Racer.TrackPosition / _raceManager.TrackLength;

					localPos.x = _startPointTransform.localPosition.x + (progress * _ledLength);
					_racerUIConnections[i].Transform.localPosition = localPos;
				}
			}
		}
	} 
}
