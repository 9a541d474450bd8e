/*
 * Collects static conversions between Unity value types and strings, boxed objects, DMSimpleJSON
 * arrays and fixed-width binary. It also holds a TransformState snapshot that can be captured from
 * a Transform, interpolated and written back. The loose converters fall back to zero, false or a
 * repeated scalar on unparseable text, while the JSONArray overloads index fixed slots without
 * checking length. The GetDic overloads turn serialized key-value arrays into dictionaries.
 */
using System.IO;
using System.Collections.Generic;
using DMSimpleJSON;
using UnityEngine;

public class DMData
{
    public enum eCompare
    {
        Equal,
        NotEqual,
        LessThan,
        GreaterThan,
        LessEqual,
        GreaterEqual
    };

    public class TransformState
    {
        public float time = 0f;
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 scale; //local scale.

        /// <summary>
        /// Position and rotation come from world or local space according to the flags, but scale
        /// is always local. SetTransform must be given the same flags for the stored values to mean
        /// the same thing.
        /// </summary>
        public TransformState(float time, Transform tm, bool IsWorldPosition, bool IsWorldRotate)
        {
            this.time = time;
            this.position = IsWorldPosition ? tm.position : tm.localPosition;
            this.rotation = IsWorldRotate ? tm.rotation : tm.localRotation;
            this.scale = tm.localScale;
        }

        public TransformState(float time, Vector3 position, Quaternion rotation, Vector3 scale)
        {
            this.time = time;
            this.position = position;
            this.rotation = rotation;
            this.scale = scale;
        }

        /// <summary>
        /// Every component uses the same t, which these Unity calls clamp to 0..1. So t = 0.5 gives
        /// the midpoint in time, position and scale, and half the rotation arc through Slerp.
        /// </summary>
        public static TransformState Lerp(TransformState a, TransformState b, float t)
        {
            return new TransformState(Mathf.Lerp(a.time, b.time, t),
                                Vector3.Lerp(a.position, b.position, t),
                                Quaternion.Slerp(a.rotation, b.rotation, t),
                                Vector3.Lerp(a.scale, b.scale, t));
        }

        public void SetTransform(Transform tm, bool IsWorldPosition, bool IsWorldRotation)
        {
            if (IsWorldPosition)
                tm.position = position;
            else
                tm.localPosition = position;

            if (IsWorldRotation)
                tm.rotation = rotation;
            else
                tm.localRotation = rotation;

            tm.localScale = scale;
        }
    }

    ///////////////////////////////////////////////////////////////////
    //Functions

    //Return the comparison equation as a boolean.
    public static bool Compare(object obj1, object obj2, eCompare compare)
    {
        // The float branch is tried first, so a mix of int and float compares as floats:
        // Compare(3, 2.5f, GreaterThan) turns 3 into 3f and returns true. A null obj1 or obj2
        // throws here on GetType.
        if (obj1.GetType() == typeof(float) || obj2.GetType() == typeof(float))
        {
            float val1 = DMData.toFloat(obj1);
            float val2 = DMData.toFloat(obj2);
            switch (compare)
            {
                case eCompare.Equal:
                    return (val1 == val2);
                case eCompare.NotEqual:
                    return (val1 != val2);
                case eCompare.LessThan:
                    return (val1 < val2);
                case eCompare.GreaterThan:
                    return (val1 > val2);
                case eCompare.LessEqual:
                    return (val1 <= val2);
                case eCompare.GreaterEqual:
                    return (val1 >= val2);
            }
        }

        // This is reached only when neither side is a float, and the other side is parsed.
        // Compare("10", 9, GreaterThan) tests 10 > 9 and returns true, while unparseable text
        // becomes 0.
        if (obj1.GetType() == typeof(int) || obj2.GetType() == typeof(int))
        {
            int val1 = DMData.toInt(obj1);
            int val2 = DMData.toInt(obj2);
            switch (compare)
            {
                case eCompare.Equal:
                    return (val1 == val2);
                case eCompare.NotEqual:
                    return (val1 != val2);
                case eCompare.LessThan:
                    return (val1 < val2);
                case eCompare.GreaterThan:
                    return (val1 > val2);
                case eCompare.LessEqual:
                    return (val1 <= val2);
                case eCompare.GreaterEqual:
                    return (val1 >= val2);
            }
        }

        // Any other pair compares as text through ToString, where only Equal and NotEqual are
        // handled. LessThan and the other ordering tests on two strings fall through to false.
        string sVal1 = obj1.ToString();
        string sVal2 = obj2.ToString();
        switch (compare)
        {
            case eCompare.Equal:
                return (sVal1 == sVal2);
            case eCompare.NotEqual:
                return (sVal1 != sVal2);
        }

        return false;
    }

