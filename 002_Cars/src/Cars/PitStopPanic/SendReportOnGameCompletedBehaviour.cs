/*
 * Re-raises another monitor's Reported event as its own report, half a second later. It subscribes
 * only 0.5 s after Start, so a report from the watched monitor during that first half second is
 * not passed on.
 */
using UnityEngine;
using System.Collections;
using ModulePresentationV2;
using System;

namespace Cars.PitStopPanic
{
	public class SendReportOnGameCompletedBehaviour : AbstractMonitorBehaviour
	{
		[SerializeField]
		private AbstractMonitorBehaviour _animationCompleted = null;

		private void Start()
		{
			StartCoroutine (WaitToRegister());
		}

		private void GameManager_GameCompleted(object sender, EventArgs e)
		{
			// Each report starts its own delay, so two reports give two relays.
			StartCoroutine(DelayReport ());
		}

		private void OnDestroy()
		{
			if (_animationCompleted != null)
			{
				_animationCompleted.Reported -= GameManager_GameCompleted;
			}
		}

		private IEnumerator WaitToRegister ()
		{
			yield return new WaitForSeconds (0.5f);

			_animationCompleted.Reported += GameManager_GameCompleted;
		}

		private IEnumerator DelayReport()
		{
			yield return new WaitForSeconds (0.5f);
			OnReported (EventArgs.Empty);
		}
	}
}
