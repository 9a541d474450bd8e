/*
 * A test tool with an on-screen GUI that switches between the hitter and pitcher views and browses
 * one of three JSON tables (characters, bats or catchers) as a paged list of buttons. Start and
 * the list-cycling button both fill list with the keys of listNode, so list always indexes the
 * table that listNode holds. OnGUI draws the top buttons and then the list window, and DoList
 * draws that window. A click in the list applies the chosen key to the hitter or pitcher, the
 * hitter's bat, or the player's catcher, depending on showList.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DMSimpleJSON;

public class PlayEditor : MonoBehaviour {

	public static PlayEditor instance;
	public GameObject pitcherCamera;
	public GameObject hitterCamera;
	public int listPos;
    public bool IsShowGUI = true;

	enum eList {   
		character,
		bat,
		catcher
	}


    /// <summary>
    /// Starts at its default value, character, which matches the character table that Start loads.
    /// </summary>
    eList showList;
	bool IsShowHitter = true;
	JSONNode listNode;
	/// <summary>
	/// The list window takes the left 15% of the screen below a top strip of 10% of the screen
	/// height, which holds the list-cycling button.
	/// </summary>
	Rect listRect = new Rect(0, Screen.height*0.1f, Screen.width * 0.15f, Screen.height-Screen.height*0.1f);
	List<string> list = new List<string>();


	// Use this for initialization
	void Awake()
	{
		instance = this;
	}

	void Start () {
		listNode = Tables.instance.chaJson;
		foreach (KeyValuePair<string,JSONNode> r in listNode.AsObject.Dict){
			list.Add(r.Key);
		}
	}
	
	void OnGUI () {
        if (IsShowGUI == false)
        {
            return;
        }
		if (GUI.Button(new Rect(Screen.width*0.4f, 0, Screen.width * 0.2f, Screen.height*0.1f), IsShowHitter? "Change Pitching" : "Change Hitting" )){
			// Only one view is live at a time: each branch turns on one camera and one editor
			// component and turns off the other pair.
			IsShowHitter = !IsShowHitter;			
			if ( IsShowHitter ){
				hitterCamera.SetActive(true);
				pitcherCamera.SetActive(false);
				GetComponent<PitcherEditor>().enabled = false;
				GetComponent<HitterEditor>().enabled = true;
			}else{
				hitterCamera.SetActive(false);
				pitcherCamera.SetActive(true);
				GetComponent<PitcherEditor>().enabled = true;
				GetComponent<HitterEditor>().enabled = false;
			}
		}
        string str;
        if (showList == eList.character)
        {
            str = "Character List";
        }
        else
        {
            if (showList == eList.bat)
            {
                str = "Bat List";
            }
            else
            {
                str = "Catcher List";
            }
        }
		if (GUI.Button(new Rect(0,0, listRect.width, listRect.y-5), str)){
            // The new table can be shorter than the old one, so paging starts again from the top.
            listPos = 0;
			list.Clear();
			switch(showList){
			case eList.character :
				showList = eList.bat;
				listNode = Tables.instance.batJson;
				break;
			case eList.bat :
				showList = eList.catcher;
				listNode = Tables.instance.catcherJson;
				break;
			case eList.catcher :
				showList = eList.character;
				listNode = Tables.instance.chaJson;
				break;
			}
			foreach (KeyValuePair<string,JSONNode> r in listNode.AsObject.Dict){
				list.Add(r.Key);
			}
		}

		GUI.Window(1, listRect, DoList, string.Empty);
	}

	void DoList(int windowID){
		
		// Counts the 30-pixel rows that fit between the << and >> buttons. A 900-pixel window
		// gives 30 - 2 = 28 rows.
		int siz = (int)(listRect.height / 30f) -2;
		if (GUI.Button(new Rect (0, listRect.height-30, listRect.width, 30), ">>")){
			listPos += siz;
		}   
		if (GUI.Button(new Rect (0, 0 , listRect.width, 30), "<<")){
			listPos -= siz;
		}
		// The upper clamp runs before the lower one, so a list shorter than one page ends with
		// listPos at 0, not negative.
		if (listPos > list.Count - siz){
			listPos = list.Count - siz;
		}
		if (listPos < 0){
			listPos = 0;
		}
		//----------------list view--------------------
		float posY = 30;
		int index = listPos;
		for (int i = 0; i < siz; i++){
			if (index >= list.Count){
				break;
			}
			if (GUI.Button(new Rect (0, posY, listRect.width, 30), listNode[list[index]] ["name"])){
				switch (showList)
				{
					case eList.character:
						Athlete athlete = (IsShowHitter) ? (Athlete)Hitter.instance : (Athlete)Pitcher.instance;;
						athlete.ChangeCharacter(list[index]);
						break;

					case eList.bat:
						Hitter.instance.GetComponentInChildren<Character>().ChangeBat(list[index]);
						break;

					case eList.catcher:
						NetData.instance.playerData.catcher = Catcher.LoadCatcherFromID(list[index], new DMInstantiate());
						Catching.instance.GetComponent<PlayMakerFSM>().SendEvent("GAME / INIT");
						break;
				}
				// Stops drawing the remaining rows after a click for this GUI pass.
				break;
			}

			index++;
			posY += 30;
		}
	}
}
