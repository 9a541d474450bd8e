/*
 * Debug IMGUI picker for entries from one of three JSON tables on Tables.instance: characters,
 * bats and catchers. Start loads the character table's keys into list, so Tables.instance.chaJson
 * has to be filled by then. A header button cycles to the next table and rebuilds the key list. A
 * paged window shows one button per key, labelled with that entry's "name". Clicking one writes
 * the key into the matching string variable of the attached PlayMaker FSM and sends the matching
 * "UI / SET ..." event.
 */
using UnityEngine;
using System.Collections.Generic;
using DMSimpleJSON;

public class Custumer : MonoBehaviour
{
	enum eList{ character, bat, catcher };

    public static Custumer instance;
    public bool IsShowGUI = true;

    private eList      showList = eList.character;
    /// <summary>
    /// Left strip sized from the screen when the component is created: 15% of the width, starting
    /// at 10% of the height. At 1920x1080 this is x 0, y 108, w 288, h 972.
    /// </summary>
    private Rect    listRect        = new Rect(0, Screen.height * 0.1f, Screen.width * 0.15f, Screen.height - Screen.height * 0.1f);
    private List<string>    list    = new List<string>();
    /// <summary>
    /// Current table; list holds its keys in dictionary order, and DoList reads each label back
    /// through this node.
    /// </summary>
    private DMSimpleJSON.JSONNode    listNode = null;
    private PlayMakerFSM    pms;
    public int  listPos = 0;

	void Awake()
	{
        instance = this;
    }
	void Start () {
        pms = GetComponent<PlayMakerFSM>();
        listNode    =   Tables.instance.chaJson;

        foreach( var pair in listNode.AsObject.Dict )
        {
            list.Add(pair.Key);
        }
	}

	void OnGUI()
    {
        if (!IsShowGUI)
            return;
		// The header fills the space above the window, listRect.y - 5 pixels tall. Each click
		// moves character to bat, bat to catcher, and catcher back to character.
		if(GUI.Button(new Rect(0, 0, listRect.width, listRect.y - 5), (showList == eList.character) ? "Character List" : (showList == eList.bat) ? "Bat List" : "Catcher List"))
        {
            // The new table's keys replace the old ones, so paging restarts at the first entry.
            listPos = 0;
			list.Clear();
			switch( showList )
			{
			case eList.character:
				showList = eList.bat;
				listNode    =   Tables.instance.batJson;
				break;
			case eList.bat:
				showList = eList.catcher;
				listNode    =   Tables.instance.catcherJson;
				break;
			case eList.catcher:
				showList = eList.character;
				listNode    =   Tables.instance.chaJson;
				break;
			}

            foreach (var pair in listNode.AsObject.Dict)
			{
				list.Add(pair.Key);
			}
        }

		GUI.Window(1, listRect, DoList, string.Empty);
	}

    void DoList(int windowID)
    {
		
        int i = 0;
        // Rows per page: the window height in 30-pixel rows, less two for the << and >> buttons. A
        // height of 972 gives 32 - 2 = 30.
        int count = (int)(listRect.height / 30) - 2;
        if (GUI.Button(new Rect(0, listRect.height - 30, listRect.width, 30), ">>"))
        {
            listPos += count;
        }
        if (GUI.Button(new Rect(0, 0, listRect.width, 30), "<<"))
        {
            listPos -= count;
        }
        // Clamps so the last page is full. With 40 keys, 30 rows and listPos 30, this gives 10.
        // With fewer keys than rows it goes negative, and the next check sets it to 0.
        if (listPos > list.Count - count)
            listPos = list.Count - count;
        if (listPos < 0)
            listPos = 0;

        float up = 30;
        // i counts rows drawn and j indexes the key list. Rows start at y 30, below the << button.
        for (int j = listPos; i < count; ++i, ++j )
        {
            if (j >= list.Count)
                break;

            if (GUI.Button(new Rect(0, up, listRect.width, 30), listNode[list[j]]["name"]))
            {
				switch( showList )
				{
				case eList.character:
		            pms.FsmVariables.FindFsmString("characterID").Value = list[j];
					pms.SendEvent("UI / SET CHARACTER");
					break;
				case eList.bat:
		            pms.FsmVariables.FindFsmString("batID").Value = list[j];
					pms.SendEvent("UI / SET BAT");
					break;
				case eList.catcher:
					pms.FsmVariables.FindFsmString("catcherID").Value = list[j];
					pms.SendEvent("UI / SET CATCHER");
					break;
				}

                // After a selection, the rest of this frame's rows are not drawn.
                break;
            }
            
            up += 30;
        }
    }
}
