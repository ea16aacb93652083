// Stand-in for the engine's Screen: how long the phone's screen waits before it sleeps.
namespace UnityEngine
{
	public static class Screen
	{
		/// <summary>-1 never sleeps, -2 follows the phone's own setting.</summary>
		public static int sleepTimeout { get; set; } = -2;
	}
}
