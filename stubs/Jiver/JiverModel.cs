// Stand-in for the Jiver chat SDK for Unity's model (JiverModel): a channel with its messages, and
// the user, system and broadcast messages the service delivers. A channel's member count is the
// one user while connected to it.
using System.Collections.Generic;

namespace JiverModel
{
	public class Channel
	{
		readonly string m_Url;
		internal readonly List<Message> m_Messages = new List<Message>();

		public Channel(string url)
		{
			m_Url = url;
		}

		public string GetUrl()
		{
			return m_Url;
		}

		public int GetMemberCount()
		{
			return Jiver.s_Connected == this ? 1 : 0;
		}
	}

	public class Message
	{
		readonly string m_SenderName;
		readonly string m_Message;

		public Message(string senderName, string message)
		{
			m_SenderName = senderName;
			m_Message = message;
		}

		public string GetSenderName()
		{
			return m_SenderName;
		}

		public string GetMessage()
		{
			return m_Message;
		}
	}

	public class SystemMessage
	{
		readonly string m_Message;

		public SystemMessage(string message)
		{
			m_Message = message;
		}

		public string GetMessage()
		{
			return m_Message;
		}
	}

	public class BroadcastMessage
	{
		readonly string m_Message;

		public BroadcastMessage(string message)
		{
			m_Message = message;
		}

		public string GetMessage()
		{
			return m_Message;
		}
	}
}
