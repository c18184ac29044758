// Stand-in for the game engine (UnityEngine): Time, read from the frame loop's own clock.
namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get { return EngineLoop.s_DeltaTime; } }

		public static float unscaledDeltaTime { get { return EngineLoop.s_UnscaledDeltaTime; } }

		public static float time { get { return EngineLoop.s_Time; } }

		public static float unscaledTime { get { return EngineLoop.s_UnscaledTime; } }

		public static float realtimeSinceStartup { get { return EngineLoop.s_RealTime; } }

		public static float timeScale
		{
			get { return EngineLoop.s_TimeScale; }
			set { EngineLoop.s_TimeScale = value < 0f ? 0f : value; }
		}
	}
}
