/*
 * Builds the scrolling card-dictionary list. For every group in dicJs it clones the partition
 * template. For every entry in a group it clones the line template and fills the card slots with
 * SetCard. SetCard tallies the counters, and the owned-card data at getJs shows which cards are
 * collected and whether a line's bonus was taken. The templates are active only while they are
 * cloned. At the end the counters are written out as strings, and the summed collider heights go
 * to storeTotalHeight.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using System;
using System.Collections.Generic;
using DMSimpleJSON;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
	[ActionCategory("FB2/Game")]
	public class FB2_MakeDicObject : FsmStateAction
	{
		[RequiredField]
		public GameObject partition;
		public GameObject line;
		public GameObject parent;
		public FsmInt baseOffset;
		public FsmInt lineOffset;
		public FsmString dicJs;
		public FsmString getJs;
		public FsmString itemType;
		public FsmString storeTotalCardJs;
		public FsmString storeGetCardJs;
		public FsmString storeCompleteJs;
		public FsmString storeGetCompleteJs;
		public FsmString storeLineJs;
		public FsmFloat storeTotalHeight;
		
		/// <summary>
		/// The counters are shared between OnEnter and SetCard. OnEnter zeroes them before each
		/// build.
		/// </summary>
		private int totalCount;
		private int getCount;
		private int completeCount;
		private int getCompleteCount;
		private int lineCount;
		
		public override void Reset()
		{
			partition = null;
			line = null;
			parent = null;
			baseOffset = 0;
			lineOffset = 0;
			dicJs = "/DB/cardDic/";
			getJs = "/DB/user/cardDic";
			itemType = "characters";
			storeTotalCardJs = null;
			storeGetCardJs = null;
			storeCompleteJs = null;
			storeGetCompleteJs = null;
			storeLineJs = null;
			storeTotalHeight = null;
		}

		/// <summary>
		/// Slots are children named "0" to "3". Each filled slot is renamed to its card id, so an
		/// index lookup only works once per clone.
		/// </summary>
		private void SetCard( Transform line, JSONArray array, JSONArray bonus, JSONArray getCard, bool isBonusComplete )
		{
			int i;
			int max = array.Count;
			this.lineCount++;
			// A line counts as complete only if every card is owned. An empty card array leaves it
			// complete.
			bool complete = true;
			i = -1;
			while( ++i < max ) {
				Transform trans = line.FindChild( i.ToString() );
				string itemId = array[i].Value;
				trans.name = itemId;
				JSONNode node = FB2ID2CardDisplay.Key2Card( null, Tables.instance.GetData( itemType.Value+"/"+itemId ).AsObject, false );
				NguiSerialize.Serialize( trans, node, false );
				// An owned card hides its "off" overlay. A null getCard means nothing in the line
				// is owned.
				if( getCard != null && getCard.FindString( itemId ) != -1 ) {
					getCount++;
					trans.Find( "off" ).gameObject.SetActive( false );
				} else {
					complete = false;
				}
				totalCount++;
			}
			// For a complete line, clear_tag shows when the bonus was already taken, and
			// button_get shows when it can still be claimed. completeCount counts both cases.
			if( complete ) {
				if( isBonusComplete ) {
					getCompleteCount++;
					line.Find( "clear_tag" ).gameObject.SetActive( true );
				} else {
					line.Find( "button_get" ).gameObject.SetActive( true );
				}
				completeCount++;
			}
			line.Find( "reward/reward_label" ).GetComponent< UILabel >().text = bonus[0].AsInt.ToString();

			// i continues from the card count, so unused slots up to index 3 are hidden. A line
			// holds at most four cards.
			for( ; i<4; i++ ) {
				line.FindChild( i.ToString() ).gameObject.SetActive( false );
			}

		}
		
		public override void OnEnter()
		{
			this.totalCount = 0;
			this.getCount = 0;
			this.completeCount = 0;
			this.getCompleteCount = 0;
			this.lineCount = 0;
			// The templates are switched on so the clones start active, and switched off again
			// after building.
			this.partition.SetActive( true );
			this.line.SetActive( true );
			Vector3 v3 = this.partition.transform.localPosition;
			Vector3 lineV3 = this.line.transform.localPosition;
			
			JSONClass getCardJson = null;
			JSONNode jNode = JsonPlaymaker.GetJsonFromKey( getJs.Value, this.Fsm );
			// When getJs has no data, every card is treated as not owned.
			if( jNode != null )
				getCardJson = jNode.AsObject;

			
			JSONClass cardDic = JsonPlaymaker.GetJsonFromKey( dicJs.Value, this.Fsm ).AsObject;
			float height = 0f; 
			foreach( KeyValuePair< string, JSONNode > kv1 in cardDic.Dict ) {
				Transform trans = DMScene.InstantiateOnScene( this.partition ).transform;
				trans.parent = parent.transform;
				trans.localPosition = v3;
				trans.localScale = Vector3.one;
				height += trans.GetComponent< BoxCollider >().size.y;
				trans.FindChild( "name" ).GetComponent< UILabel >().text = Tables.rootJson[ "str" ][ "CardDicGroups" ][ kv1.Key ].Value;
				// Partitions and lines move by the same total per group: baseOffset plus
				// lineOffset for each line. With baseOffset -40, lineOffset -100 and two lines,
				// both positions drop by 240.
				v3.y += this.baseOffset.Value;
				foreach( KeyValuePair< string, JSONNode > kv2 in kv1.Value.AsObject.Dict ) {
					Transform lineTrans = DMScene.InstantiateOnScene( this.line ).transform;
					lineTrans.parent = parent.transform;
					lineTrans.localPosition = lineV3;
					lineTrans.localScale = Vector3.one;
					height += lineTrans.GetComponent< BoxCollider >().size.y;
					// Owned-card data is keyed by group key plus entry key. The claimed flag sits
					// under the same key with "Complete" appended.
					string key = kv1.Key + kv2.Key;
					if( getCardJson == null ) {
						SetCard( lineTrans, kv2.Value[ "cards" ].AsArray, kv2.Value[ "bonus" ].AsArray, null, false );
					} else {
						SetCard( lineTrans, kv2.Value[ "cards" ].AsArray, kv2.Value[ "bonus" ].AsArray, getCardJson.ContainsKey( key )? getCardJson[key].AsArray : null, getCardJson[key+"Complete"].AsBool );
					}
					v3.y += this.lineOffset.Value;
					lineV3.y += this.lineOffset.Value;
				}
				lineV3.y += this.baseOffset.Value;
			}
			this.partition.SetActive( false );
			this.line.SetActive( false );
			JsonPlaymaker.SetStringFromKey( this.Fsm, storeTotalCardJs.Value, this.totalCount.ToString() );
			JsonPlaymaker.SetStringFromKey( this.Fsm, storeGetCardJs.Value, this.getCount.ToString() );
			JsonPlaymaker.SetStringFromKey( this.Fsm, storeCompleteJs.Value, this.completeCount.ToString() );
			JsonPlaymaker.SetStringFromKey( this.Fsm, storeGetCompleteJs.Value, this.getCompleteCount.ToString() );
			JsonPlaymaker.SetStringFromKey( this.Fsm, storeLineJs.Value, this.lineCount.ToString() );
			this.storeTotalHeight.Value = height;
			Finish();
		}
		
	}
}
