/*
 * Fills a tree of NGUI widgets from JSON fetched by key through JsonPlaymaker. OnUpdate builds the
 * static keyFormat table from the paired keys and formatJs arrays, walks the target's transforms
 * alongside the JSON, writes each leaf with SerialzeWiget, and then clears the table. Children
 * match JSON object members by name and array elements by integer names.
 */
using UnityEngine;
using System.Collections.Generic;
using DMSimpleJSON;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("NGUI")]
	[Tooltip("NguiSerializeList.")]
	 public class NguiSerialize : FsmStateAction
	{
		[RequiredField]
        public FsmGameObject wiget;
		
		[RequiredField]
		public FsmString jsName;

		[CompoundArray("FormatList", "Key", "FormatJs")]
		public FsmString[] keys;
        
        public FsmString[] formatJs;
        
		public FsmBool setActive;

        public bool everyFrame;

		#region var
		/// <summary>
		/// Static and shared by every instance: SetFormats fills it and OnUpdate clears it after
		/// each pass, so SerialzeWiget calls made outside that pass see no formats.
		/// </summary>
		static Dictionary<string, string> keyFormat = null;
		#endregion var

		public override void Reset()
		{
			wiget = null;
			jsName = "/JS/";
			setActive = false;
            everyFrame = false;
            keys = null;
            formatJs = null;
		}

		public void SetFormats()
		{
			int max = keys.Length;
			if (max == 0) { keyFormat = null; return; }
			keyFormat = new Dictionary<string, string>();
			int i = -1;
			while (++i < max)
			{
				// keys[i] pairs with formatJs[i], and the format string is itself looked up by
				// key; a repeated key keeps the last format.
				keyFormat[keys[i].Value] = JsonPlaymaker.GetStringFromKey(formatJs[i].Value, Fsm);
			}
		}

		public override void OnEnter()
		{
            OnUpdate();
            if (!everyFrame) { Finish(); }
		}

        public override void OnUpdate()
        {
            if (wiget.Value == null) { return; }
            SetFormats();
            Serialize(wiget.Value.transform, JsonPlaymaker.GetJsonFromKey(jsName.Value, Fsm), setActive.Value);
            keyFormat = null;
        }

		public static void Serialize(Transform tm, JSONNode json, bool setActive)
		{
			if (json == null) { return; }
			if (setActive) { tm.gameObject.SetActive(true); }
			// A node with members is recursed into; a node with Count 0, including an empty object
			// or array, is written as a leaf value.
			if (json.Count > 0)
			{
				JSONClass jsonChilds = json.AsObject;
				if (jsonChilds != null)
				{
					foreach (Transform child in tm)
					{
						string name = child.name;
						if (jsonChilds.ContainsKey(name))
						{
							Serialize(child, jsonChilds[name], setActive);
						}
					}
				}
				JSONArray jsonArray = json.AsArray;
				if (jsonArray != null)
				{
					foreach (Transform child in tm)
					{
						string name = child.name;
						int idx;
						// Children whose names are not integers are skipped, so a child named "2"
						// takes element 2 of the array.
						if (!int.TryParse(name, out idx)) { continue; }
						Serialize(child, jsonArray[idx], setActive);
					}
				}
			}
			else
			{
				SerialzeWiget(tm.gameObject, json.Value);
			}
		}

		public static void SerialzeWiget(GameObject gameObj, string value)
		{
			if (gameObj == null) { Debug.LogError("Error"); return; }
			if (keyFormat != null && keyFormat.ContainsKey(gameObj.name))
			{
				int valueInt = 0;
				if (int.TryParse(value, out valueInt))
				{
					// The value is parsed before formatting so numeric format strings apply:
					// format "{0:D3}" turns "7" into "007".
					value = string.Format(keyFormat[gameObj.name], valueInt);
				}
				else
				{
					float valueFloat = 0f;
					if (float.TryParse(value, out valueFloat))
					{
						value = string.Format(keyFormat[gameObj.name], valueFloat);
					}
					else
					{
						value = string.Format(keyFormat[gameObj.name], value);
					}
				}
			}

			bool valueBool = false;
			// Boolean text is checked before any widget type: a toggle takes the value, and
			// otherwise the object is shown or hidden.
			if (bool.TryParse(value, out valueBool))
			{
				var toggle = gameObj.GetComponent<UIToggle>();
				if(toggle!=null)
				{
					toggle.value = valueBool;
				}
				else
				{
					gameObj.SetActive(valueBool);
				}
				return;
			}

			UIWidget uiWiget = gameObj.GetComponent<UIWidget>();
			if (uiWiget != null)
			{
				// The type must match exactly, so a subclass of UILabel, UISprite or UITexture
				// matches no branch and the value is dropped.
				var atype = uiWiget.GetType();
				if (atype == typeof(UILabel))
				{
					(uiWiget as UILabel).text = value;
				} else if (atype == typeof(UISprite))
				{
					(uiWiget as UISprite).spriteName = value;
				} else if (atype == typeof(UITexture))
				{
					FB2Resources.LoadTexture(value, uiWiget as UITexture);
				}
				return;
			}

			TextMesh textMesh = gameObj.GetComponent<TextMesh>();
			if (textMesh != null)
			{
				textMesh.text = value;
				return;
			}

			// Reached only when the object has neither a widget nor a TextMesh, so a number on a
			// label becomes text, not progress.
			float valueFloat2 = 0f;
			if (float.TryParse(value, out valueFloat2))
			{
				var bar = gameObj.GetComponent<UIProgressBar>();
				if (bar != null) { bar.value = valueFloat2; }
			}
		}
	}
}
