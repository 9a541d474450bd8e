/*
 * Bridges the Jiver chat SDK to a PlayMaker state machine through a shared JSON tree. Public
 * methods forward login, connect, join and channel queries to the static Jiver API, and the
 * overridden callbacks write their results into the chat node kept at Tables.rootJson["chat"].
 * Incoming user, system and broadcast messages are filtered by country and banned text, then
 * queued in Tables.rootJson["_chatList"] and handed to the FSM one at a time whenever its active
 * state name contains sendState. Awake must run before any callback, because every callback writes
 * into the chat node it creates, and InitLanguage sets the language and country the filters read.
 */
using UnityEngine;
using System;
using DMSimpleJSON;
using JiverModel;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Jiver Chat 서버와 연결하고 메시지를 전달하는 인터페이스
/// </summary>
public class JiverCustomUI : JiverResponder
{
	/// <summary>
	/// Shared through Tables.rootJson["chat"]; holds language, languageChannel, country, the
	/// connect and channel-request flags, channels, messages and lastMessage.
	/// </summary>
	private JSONNode chat;
	/// <summary>
	/// Banned words loaded by InitLanguage; while this is null, incoming user messages are not
	/// word-filtered.
	/// </summary>
	private JSONArray ignoreChat;
	/// <summary>
	/// Substring the FSM's active state name must contain before a queued message is delivered; an
	/// empty string matches every state.
	/// </summary>
	public  string   sendState = "idle";
	public  string   sendEvent = "update";
	public  string   sendError = "error";
	/// <summary>
	/// Any system message containing one of these substrings is dropped.
	/// </summary>
	public	List<string> ignoreSystems = new List<string>();
	/// <summary>
	/// Channels whose parsed number is this value or higher are left out of chat["channels"].
	/// </summary>
	public  int      maxChannel = 10;
	/// <summary>
	/// Last list from OnQueryChannelList, kept so ChangeLanguage can rebuild chat["channels"]
	/// without a new query.
	/// </summary>
	private List<Channel> channels;
	public	JiverCustomUI(){}

	#region JiverResponder의 override method들
	public override void OnConnect( Channel channel )
	{
		// Channel URLs have the form language_name; only the segment after the first underscore is
		// stored, which is also what Join expects back. A URL with no underscore makes index 1
		// throw.
		chat["connectUrl"] = channel.GetUrl().Split( '_' )[1];
		// Connect and ConnectPrevMsg reset this to "false" before connecting.
		chat["isConnect"] = "true";
	}

	public override void OnQueryChannelList( List<Channel> channels )
	{
		this.channels = channels;
		SetChannelList();
	}

	/// <summary>
	/// Builds chat["channels"] from the most recently queried list, keeping only channels for the
	/// current language. Before any channel list query there is nothing to build.
	/// </summary>
	void SetChannelList()
	{
		List<Channel> channels = this.channels;
		if(channels == null) return;
		int cnt = channels.Count;
		string language = chat["language"].Value;
		Dictionary<int, Channel> tempList = new Dictionary<int, Channel>();
		int i;
		for(i = -1; ++i < cnt;)
		{
			string[] tempNames = channels[i].GetUrl().Split('_');
			// The segment before the underscore must occur inside chat["language"], e.g. "xx"
			// inside "xx_"; URLs with no underscore are skipped.
			if(tempNames.Length < 2 || !language.Contains(tempNames[0])) continue;
			// The channel number is the second segment minus its first nine characters:
			// "abcdefghi3" gives 3. A segment shorter than ten characters, or a remainder that is
			// not numeric, makes this throw. If two channels share a number, the later one is
			// kept.
			int prefix = int.Parse(tempNames[1].Substring(9));
			if(prefix >= maxChannel) continue;
			tempList[prefix] = channels[i];
		}

		cnt = tempList.Count;
		JSONArray ret = new JSONArray();
		// Entries are read by key 0 to Count-1, so the output is ordered by channel number and the
		// kept numbers are expected to start at 0 with no gaps.
		for(i = -1; ++i < cnt;)
		{
			ret[i]["url"] = tempList[i].GetUrl().Split('_')[1];
			ret[i]["memberCount"].AsInt = tempList[i].GetMemberCount();
		}
		chat["channels"] = ret;
		chat["isChannelRequest"] = "true";
	}

	// 에러가 발생 시 호출되는 callback 함수
	public override void OnError( int errorCode )
	{
		// Stored as text so the FSM can read it once it receives the sendError event.
		chat["errorCode"] = errorCode.ToString();
		GetComponent<PlayMakerFSM>().SendEvent( sendError );
	}

