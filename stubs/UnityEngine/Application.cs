// Stand-in for UnityEngine.Application and the device statics (Unity engine): the paths and
// values the host sets; the platform is a desktop player, so src's Android branches are skipped.
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		Android = 11,
		LinuxPlayer = 13
	}

	public enum ThreadPriority
	{
		Low = 0,
		BelowNormal = 1,
		Normal = 2,
		High = 4
	}

	public static class Application
	{
		public static string persistentDataPath
		{
			get { return Engine.persistentDataPath; }
		}

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.LinuxPlayer; }
		}

		public static bool runInBackground { get; set; }

		public static int targetFrameRate { get; set; }

		public static ThreadPriority backgroundLoadingPriority { get; set; }

		/// <summary>At the end of the frame every object not kept is destroyed and the scene's roots (Resources/Scenes/&lt;name&gt;) come up.</summary>
		public static void LoadLevel(string name)
		{
			Engine.LoadLevel(name);
		}

		/// <summary>The scene's roots (Resources/Scenes/&lt;name&gt;) come up beside what is there at the end of the frame.</summary>
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			return Engine.LoadLevelAdditive(levelName);
		}
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;

		public static int sleepTimeout { get; set; }
	}

	public static class SystemInfo
	{
		public static int systemMemorySize
		{
			get { return (int)(System.GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); }
		}
	}

	public static class QualitySettings
	{
		static readonly string[] s_Names = { "FB2Low", "FB2Normal" };

		public static string[] names
		{
			get { return s_Names; }
		}

		public static int vSyncCount { get; set; }

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
		}
	}
}
