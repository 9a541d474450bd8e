// Stand-in for PlayMaker's ActionHelpers and FsmTime: the helpers the actions call.
using UnityEngine;

namespace HutongGames.PlayMaker
{
	public static class ActionHelpers
	{
		/// <summary>The FSM of the name on the GameObject (the first one for an empty name); null if none.</summary>
		public static PlayMakerFSM GetGameObjectFsm(GameObject go, string fsmName)
		{
			if (string.IsNullOrEmpty(fsmName))
				return go.GetComponent<PlayMakerFSM>();
			return PlayMakerFSM.FindFsmOnGameObject(go, fsmName);
		}

		public static bool IsLoopingWrapMode(WrapMode wrapMode)
		{
			return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong;
		}
	}

	public static class FsmTime
	{
		/// <summary>Unscaled seconds since the engine started (Time.realtimeSinceStartup).</summary>
		public static float RealtimeSinceStartup
		{
			get { return Time.realtimeSinceStartup; }
		}
	}
}
