/*
 * Holds a parent and a local position, rotation and scale, defaulting to the origin, identity and
 * unit scale; Set applies them to a Transform.
 */
using UnityEngine;

public class DMInstantiate
{
    public Transform parent;
    public Vector3 coor = Vector3.zero;
    public Quaternion angle = Quaternion.identity;
    public Vector3 scale = Vector3.one;
    public DMInstantiate() { }
    public DMInstantiate(Transform parent)
    {
        this.parent = parent;
    }
    public DMInstantiate(Vector3 _coor, Quaternion _angle, Vector3 _scale)
    {
        coor = _coor;
        angle = _angle;
        scale = _scale;
    }
    public DMInstantiate(Vector3 _coor, Quaternion _angle)
    {
        coor = _coor;
        angle = _angle;
    }
    public DMInstantiate(Transform parent, Vector3 _coor, Quaternion _angle, Vector3 _scale)
    {
        this.parent = parent;
        coor = _coor;
        angle = _angle;
        scale = _scale;
    }
    public DMInstantiate(Transform parent, Vector3 _coor, Quaternion _angle)
    {
        this.parent = parent;
        coor = _coor;
        angle = _angle;
    }

    public void Set(Transform tm)
    {
        // The parent is set first so the local values that follow are relative to it. A null
        // parent moves the object to the scene root.
        tm.parent = parent;
        tm.localPosition = coor;
        tm.localRotation = angle;
        tm.localScale = scale;
    }
}
