/*
 * Logs each Update and FixedUpdate, and each FixedUpdate sends "Error" to the attached FSM.
 * TestLog disables the component.
 */
using UnityEngine;

public class test : MonoBehaviour {

    void FixedUpdate()
    {
        Debug.Log("FixedStart");
        GetComponent<PlayMakerFSM>().SendEvent("Error");
        Debug.Log("FixedUpdate");
    }

	void Update ()
    {
        Debug.Log("Update");
	}

    public void TestLog()
    {
        Debug.Log("testLog");
        enabled = false;
    }

}
