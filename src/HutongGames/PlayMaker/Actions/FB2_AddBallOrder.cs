/*
 * Keeps a trail of ball markers, the children of gameObject, which are named "0" up to maxCount-1.
 * On each call markCount grows by one, capped at maxCount. Every marker takes the local position
 * of the one before it, and the marker count decides which textures are shown. The newest marker,
 * "0", then moves to ballTarget's world x and y.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using JsonFx.Json;
using DMSimpleJSON;
namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Hit Position Judgment. foul/single/homerun")]
	[ActionCategory("FB2/Game")]
	public class FB2_AddBallOrder : FsmStateAction
	{
		[RequiredField]
		public FsmGameObject gameObject;
		[RequiredField]
		public FsmGameObject ballTarget;
		[RequiredField]
		public FsmInt markCount;
		[RequiredField]
		public FsmInt maxCount;
		
		public FB2_AddBallOrder()
		{
		}
		
		public override void Reset()
		{
			gameObject = null;
			ballTarget = null;
			markCount = null;
		}
		
		public override void OnEnter()
		{
			Transform parentTrans = this.gameObject.Value.transform;
			int max = this.maxCount.Value;
			int fullCnt = this.markCount.Value+1;
			if( fullCnt > max )
				fullCnt = max;
			this.markCount.Value = fullCnt;
			// Child names must parse to integers in [0, maxCount), because they are used as array
			// indexes.
			Transform[] transAry = new Transform[max];
			foreach( Transform t in parentTrans ) {
				 transAry[int.Parse(t.name)] = t;
			}
			// Positions are copied from the top down, so each marker reads its neighbour before
			// that neighbour is overwritten. With fullCnt 3: marker 2 takes 1's position, then
			// marker 1 takes 0's.
			int i = fullCnt;
			while( --i > 0 ) {
				Transform sameTrans = transAry[i];
				Transform chkTrans = transAry[i-1];
				sameTrans.localPosition = chkTrans.localPosition;
			}
			i = -1;
			while( ++i < fullCnt ) {
				transAry[i].gameObject.SetActive( true );
				// The texture comes from the FSM texture variable named fullCnt-i. With fullCnt 3,
				// marker 0 gets "3", 1 gets "2" and 2 gets "1".
				transAry[i].GetComponent<Renderer>().material.mainTexture = this.Fsm.Variables.FindFsmTexture( (fullCnt-i).ToString() ).Value;
			}
			Vector3 v3 = this.ballTarget.Value.transform.position;
			// Marker 0 keeps its own depth and takes only the target's x and y.
			v3.z = transAry[0].position.z;
			transAry[0].position = v3;
			Finish();
		}
		
	}
}
