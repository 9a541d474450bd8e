// The boot: the native bridge and the resource root come up from their prefabs, the device
// answers the start-up handshake (as the Android side would, through CallbackJavaFunc), the
// platform version is set, the patch manager comes up (a new version resets the patch records;
// what an earlier run patched is read), and with --patch-url the patch is checked and downloaded.
using System;
using UnityEngine;

public static partial class Program
{
	static partial void Boot(string[] args)
	{
		DMNative native = FB2Native.native;
		native.Init(native.gameObject.name);
		native.InitLocale();
		native.CallbackJavaFunc("{\"method\":\"OnSetAppActive\",\"isGPSFailed\":\"false\",\"regId\":\"\"}");
		native.CallbackJavaFunc("{\"method\":\"OnInitLocale\",\"country\":\"kr\",\"market\":\"google\",\"language\":\"en\"}");
		native.SetPlatform("version/" + Option(args, "--version", "1.0.0"));
		native.SetPlatform("net/1");
		Console.WriteLine("resources: " + FB2Resources.resource.name + ", assets listed: " + FB2Resources.assetMng.GetAssetInfos().Count);

		DMPatchManager patch = DMPatchManager.instance;
		string patchUrl = Option(args, "--patch-url", null);
		if (patchUrl != null)
			Patch(patch, patchUrl.EndsWith("/") ? patchUrl : patchUrl + "/");
		Console.WriteLine("/DB/platform: " + Tables.rootJson["platform"].ToString());
	}

	static void Patch(DMPatchManager patch, string url)
	{
		patch.patchUrl = url;
		int size = -1, groups = -1, done = -1;
		string error = null;
		patch.PatchList((s, g) => { size = s; groups = g; }, e => error = e);
		Wait(() => size >= 0 || error != null);
		Console.WriteLine(error != null ? "patch check: " + error : "patch check: " + size + " bytes in " + groups + " groups");
		if (error != null || size <= 0)
			return;
		patch.Patch((d, count) => { done = d; Console.WriteLine("patched " + d + " of " + count); }, e => error = e);
		Wait(() => done >= groups || error != null);
		if (error != null)
			Console.WriteLine("patch: " + error);
		patch.PatchDBSave(true);
		Engine.Step();
	}

	/// <summary>Steps frames until done, for at most 30 seconds of wall time (downloads take real time).</summary>
	static void Wait(Func<bool> done)
	{
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		while (!done() && clock.Elapsed.TotalSeconds < 30)
		{
			Engine.Step();
			System.Threading.Thread.Sleep(1);
		}
	}
}
