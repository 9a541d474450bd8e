// Stand-in for UnityEngine.Time (Unity engine): advanced by Engine.Step, timeScale honoured, and
// deltaTime inside FixedUpdate the fixed step.
namespace UnityEngine
{
	public static class Time
	{
		static float s_DeltaTime;
		static float s_UnscaledDeltaTime;
		static float s_FixedDeltaTime = 0.02f;
		static float s_TimeScale = 1f;
		internal static bool s_InFixed;
		internal static float time;
		internal static int frameCount;
		internal static float realtimeSinceStartup;

		public static float deltaTime
		{
			get { return s_InFixed ? s_FixedDeltaTime : s_DeltaTime; }
		}

		public static float unscaledDeltaTime
		{
			get { return s_UnscaledDeltaTime; }
		}

		public static float fixedDeltaTime
		{
			get { return s_FixedDeltaTime; }
			set { s_FixedDeltaTime = value; }
		}

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value; }
		}

		/// <summary>
		/// dt is used uncapped here; Unity caps deltaTime at Time.maximumDeltaTime, a third of a
		/// second by default.
		/// </summary>
		internal static void BeginFrame(float dt)
		{
			frameCount++;
			s_UnscaledDeltaTime = dt;
			s_DeltaTime = dt * s_TimeScale;
			time += s_DeltaTime;
			realtimeSinceStartup += dt;
		}

		internal static void Reset()
		{
			s_DeltaTime = s_UnscaledDeltaTime = time = realtimeSinceStartup = 0f;
			s_FixedDeltaTime = 0.02f;
			s_TimeScale = 1f;
			frameCount = 0;
		}
	}
}
