// Stand-in for the engine's clock: it moves only as EngineLoop runs frames.
namespace UnityEngine
{
	public static class Time
	{
		private static float _timeScale = 1f;

		public static float time { get; private set; }

		public static float deltaTime { get; private set; }

		public static float unscaledTime { get; private set; }

		public static float unscaledDeltaTime { get; private set; }

		public static float realtimeSinceStartup
		{
			get { return unscaledTime; }
		}

		public static float timeSinceLevelLoad
		{
			// Never reset when a scene loads, unlike Unity, where it counts from the last load.
			get { return time; }
		}

		public static float smoothDeltaTime
		{
			get { return deltaTime; }
		}

		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static int frameCount { get; private set; }

		public static float timeScale
		{
			get { return _timeScale; }
			set { _timeScale = value < 0 ? 0 : value; }
		}

		internal static void Advance(float seconds)
		{
			unscaledDeltaTime = seconds;
			unscaledTime += seconds;
			deltaTime = seconds * _timeScale;
			time += deltaTime;
			frameCount++;
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
			_timeScale = 1f;
			frameCount = 0;
		}
	}
}
