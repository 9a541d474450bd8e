/*
 * Keeps the shadow flat under its parent. Each LateUpdate moves it to the parent's x and z at
 * height offsetY and turns it 90 degrees about X, whatever the parent's rotation. With no shadow
 * assigned, the component disables itself.
 */
using UnityEngine;

public class ballShadow : MonoBehaviour {
    public GameObject shadow = null;
    private Transform shadowTm = null;
    private Quaternion quat;
    public float offsetY = 0.05f;
    // Use this for initialization
    void Start()
    {
        if (shadow == null)
        {
            enabled = false;
        }
        else
        {
            shadowTm = shadow.transform;
            quat = Quaternion.Euler(90.0f, 0.0f, 0.0f);
        }
    }

    // Update is called once per frame
    void LateUpdate()
    {
        Vector3 coord = shadowTm.parent.position;
        coord.y = offsetY;
        shadowTm.position = coord;
        shadowTm.rotation = quat;
    }
}
