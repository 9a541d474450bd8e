// Stand-in for the Jiver chat SDK for Unity's JiverResponder: the component through which the
// service answers (see Jiver.cs); a game derives it and overrides the callbacks.
using System.Collections.Generic;
using JiverModel;
using UnityEngine;

public abstract class JiverResponder : MonoBehaviour
{
	public abstract void OnConnect(Channel channel);

	public abstract void OnError(int errorCode);

	public abstract void OnMessageReceived(Message message);

	public abstract void OnSystemMessageReceived(SystemMessage message);

	public abstract void OnBroadcastMessageReceived(BroadcastMessage message);

	public abstract void OnQueryChannelList(List<Channel> channels);
}
