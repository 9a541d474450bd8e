/*
 * Declares inspector-serializable key-value pairs, which DMData.GetDic turns into dictionaries
 * (all but DMKeyObject2). It also holds simple float and int ranges, and a DMRandomArray that
 * deals integers without repeats until its pool runs out.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class DMKeyObject
{
    [SerializeField] public string key;
    [SerializeField] public UnityEngine.Object val;
    [SerializeField] public Vector3 coor;
    [SerializeField] public Vector3 angle;
    [SerializeField] public Vector3 scale;
    public DMKeyObject(string _key, UnityEngine.Object _val, Vector3 _coor, Vector3 _angle, Vector3 _scale)
    {
        key = _key;
        val = _val;
        coor = _coor;
        angle = _angle;
        scale = _scale;
    }
}

[System.Serializable]
public class DMKeyObject2
{
    [SerializeField] public string key;
    [SerializeField] public Object val;
    public DMKeyObject2(string _key, UnityEngine.Object _val)
    {
        key = _key;
        val = _val;
    }
}

[System.Serializable]
public class DMKeyFloat
{
    [SerializeField] public string key;
    [SerializeField] public float val;
    public DMKeyFloat(string _key, float _val)
    {
        key = _key;
        val = _val;
    }
}

[System.Serializable]
public class DMKeyInt
{
    [SerializeField] public string key;
    [SerializeField] public int val;
    public DMKeyInt(string _key, int _val)
    {
        key = _key;
        val = _val;
    }
}

[System.Serializable]
public class DMKeyString
{
    [SerializeField] public string key;
    [SerializeField] public string val;
    public DMKeyString(string _key, string _val)
    {
        key = _key;
        val = _val;
    }
}

[System.Serializable]
public class DMKeyColor
{
    [SerializeField] public string key;
    [SerializeField] public Color val;
    public DMKeyColor(string _key, Color _val)
    {
        key = _key;
        val = _val;
    }
}

[System.Serializable]
public class DMObjectRange
{
    [SerializeField] public string key;
    [SerializeField] public UnityEngine.Object min;
    [SerializeField] public UnityEngine.Object max;
    public DMObjectRange() { }
    public DMObjectRange(string _key, UnityEngine.Object _valMin, UnityEngine.Object _valMax)
    {
        key = _key;
        min = _valMin;
        max = _valMax;
    }
}

[System.Serializable]
public class DMFloatRange
{
    [SerializeField] public float min = 0;
    [SerializeField] public float max = 1f;

    public DMFloatRange(float _min, float _max)
    {
        min = _min;
        max = _max;
    }

    public float length { get { return max - min; } }

    public float GetValue(float weight)
    {
        // Unclamped: with min 2 and max 6, weight 0.5 gives 4 and weight 1.5 gives 8.
        return min + (max - min) * weight;
    }
    public float GetWeight(float value)
    {
        // Outside the range the result is clamped to 0 or 1; inside, it inverts GetValue, so with
        // min 2 and max 6 a value of 5 gives 0.75.
        if (value < min)
            return 0;
        else if (value > max)
            return 1f;
        return (value - min) / (max - min);
    }
}

[System.Serializable]
public class DMIntRange
{
    [SerializeField] public int min;
    [SerializeField] public int max;

    public DMIntRange(int _min, int _max)
    {
        min = _min;
        max = _max;
    }
}

[System.Serializable]
public class DMRandomArray
{
    int min;
    int max;
    List<int> array = new List<int>();
    public DMRandomArray(int _min, int _max)
    {
        min = _min;
        max = _max;
        Init();
    }
    void Init()
    {
        // Refills the pool with every integer from min up to but not including max, so min 1 and
        // max 4 give 1, 2, 3. min must be below max, or the pool is empty and GetValue's index
        // throws.
        array.Clear();
        int value = min;
        while (value < max)
        {
            array.Add(value);
            ++value;
        }
    }
    public int GetValue()
    {
        // Random.Range with int arguments excludes its upper bound, so any remaining entry can be
        // picked. Removing it means each value comes out once per cycle, and the pool refills
        // right after the last one is drawn.
        int ret = array[Random.Range(0, array.Count)];
        array.Remove(ret);
        if (array.Count == 0)
            Init();
        return ret;
    }
}
