using System;
using System.IO;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh engine, persistent folder and prefs cache for one test.</summary>
static class World
{
	/// <summary>With a folder, a new run on the folder that an earlier run used.</summary>
	public static string Fresh(string dir = null)
	{
		Engine.Reset();
		dir = dir ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Engine.persistentDataPath = dir;
		ForgetStatic(typeof(DMDataPrefs), "_json");
		ForgetStatic(typeof(DMPatchPrefs), "_json");
		ForgetStatic(typeof(NetData), "_instance");
		Tables.rootJson = new DMSimpleJSON.JSONClass();
		DMSimpleJSON.JSON.ReplaceDic = null;
		DMAssetManager.language_code = string.Empty;
		DMPatchManager.localAssetPath = dir + Path.DirectorySeparatorChar;
		DMPatchManager.PatchDB.isPatch = new DMSimpleJSON.JSONClass();
		DMPatchManager.assetList = null;
		return dir;
	}

	/// <summary>Steps frames until done() or the wall-clock time runs out (downloads take real time).</summary>
	public static bool StepUntil(Func<bool> done, double seconds = 10)
	{
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		while (!done())
		{
			if (clock.Elapsed.TotalSeconds > seconds)
				return false;
			Engine.Step();
			System.Threading.Thread.Sleep(1);
		}
		return true;
	}

	/// <summary>Drops a class's cached static, as a new run of the program starts without it.</summary>
	public static void ForgetStatic(Type type, string field)
	{
		type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, null);
	}
}