    public static bool FindValue(string value, JSONNode json)
    {
        // A node whose runtime type is exactly JSONData matches on its string Value. Every other
        // node is searched depth-first through its children and returns on the first match, so an
        // empty array or object yields false.
        if(json.GetType() == typeof(JSONData))
        {
            return (json.Value == value);
        }
        else
        {
            foreach (JSONNode node in json.Childs)
            {
                if (FindValue(value, node))
                {
                    return true;
                }
            }
            return false;
        }
    }

    public static bool tryInt(string val, out int value)
    {
        // Null or empty text counts as a successful parse to 0, so a blank field reads as zero
        // rather than an error. Whitespace-only text still goes to TryParse and fails.
        if (string.IsNullOrEmpty(val))
        {
            value = 0;
            return true;
        }
        return int.TryParse(val, out value);
    }

    public static bool tryFloat(string val, out float value)
    {
        if (string.IsNullOrEmpty(val))
        {
            value = 0;
            return true;
        }
        return float.TryParse(val, out value);
    }

    public static int toInt(string val)
    {
        int ret = 0;
        // Failure leaves ret at 0, and int.TryParse rejects decimal text, so both "3.5" and "abc"
        // return 0.
        int.TryParse(val, out ret);
        return ret;
    }
    public static int toInt(object val)
    {
        // A boxed int is unboxed directly and anything else goes through ToString. A float 3.5f
        // becomes "3.5" and then 0, while a double 2.0 prints as "2" and becomes 2.
        if (val.GetType() == typeof(int))
        {
            return (int)val;
        }
        int ret = 0;
        int.TryParse(val.ToString(), out ret);
        return ret;
    }
    public static float toFloat(string val)
    {
        float ret = 0f;
        float.TryParse(val, out ret);
        return ret;
    }
    public static float toFloat(object val)
    {
        // A boxed float is returned as it is, and an int 3 prints as "3" and parses to 3f. Parsing
        // here and in toFloat(string) follows the current culture's number format.
        if (val.GetType() == typeof(float))
        {
            return (float)val;
        }

        float ret = 0f;
        float.TryParse(val.ToString(), out ret);
        return ret;
    }
    public static bool toBool(string val)
    {
        bool ret = false;
        // bool.TryParse accepts only "true" or "false" in any letter case, so "1" or "yes" give
        // false.
        bool.TryParse(val, out ret);
        return ret;
    }
    public static bool toBool(object val)
    {
        if (val.GetType() == typeof(bool))
        {
            return (bool)val;
        }
        bool ret = false;
        bool.TryParse(val.ToString(), out ret);
        return ret;
    }

    //Convert string to int, float, bool or string.
    public static object String2Object(string str)
    {
        // The order of attempts decides the type. "5" becomes an int, "5.5" fails as an int and
        // becomes a float, "True" becomes a bool, and anything else comes back as the same string.
        int ret1 = 0;
        if (int.TryParse(str, out ret1))
            return ret1;
        float ret2 = 0f;
        if (float.TryParse(str, out ret2))
            return ret2;
        bool ret3 = false;
        if (bool.TryParse(str, out ret3))
            return ret3;
        return str;
    }

    //Vector2
    public static Vector2 toVector2(Vector3 vec3)
    {
        return new Vector2(vec3.x, vec3.y);
    }

    /// <summary>
    /// Takes a Vector3 but writes only x and y at indices 0 and 1, so z is lost. Json2Vector2 reads
    /// the same two slots back.
    /// </summary>
    public static JSONArray Vector2toJson(Vector3 vec2)
    {
        JSONArray ret = new JSONArray();
        ret[0].AsFloat = vec2.x;
        ret[1].AsFloat = vec2.y;
        return ret;
    }

    public static Vector2 Json2Vector2(JSONArray json)
    {
        return new Vector2(json[0].AsFloat, json[1].AsFloat);
    }

