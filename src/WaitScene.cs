/*
 * Keeps the player's side. Awake runs and clears a one-shot static callback. SetIsHitter writes
 * matching isHitter and isPitcher flags into the "game" table.
 */
using UnityEngine;

public class WaitScene : MonoBehaviour {
    public static WaitScene     instance;
    public bool IsPlayerHitter;
	public static DMDelagate.Callback	awkaeCallback;
    void Awake()
    {
        instance = this;
		if(awkaeCallback != null)
		{
			awkaeCallback();
		}
		// Cleared so the callback runs at most once.
		awkaeCallback = null;
    }

    public void SetIsHitter(bool IsPlayerHitter)
    {
        this.IsPlayerHitter = IsPlayerHitter;

        DMSimpleJSON.JSONNode   gameData = Tables.instance.GetData("game");
        gameData["isHitter"].AsBool     =    IsPlayerHitter;
        gameData["isPitcher"].AsBool =      !IsPlayerHitter;
    }
}
