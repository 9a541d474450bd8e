// Stand-in for Xffect's XWeaponTrail (Xft): a weapon trail component that draws nothing; it keeps
// the material the inspector would set (a blank one here).
using UnityEngine;

namespace Xft
{
	public class XWeaponTrail : MonoBehaviour
	{
		public Material MyMaterial = new Material();

		public void Init()
		{
		}

		public void Activate()
		{
		}

		public void StopSmoothly(float fadeTime)
		{
		}
	}
}