    public static Vector2 Json2Vector2(JSONNode json)
    {
        JSONArray jarray = json as JSONArray;
        // A non-array node, or an array shorter than two, is read as one scalar repeated on both
        // axes. A value "2" gives (2, 2), and text that does not parse gives (0, 0).
        if (jarray == null || jarray.Count < 2)
        {
            float val = 0f;
            float.TryParse(json.Value, out val);
            return new Vector2(val, val);
        }
        return new Vector2(json[0].AsFloat, json[1].AsFloat);
    }

    //Vector3
    public static JSONArray Vector3toJson(Vector3 vec3)
    {
        JSONArray ret = new JSONArray();
        ret[0].AsFloat = vec3.x;
        ret[1].AsFloat = vec3.y;
        ret[2].AsFloat = vec3.z;
        return ret;
    }

    public static Vector3 Json2Vector3(JSONArray json)
    {
        return new Vector3(json[0].AsFloat, json[1].AsFloat, json[2].AsFloat);
    }

    public static Vector3 Json2Vector3(JSONNode json)
    {
        JSONArray jarray = json as JSONArray;
        // Three or more entries give x, y and z, and exactly two give z = 0. Anything else,
        // including a one-element array, falls through to the scalar path below, which repeats one
        // parsed value on all three axes.
        if (jarray != null)
        {
            if (jarray.Count >= 3)
            {
                return new Vector3(json[0].AsFloat, json[1].AsFloat, json[2].AsFloat);
            }
            else if (jarray.Count >= 2)
            {
                return new Vector3(json[0].AsFloat, json[1].AsFloat, 0f);
            }
        }
        float val = 0f;
        float.TryParse(json.Value, out val);
        return new Vector3(val, val, val);
    }
    //Vector4
    public static JSONArray Vector4toJson(Vector4 vec4)
    {
        JSONArray ret = new JSONArray();
        ret[0].AsFloat = vec4.x;
        ret[1].AsFloat = vec4.y;
        ret[2].AsFloat = vec4.z;
        ret[3].AsFloat = vec4.w;
        return ret;
    }

    public static Vector4 Json2Vector4(JSONArray json)
    {
        return new Vector4(json[0].AsFloat, json[1].AsFloat, json[2].AsFloat, json[3].AsFloat);
    }


    //Quatenion
    public static JSONArray Quatenion2Json(Quaternion quat)
    {
        JSONArray ret = new JSONArray();
        ret[0].AsFloat = quat.x;
        ret[1].AsFloat = quat.y;
        ret[2].AsFloat = quat.z;
        ret[3].AsFloat = quat.w;
        return ret;
    }

    public static Quaternion Json2Quatenion(JSONArray json)
    {
        // Components are read in x, y, z, w order, matching Quatenion2Json. The Quaternion
        // constructor stores them as given without normalizing.
        return new Quaternion(json[0].AsFloat, json[1].AsFloat, json[2].AsFloat, json[3].AsFloat);
    }

    public static Vector4 QuatenionToVector4(Quaternion quat)
    {
        return new Vector4(quat.x, quat.y, quat.z, quat.w);
    }

    public static Quaternion Vector4ToQuatenion(Vector4 vec4)
    {
        return new Quaternion(vec4.x, vec4.y, vec4.z, vec4.w);
    }
    //Color
    public static Color Json2Color(JSONNode json)
    {
        JSONArray jarray = json as JSONArray;
        // A missing or short array yields opaque black instead of throwing; the JSONArray overload
        // below has no such check.
        if (jarray == null || jarray.Count < 4)
        {
            return new Color(0, 0, 0, 1f);
        }
        return new Color(json[0].AsFloat, json[1].AsFloat, json[2].AsFloat, json[3].AsFloat);
    }

    public static Color Json2Color(JSONArray json)
    {
        return new Color(json[0].AsFloat, json[1].AsFloat, json[2].AsFloat, json[3].AsFloat);
    }

    public static JSONArray Color2Json(Color color)
    {
        JSONArray c = new JSONArray();
        c[0].AsFloat = color.r;
        c[1].AsFloat = color.g;
        c[2].AsFloat = color.b;
        c[3].AsFloat = color.a;
        return c;
    }

    //Rect
    public static JSONArray Rect2Json(Rect rect)
    {
        JSONArray jrect = new JSONArray();
        jrect[0].AsFloat = rect.x;
        jrect[1].AsFloat = rect.y;
        jrect[2].AsFloat = rect.width;
        jrect[3].AsFloat = rect.height;
        return jrect;
    }
    public static Rect Json2Rect(JSONArray json)
    {
        return new Rect(json[0].AsFloat, json[1].AsFloat, json[2].AsFloat, json[3].AsFloat);
    }

