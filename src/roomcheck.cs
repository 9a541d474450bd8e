/*
 * Debug IMGUI overlay with read-only text rows for DMGooglePlay's room flags and participant
 * count, and for CreateRoom.instance's start flags and timer. Each row is 25 pixels tall and half
 * the screen wide. The first row is at y 325 because y is increased before each use. Both
 * DMGooglePlay.instance and CreateRoom.instance are read every OnGUI call.
 */
using UnityEngine;

public class RoomCheck : MonoBehaviour {


    void OnGUI()
    {
        int y = 300;

        GUI.TextField(new Rect(0, y += 25, Screen.width / 2, 25), "IsLeftRoom:" + DMGooglePlay.instance.IsLeftRoom);
        GUI.TextField(new Rect(0, y += 25, Screen.width / 2, 25), "IsLeftPeer:" + DMGooglePlay.instance.IsLeftPeer);
        GUI.TextField(new Rect(0, y += 25, Screen.width / 2, 25), "IsJoinPlayer:" + DMGooglePlay.instance.IsJoinPlayer);

        GUI.TextField(new Rect(0, y += 25, Screen.width / 2, 25), "IsConnecttingRoom:" + DMGooglePlay.instance.IsConnecttingRoom);
        GUI.TextField(new Rect(0, y += 25, Screen.width / 2, 25), "IsConnectedRoom:" + DMGooglePlay.instance.IsConnectedRoom);
        GUI.TextField(new Rect(0, y += 25, Screen.width / 2, 25), "IsCompleteRoom:" + DMGooglePlay.instance.IsCompleteRoom);
        GUI.TextField(new Rect(0, y += 25, Screen.width / 2, 25), "participants:" + DMGooglePlay.instance.participants.Count);

		GUI.TextField(new Rect(0, y += 25, Screen.width / 2, 25), "IsMyStart:" + CreateRoom.instance.IsMyStart);
		GUI.TextField(new Rect(0, y += 25, Screen.width / 2, 25), "IsSendStart:" + CreateRoom.instance.IsSendStart);
		GUI.TextField(new Rect(0, y += 25, Screen.width / 2, 25), "IsRecvStart:" + CreateRoom.instance.IsRecvStart);

		GUI.TextField(new Rect(0, y += 25, Screen.width / 2, 25), "time:" + CreateRoom.instance.time);
    }
}
