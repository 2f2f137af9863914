// Stand-in for Unity's Time (engine, not rebuilt): scaled and unscaled time advanced by the host's frames.
namespace UnityEngine
{
	public static class Time
	{
		static float _timeScale = 1f;
		public static float time { get; private set; }
		static float _deltaTime;
		// Inside FixedUpdate (and the fixed step's coroutines and physics) deltaTime is the fixed step, as in Unity.
		internal static bool inFixedStep;
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : _deltaTime; } private set { _deltaTime = value; } }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float smoothDeltaTime { get { return _deltaTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime { get { return time; } }
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float timeSinceLevelLoad { get { return time; } }
		public static int frameCount { get; private set; }
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float timeScale { get { return _timeScale; } set { _timeScale = Mathf.Max(0f, value); } }

		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			deltaTime = Mathf.Min(dt, maximumDeltaTime) * _timeScale;
			time += deltaTime;
			frameCount++;
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
			frameCount = 0; _timeScale = 1f; fixedDeltaTime = 0.02f; inFixedStep = false;
		}
	}
}