    ////////////////////////////////////////////////
    //JSONClass
    public static void ReplaceJson(JSONClass des, JSONClass src)
    {
        // Shallow merge: each top-level key of src overwrites the same key in des, and keys found
        // only in des stay.
        foreach (KeyValuePair<string, JSONNode> pair in src.Dict)
        {
            des[pair.Key] = pair.Value;
        }
    }

    /////////////////////////////////////////////////////
    //仿AS3把类型数据转换成定长的二进制。
    public static void ReadVector(BinaryReader br, out Vector3 v)
    {
        // Each component is one 4-byte single, read by BinaryReader in little-endian order. A
        // Vector3 therefore takes 12 bytes and must be read in the x, y, z order WriteVector uses.
        v.x = br.ReadSingle();
        v.y = br.ReadSingle();
        v.z = br.ReadSingle();
    }

    public static void ReadVectors(BinaryReader br, Vector3[] vs)
    {
        // The loop pre-increments from -1, visiting indices 0 through Length - 1. The caller's
        // array length decides how many vectors are read, and a stream that runs short throws
        // EndOfStreamException.
        for (int i = -1; ++i < vs.Length; )
        {
            vs[i].x = br.ReadSingle();
            vs[i].y = br.ReadSingle();
            vs[i].z = br.ReadSingle();
        }
    }

    public static void WriteVector(BinaryWriter bw, Vector3 v)
    {
        bw.Write(v.x);
        bw.Write(v.y);
        bw.Write(v.z);
    }

    public static void WriteVector4(BinaryWriter bw, Vector4 v)
    {
        bw.Write(v.x);
        bw.Write(v.y);
        bw.Write(v.z);
        bw.Write(v.w);
    }

    public static void ReadVector2(BinaryReader br, out Vector2 v)
    {
        v.x = br.ReadSingle();
        v.y = br.ReadSingle();
    }

    public static void ReadVector2s(BinaryReader br, Vector2[] vs)
    {
        for (int i = -1; ++i < vs.Length; )
        {
            vs[i].x = br.ReadSingle();
            vs[i].y = br.ReadSingle();
        }
    }

    public static void ReadVector4s(BinaryReader br, Vector4[] vs)
    {
        for (int i = -1; ++i < vs.Length; )
        {
            vs[i].x = br.ReadSingle();
            vs[i].y = br.ReadSingle();
            vs[i].z = br.ReadSingle();
            vs[i].w = br.ReadSingle();
        }
    }

    public static void WriteVector2(BinaryWriter bw, Vector2 v)
    {
        bw.Write(v.x);
        bw.Write(v.y);
    }

    ///////////////////////////////////////////////
    //List to Dictionary;
    public static Dictionary<string, Object> GetDic(ref DMKeyObject[] list)
    {
        Dictionary<string, Object> ret = new Dictionary<string, Object>();
        foreach (DMKeyObject data in list)
        {
            // A later entry with a repeated key overwrites the earlier one, and a null key makes
            // the Dictionary indexer throw.
            ret[data.key] = data.val;
        }
        // Because the parameter is ref, this nulls the caller's own array variable after
        // conversion. The same holds for every GetDic overload.
        list = null;
        return ret;
    }

    public static Dictionary<string, float> GetDic(ref DMKeyFloat[] list)
    {
        Dictionary<string, float> ret = new Dictionary<string, float>();
        foreach (DMKeyFloat data in list)
        {
            ret[data.key] = data.val;
        }
        list = null;
        return ret;
    }

    public static Dictionary<string, int> GetDic(ref DMKeyInt[] list)
    {
        Dictionary<string, int> ret = new Dictionary<string, int>();
        foreach (DMKeyInt data in list)
        {
            ret[data.key] = data.val;
        }
        list = null;
        return ret;
    }

    public static Dictionary<string, string> GetDic(ref DMKeyString[] list)
    {
        Dictionary<string, string> ret = new Dictionary<string, string>();
        foreach (DMKeyString data in list)
        {
            ret[data.key] = data.val;
        }
        list = null;
        return ret;
    }

    public static Dictionary<string, Color> GetDic(ref DMKeyColor[] list)
    {
        Dictionary<string, Color> ret = new Dictionary<string, Color>();
        foreach (DMKeyColor data in list)
        {
            ret[data.key] = data.val;
        }
        list = null;
        return ret;
    }
}
