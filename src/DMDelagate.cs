/*
 * Declares delegate signatures for callbacks taking nothing, a bool, two ints, a JSONNode, one to
 * three objects, an object array, a string or a Vector3.
 */
using DMSimpleJSON;
using UnityEngine;

public class DMDelagate
{
    public delegate void Callback();
    public delegate void CallbackBool(bool Is);

    public delegate void CallbackInt2(int a, int b);
    public delegate void CallbackJson(JSONNode str);
    public delegate void CallbackObject(System.Object obj);
    public delegate void CallbackObject2(System.Object objA, System.Object objB);
    public delegate void CallbackObject3(System.Object objA, System.Object objB, System.Object objC);
    public delegate void CallbackObjects(System.Object[] obj);
    public delegate void CallbackString(string str);
    public delegate void CallbackVector3(Vector3 vec3);
}
