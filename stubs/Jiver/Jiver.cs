// Stand-in for the Jiver chat SDK for Unity (global Jiver): the chat service kept in memory for
// one user. Channels live per app id; a channel is opened by its first Join. Answers go at once to
// the active JiverResponder in the scene: Connect gives OnConnect and then the channel's last
// prevMessageLimit messages, a sent message comes back as received, a channel list query answers
// with the app's channels, and a call out of order gives OnError.
using System.Collections.Generic;
using JiverModel;
using UnityEngine;

public static class Jiver
{
	// The stand-in's own error codes.
	internal const int ErrorNotLoggedIn = 1;
	internal const int ErrorNotJoined = 2;
	internal const int ErrorNotConnected = 3;

	static readonly Dictionary<string, List<Channel>> s_Apps = new Dictionary<string, List<Channel>>();
	static List<Channel> s_Channels = new List<Channel>();
	static string s_UserId;
	static string s_Nickname;
	static Channel s_Joined;
	internal static Channel s_Connected;

	public static void Init(string appId)
	{
		string key = appId ?? string.Empty;
		if (!s_Apps.TryGetValue(key, out s_Channels))
			s_Apps[key] = s_Channels = new List<Channel>();
		s_UserId = null;
		s_Nickname = null;
		s_Joined = null;
		s_Connected = null;
	}

	public static void Login(string userId, string nickname)
	{
		s_UserId = userId;
		s_Nickname = nickname;
	}

	public static void Join(string channelUrl)
	{
		s_Joined = s_Channels.Find(c => c.GetUrl() == channelUrl);
		if (s_Joined == null)
			s_Channels.Add(s_Joined = new Channel(channelUrl));
	}

	public static void Connect(int prevMessageLimit)
	{
		JiverResponder responder = Object.FindObjectOfType<JiverResponder>();
		if (string.IsNullOrEmpty(s_UserId))
		{
			Error(responder, ErrorNotLoggedIn);
			return;
		}
		if (s_Joined == null)
		{
			Error(responder, ErrorNotJoined);
			return;
		}
		s_Connected = s_Joined;
		if (responder == null)
			return;
		responder.OnConnect(s_Connected);
		List<Message> messages = s_Connected.m_Messages;
		for (int i = System.Math.Max(0, messages.Count - prevMessageLimit); i < messages.Count; i++)
			responder.OnMessageReceived(messages[i]);
	}

	public static void Disconnect()
	{
		s_Connected = null;
	}

	public static void SendMessage(string message)
	{
		JiverResponder responder = Object.FindObjectOfType<JiverResponder>();
		if (s_Connected == null)
		{
			Error(responder, ErrorNotConnected);
			return;
		}
		Message sent = new Message(s_Nickname, message);
		s_Connected.m_Messages.Add(sent);
		if (responder != null)
			responder.OnMessageReceived(sent);
	}

	public static void QueryChannelList(bool usingCache)
	{
		JiverResponder responder = Object.FindObjectOfType<JiverResponder>();
		if (responder != null)
			responder.OnQueryChannelList(new List<Channel>(s_Channels));
	}

	static void Error(JiverResponder responder, int errorCode)
	{
		if (responder != null)
			responder.OnError(errorCode);
	}
}
