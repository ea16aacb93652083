using System;
using ModulePresentationV2;

namespace Cars.Utils
{
	/// <summary>
	/// Tells when the app goes to the background and comes back, from the engine's
	/// OnApplicationPause; it is also the monitor that the app-backgrounded conditions listen to.
	/// </summary>
	public class AppBackgroundingMonitorContainer : AbstractBackgroundedMonitorBehaviour
	{
		public event EventHandler<EventArgs> AppBackgroundedDetected;
		public event EventHandler<EventArgs> AppUnBackgroundedDetected;

		private void OnApplicationPause(bool paused)
		{
			if (paused)
			{
				OnBackgrounded(EventArgs.Empty);
				AppBackgroundedDetected.Raise(this);
			}
			else
			{
				OnUnBackgrounded(EventArgs.Empty);
				AppUnBackgroundedDetected.Raise(this);
			}
		}
	}
}