	public override void OnMessageReceived( Message message )
	{
		if( message == null ) return;

		if( message.GetMessage() == null ) return;

		if( message.GetSenderName() == null ) return;

		JSONClass json = null;
		// User message bodies are JSON objects; a body that fails to parse or is not an object is
		// dropped.
		try{ json = JSONNode.Parse( message.GetMessage() ) as JSONClass; } catch( Exception e ){ }

		if( json == null ) return;
		// The sender name from the SDK overrides any nickname inside the body.
		json["nickname"] = message.GetSenderName();

		// Only messages tagged "all" or matching the country set by InitLanguage get through.
		if( json["country"].Value != "all" && json["country"].Value != chat["country"].Value )
			return;

		#region 받은 메시지 필터링
		// Own messages bypass the word filter. Matching runs on the lowercased text, so a ban word
		// hits only in its lowercase form, and one hit drops the whole message.
		if( json["nickname"].Value != Tables.rootJson["user"]["nickname"].Value && ignoreChat != null )
		{
			string temp = json["message"].Value.ToLower();
			int cnt = ignoreChat.Count;
			for(int i = -1; ++i < cnt;)
			{
				if(temp.Contains(ignoreChat[i].Value))
					return;
			}
		}
		#endregion

		SendMessageEventEx( json );
	}

	public override void OnSystemMessageReceived( SystemMessage message )
	{
		JSONNode ret = new JSONClass();
		string temp = message.GetMessage();

		// A system message containing any configured substring is dropped; an empty entry matches
		// every message.
		foreach(string ignore in ignoreSystems)
		{
			if(temp.Contains(ignore)) return;
		}

		ret["message"] = temp;
		ret["type"]   = "system"; 

		SendMessageEventEx( ret );
	}
	
	public override void OnBroadcastMessageReceived( BroadcastMessage message )
	{
		JSONArray json = null;
		// Broadcast bodies are JSON arrays: element 0 is a country, filtered like a user
		// message's, and element 1 becomes the text.
		try{ json = JSONNode.Parse( message.GetMessage() ) as JSONArray; } catch( Exception e ){ return; }
		if( json == null ) return;
		if( json[0].Value != "all" && json[0].Value != chat["country"].Value )
			return;

		JSONClass retJson = new JSONClass();
		retJson["message"] = json[1].Value;
		retJson["type"] = "broadcast";
		SendMessageEventEx( retJson );

	}
	
	#endregion

	void SendMessageEvent()
	{
		PlayMakerFSM fsm = GetComponent<PlayMakerFSM>();

		if(string.IsNullOrEmpty(sendState) || fsm.ActiveStateName.Contains(sendState))
		{
			fsm.SendEvent( sendEvent );
		}
		else
		{
			StopCoroutine("DelaySendEvent");
			StartCoroutine("DelaySendEvent", fsm);
		}
	}

	IEnumerator DelaySendEvent( PlayMakerFSM fsm )
	{
		while( !fsm.ActiveStateName.Contains( sendState ) )
		{
			yield return null;
		}

		fsm.SendEvent( sendEvent );
	}

	void SendMessageEventEx( JSONNode json )
	{
		// The queue is created in the shared tree on first use.
		JSONArray eventArray = Tables.rootJson["_chatList"] as JSONArray;
		if( eventArray == null )
		{
			Tables.rootJson["_chatList"] = eventArray = new JSONArray();
		}
		eventArray.Add( json );

		// Only the push that takes the queue from empty to one entry starts the drain, so one
		// drain runs at a time and later pushes are picked up by the running loop.
		if( eventArray.Count == 1 )
		{
			StartCoroutine( "DelaySendEventEx" );
		}
	}

	IEnumerator DelaySendEventEx()
	{
		JSONArray array = Tables.rootJson["_chatList"] as JSONArray;
		PlayMakerFSM fsm = GetComponent<PlayMakerFSM>();

		// Each pass waits until the FSM is in a sendState state, then moves the oldest entry into
		// chat["messages"] and lastMessage before firing sendEvent, so the FSM sees one message
		// per event, in arrival order.
		while( array.Count > 0 )
		{
			while( !fsm.ActiveStateName.Contains( sendState ) )
			{
				yield return null;
			}
			JSONNode json = array[0];
			array.Remove(0);
			chat["messages"].Add( json );
			chat["lastMessage"] = json;
			fsm.SendEvent( sendEvent );
		}
		array = null;
	}

	List<byte> StringToByteArray(string str)
	{
		List<byte> ret = new List<byte>();

		int resultCount = str.Length / 2;
		int index = 0;
		if(str.Length % 2 == 1)
		{
			resultCount ++;
			index = -1;
		}

		List<string> temp = new List<string>();

		for(;index < str.Length;index+=2)
		{
			string x = string.Empty;
			if(index == -1) x = str.Substring(0,1);
			else x = str.Substring(index, 2);
			temp.Insert(0, x);
		}

		foreach(string t in temp)
		{
			byte b = System.Convert.ToByte(t, 16);
			ret.Add(b);
		}

		return ret;
	}

