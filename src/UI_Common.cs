/*
 * Handles the Escape key with a stack of notify entries. AddNotify pushes an entry for an object,
 * replacing any earlier one. Escape pops the newest entry whose object is active and whose named
 * FSM exists and is enabled, removes it, and sends its event. Escape is ignored while
 * UIButton.blockWidget is set, while the FSM's waitCount is above zero, or while the disable panel
 * or any of disableObjs is active.
 */
using UnityEngine;
using System.Collections.Generic;
using HutongGames.PlayMaker.Actions;

public class UI_Common : MonoBehaviour {

    public static UI_Common instance = null;

    [System.Serializable]
    public class NotifyObject
    {
        /// <summary>
        /// Object, FSM name and event that one Escape press delivers.
        /// </summary>
        [SerializeField]
        public GameObject   val;
        [SerializeField]
        public string fsmName;
        [SerializeField]
        public string eventName;

        public NotifyObject(GameObject val, string fsmName, string eventName)
        {
            this.val = val;
            this.fsmName = fsmName;
            this.eventName = eventName;
        }
    }

    public List<NotifyObject>   notifyObjects = new List<NotifyObject>();
    public GameObject[] disableObjs = new GameObject[0];

    void Awake()
    {
        instance = this;
    }

	void Update () {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            if (UIButton.blockWidget != null || GetComponent<PlayMakerFSM>().FsmVariables.FindFsmInt("waitCount").Value > 0)
                return;
            Transform tm = transform.FindChild("Camera/Anchor_center/Panel/disable");
            if (tm != null && tm.gameObject.activeSelf) return;

            // Destroyed entries are purged first, since reading activeSelf on a destroyed object
            // fails.
            CheckAlive();

            foreach(var obj in disableObjs)
            {
                if (obj.activeSelf)
                    return;
            }

            int count = notifyObjects.Count;
            // Walks from the newest entry so the most recent layer handles the key.
            for (int i = count - 1; i >= 0; --i)
            {
                var node = notifyObjects[i];
                // Inactive entries are skipped but kept for later presses.
                if (!node.val.activeSelf)
                    continue;

                PlayMakerFSM    fsm = PlayMakerFSM.FindFsmOnGameObject(node.val, node.fsmName);
                if(fsm != null && fsm.enabled)
                {
                    // Removed before the event is sent, so the FSM handling it can register again.
                    DelNotify(node.val);
                    fsm.SendEvent(node.eventName);
                    break;
                }
            }
        }
	}

    void CheckAlive()
    {
        for (int i = 0; i < notifyObjects.Count; ++i)
        {
            var obj = notifyObjects[i];
            if(obj.val ==   null )
            {
                notifyObjects.Remove(obj);
                // Steps back so the entry moved into this slot by Remove is not skipped.
                --i;
            }
        }
    }

    public void AddNotify(GameObject go, string fsmName, string eventName)
    {
        CheckAlive();

        // Through AddNotify, each object keeps at most one entry, and re-adding moves it to the
        // top.
        DelNotify(go);
        notifyObjects.Add(new NotifyObject(go, fsmName, eventName));
    }

    public void DelNotify(GameObject go)
    {
        int count = notifyObjects.Count;
        for (int i = 0; i < count; ++i)
        {
            var obj = notifyObjects[i];
            if (obj.val != go)
                continue;
            notifyObjects.Remove(obj);
            break;
        }
    }

    public void SetVibrate()
    {
        // Reads the saved vibration option and converts it with DMData.toBool.
        DeviceVibrate.vibrate = DMData.toBool(DMDataPrefs.GetString("option/vibration"));
    }
}
