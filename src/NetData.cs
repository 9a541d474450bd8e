using UnityEngine;

/// <summary>
/// The two players' data (the user's /DB/user and the opponent's /DB/enemy), and the start of the
/// web client.
/// </summary>
public class NetData
{
	static NetData _instance;

	public PlayerData playerData;
	public PlayerData enemyData;

	public static NetData instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = new NetData();
				_instance.playerData = new PlayerData(Tables.rootJson["user"]);
				_instance.enemyData = new PlayerData(Tables.rootJson["enemy"]);
			}
			return _instance;
		}
	}

	/// <summary>
	/// Brings up the DMNetwork prefab, whose NetManager becomes NetManager.netMng.
	/// </summary>
	public static void Init()
	{
		GameObject pref = Resources.Load<GameObject>("DMNetwork");
		GameObject ins = Object.Instantiate(pref) as GameObject;
		ins.name = pref.name;
	}
}
