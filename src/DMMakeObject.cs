using UnityEngine;

/* Create object via specific setting, usually used when batch making same type object like missile.*/
public class DMMakeObject
{
    public string path;
    public Vector3 coor = Vector3.zero;
    public Quaternion angle = Quaternion.identity;
    public Vector3 scale = Vector3.one;
    public DMMakeObject(string _path, Vector3 _coor, Quaternion _angle, Vector3 _scale)
    {
        path = _path;
        coor = _coor;
        angle = _angle;
        scale = _scale;
    }
    /// <summary>
    /// Takes Euler angles in degrees and turns them into a rotation.
    /// </summary>
    public DMMakeObject(string _path, Vector3 _coor, Vector3 _angle, Vector3 _scale)
    {
        path = _path;
        coor = _coor;
        angle = Quaternion.Euler(_angle);
        scale = _scale;
    }
    public DMMakeObject(string _path)
    {
        path = _path;
    }
}
