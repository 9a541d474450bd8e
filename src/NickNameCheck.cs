/*
 * Validates the nickname typed into inputObj's UILabel and reports the outcome to the object's
 * "FSM" PlayMaker machine. The checks run in order and stop at the first failure, writing a code
 * to the resultJs key and sending "error": "2" for a listed special character, space, hyphen or
 * newline, "1" for a length outside stringMin to stringMax, and "4" for a banned word. Otherwise
 * the code is "0" and the event is "ok".
 */
using UnityEngine;
using System.Text.RegularExpressions;
using DMSimpleJSON;

public class NickNameCheck : MonoBehaviour
{
	public GameObject inputObj;
	public int stringMin = 2;
	public int stringMax = 10;
	public string resultJs = "/JS/";

	public void CheckName(JSONArray banWord)
	{
		PlayMakerFSM fsm = PlayMakerFSM.FindFsmOnGameObject(gameObject, "FSM");
		string s = inputObj.GetComponent<UILabel>().text;
		string banString = @"[~!@\#$%^&*\()\=+|\\/:;?""<>']";
		Regex regex = new Regex(banString);
		if (regex.IsMatch(s) || s.Contains(" ") || s.Contains("-") || s.Contains("\n"))
		{
			JsonPlaymaker.SetStringFromKey(fsm.Fsm, resultJs, "2");
			fsm.SendEvent("error");
			return;
		}

		if(s.Length < stringMin || s.Length > stringMax)
		{
			JsonPlaymaker.SetStringFromKey(fsm.Fsm, resultJs, "1");
			fsm.SendEvent("error");
			return;
		}

		int c = banWord.Count;
		// The name is lowercased before matching, so a ban word hits only in its lowercase form.
		string temp = s.ToLower();
		for(int i = -1; ++i < c;)
		{
			if(!temp.Contains(banWord[i].Value)) continue;
			JsonPlaymaker.SetStringFromKey(fsm.Fsm, resultJs, "4");
			fsm.SendEvent("error");
			return;
		}

		JsonPlaymaker.SetStringFromKey(fsm.Fsm, resultJs, "0");
		fsm.SendEvent("ok");
	}
}
