using System;
using System.IO;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh engine, persistent folder and prefs cache for one test.</summary>
static class World
{
	public static string Fresh()
	{
		Engine.Reset();
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Engine.persistentDataPath = dir;
		ForgetStatic(typeof(DMDataPrefs), "_json");
		ForgetStatic(typeof(DMPatchPrefs), "_json");
		return dir;
	}

	/// <summary>Drops a class's cached static, as a new run of the program starts without it.</summary>
	public static void ForgetStatic(Type type, string field)
	{
		type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, null);
	}
}
