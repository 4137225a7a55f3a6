// Stand-in for Unity's engine: Time (game time advanced by the host's frames).
namespace UnityEngine
{
	public static class Time
	{
		internal static double _t, _unscaled, _realBase;
		static float _scale = 1f;

		public static float time => (float)_t;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * _scale;
			_unscaled += dt;
			_t += deltaTime;
		}

		internal static void ResetState() { _realBase = Host._clock.Elapsed.TotalSeconds; _t = _unscaled = 0; _scale = 1f; deltaTime = unscaledDeltaTime = 0; frameCount = 0; }
	}
}
