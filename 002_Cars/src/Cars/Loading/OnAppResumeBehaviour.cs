using System;
using UnityEngine;

namespace Cars.Loading
{
	/// <summary>
	/// Reports each time the app comes back to the foreground.
	/// </summary>
	public class OnAppResumeBehaviour : ModulePresentationV2.AbstractMonitorBehaviour
	{
		private void OnApplicationPause(bool paused)
		{
			if (!paused)
			{
				OnReported(EventArgs.Empty);
			}
		}
	}
}