	String RemoveProblemChar(string src)
	{
		bool isValid = true;
		byte[] byte_ = System.Text.Encoding.Unicode.GetBytes (src);
		List<byte> list_byte = new List<byte>(byte_);
		int count = 0;
		foreach(var list in listProblemChar)
		{
			isValid = true;
			if(!list_byte.Contains(list[0])) 
				continue;
			int index = -1;
			for(int i = 0; i < list.Count; i ++)
			{
				if(!list_byte.Contains(list[i]))
				{
					isValid = false;
					break;
				}
			}
			if(!isValid) continue;
			for(int i = 0; i < list_byte.Count; i ++)
			{
				if(list[0] == list_byte[i])
				{
					index = i;
					break;
				}
			}
			if(index + list.Count > list_byte.Count) break;
			for(int i = 0; i < list.Count; i ++)
			{
				if(list[i] != list_byte[index + i])
				{
					isValid = false;
					break;
				}
			}		
			if(!isValid) continue;
			list_byte.RemoveRange(index, list.Count);
			count ++;
		}

		src = System.Text.Encoding.Unicode.GetString(list_byte.ToArray());

		return src;
	}	

	List<List<byte>> listProblemChar;

	#region 플레이메이커에서 콜하는 함수들
	void Awake()
	{
		// Creates and publishes the chat node. The language starts as the first entry of the
		// default chatLang list plus an underscore, which matches the channel URL prefix.
		Tables.rootJson["chat"] = chat = new JSONClass();
		chat["language"] = Tables.rootJson["etc"]["chatLang"]["default"][0].Value + "_";
		chat["messages"] = new JSONArray();
	}

	// Chat 서버에 메시지를 전송한다.
	void Submit( JSONNode chat )
	{
		// Sends the node's JSON text as the message body, the form OnMessageReceived parses.
		Jiver.SendMessage( chat.ToString() );
	}
		
	// Chat SDK Log In. Chat SDK 시작 시 무조건 호출
	public void Init( string appId )
	{
		Jiver.Init( appId );
	}

	public void InitLanguage(string lang)
	{
		// Reloaded on every language change; a value that is not a JSONArray leaves ignoreChat
		// null and turns word filtering off.
		ignoreChat = JsonPlaymaker.GetJsonFromKey("/DB/banWord/list", null) as JSONArray;
		if(string.IsNullOrEmpty(lang))
		{
			lang = Tables.rootJson["platform"]["language"].Value;
		}
		JSONArray langArr = null;
		// chatLang maps a language to [channel language, country], with "default" as the fallback:
		// an entry ["xx","yy"] gives language "xx_" and country "yy".
		if(Tables.rootJson["etc"]["chatLang"].AsObject.ContainsKey(lang))
		{
			langArr = Tables.rootJson["etc"]["chatLang"][lang].AsArray;
		}
		else
		{
			langArr = Tables.rootJson["etc"]["chatLang"]["default"].AsArray;
		}
		chat["languageChannel"] = langArr[0].Value;
		chat["language"] = langArr[0].Value + "_";
		chat["country"] = langArr[1].Value;
	}

	public void ChangeLanguage(JSONNode json)
	{
		string lang = json["lang"].Value;
		string olang = chat["language"].Value;
		InitLanguage(lang);

		// The channel list is rebuilt from the cached query only when the prefix changes, and the
		// caller's node is flagged so it can react.
		if(olang != chat["language"].Value)
		{
			SetChannelList();
			json["channelChange"] = "true";
		}
	}

	public void Join( string channelUrl )
	{
		// Prepends the language prefix, so callers pass the segment after the underscore, as
		// stored in chat["channels"] and connectUrl.
		Jiver.Join( chat["language"].Value + channelUrl );
	}

	public void Login(JSONNode user)
	{
		Jiver.Login(user["id"].Value, user["nickname"].Value);
	}

	public void Connect()
	{
		// Cleared here and set back to "true" only by OnConnect.
		chat["isConnect"] = "false";
		Jiver.Connect(0);
	}
	/// <summary>
	/// Same as Connect, but passes the caller's value to Jiver.Connect instead of 0.
	/// </summary>
	public void ConnectPrevMsg(int prevMsg)
	{
		chat["isConnect"] = "false";
		Jiver.Connect(prevMsg);
	}
	public void Disconnect()
	{
		Jiver.Disconnect();
	}
	public void GetChannelList(bool usingCache)
	{
		Jiver.QueryChannelList(usingCache);
	}
	#endregion
}
