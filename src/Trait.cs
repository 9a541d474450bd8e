/*
 * Checks condition lists against a JSON play record and applies numeric changes to it. Keys are
 * slash paths resolved through Tables.GetData. Values found there stay as container nodes or are
 * converted by DMData.String2Object, and a path that is not found is converted as literal text.
 * CheckWhere requires every condition to pass, while Operation passes when any one candidate value
 * matches. ApplyAbility reads pairs of path and value, adds the value, and writes the result back
 * as a string.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DMSimpleJSON;

public class Trait
{
    /// <summary>
    /// The comparison or arithmetic kind is picked by GetType: float beats int, which beats bool,
    /// and string is the fallback.
    /// </summary>
    enum eType
    {
        Float,
        Int,
        Bool,
        String
    }

    public Trait()
    {
    }

    /// <summary>
    /// Every entry of whereList must pass, and an entry whose value is not an array fails. An empty
    /// list passes.
    /// </summary>
    public static bool CheckWhere(JSONClass play, JSONClass whereList)
    {
        foreach (KeyValuePair<string, JSONNode> pair in whereList.Dict)
        {
            if (OperationArray(play, pair.Key, pair.Value as JSONArray) == false)
                return false;
        }

        return true;
    }

    /// <summary>
    /// The ability array is flat, alternating target path and amount, for example ["stat/power", 5,
    /// "stat/speed", 0.5]. Each pair is resolved and added, then stored.
    /// </summary>
    public static void ApplyAbility(JSONClass play, JSONArray ability)
    {
        int count = ability.Count;

        for (int i = 0; i < count; i += 2)
        {
            object des = GetKey2Object(play, ability[0 + i].Value);
            object value = GetValue2Object(play, ability[1 + i]);

            // When the target is a container, each child gets the amount added in place, as a
            // float if the amount is a float and as an int otherwise.
            if (des.GetType() == typeof(JSONClass) || des.GetType() == typeof(JSONArray))
            {
                JSONNode jsonArray = (JSONNode)des;
                int jsonCount = -1;

                while (++jsonCount < jsonArray.Count)
                {
                    if (value.GetType() == typeof(float))
                        jsonArray[jsonCount].AsFloat = jsonArray[jsonCount].AsFloat + (float)value;
                    else
                        jsonArray[jsonCount].AsInt = jsonArray[jsonCount].AsInt + (int)value;
                }
            }
            else
            {
                // For the Bool and String kinds the value is left as it is, so the target is
                // simply overwritten with the value's text.
                switch (GetType(des.GetType(), value.GetType()))
                {
                    case eType.Float:
                        value = DMData.toFloat(des) + DMData.toFloat(value);
                        break;
                    case eType.Int:
                        value = DMData.toInt(des) + DMData.toInt(value);
                        break;
                }

                Tables.SetData(play, ability[0 + i].Value, value.ToString());
            }
        }
    }

    private static eType GetType(Type type1, Type type2)
    {
        // For example, an int target with a float amount gives Float, so 3 + 0.5 yields 3.5.
        if (type1 == typeof(float) || type2 == typeof(float))
            return eType.Float;

        if (type1 == typeof(int) || type2 == typeof(int))
            return eType.Int;

        if (type1 == typeof(bool) || type2 == typeof(bool))
            return eType.Bool;

        return eType.String;
    }

    private static bool OperationArray(JSONClass play, string key, JSONArray where)
    {
        // A condition that is not a JSON array fails outright.
        if (where == null)
            return false;

        object des = GetKey2Object(play, key);

        // For a container target, the check passes when any child's converted value satisfies the
        // condition.
        if (des.GetType() == typeof(JSONClass) || des.GetType() == typeof(JSONArray))
        {
            foreach (JSONNode node in ((JSONNode)des).Childs)
            {
                if (Operation(play, DMData.String2Object(node.Value), where))
                    return true;
            }
        }
        else
        {
            return Operation(play, des, where);
        }
        
        return false;
    }

    private static bool Operation(JSONClass play, object des, JSONArray where)
    {
        // Element 0 names the operator and the remaining elements are candidate values, so
        // ["greaterThan", 3, 5] passes when the target exceeds 3 or 5.
        string oper = where[0].Value;
        int count = 0;

        while (++count < where.Count)
        {
            object value = GetValue2Object(play, where[count]);

            switch (GetType(des.GetType(), value.GetType()))
            {
                case eType.Float:
                    if (OperationFloat(des, value, oper))
                        return true;
                    break;
                case eType.Int:
                    if (OperationInt(des, value, oper))
                        return true;
                    break;
                case eType.Bool:
                    if (OperationBool(des, value, oper))
                        return true;
                    break;
                case eType.String:
                    if (OperationString(des, value, oper))
                        return true;
                    break;
            }
        }

        return false;
    }

    static bool OperationFloat(object obj1, object obj2, string oper)
    {
        float num1 = DMData.toFloat(obj1);
        float num2 = DMData.toFloat(obj2);

        // Only "equal", "greaterThan" and "lessThan" are recognised here; any other operator
        // returns false.
        if (oper== "equal")
        {
            if (num1 == num2)
                return true;
        }
        else if (oper == "greaterThan")
        {
            if (num1 > num2)
                return true;
        }
        else if (oper == "lessThan")
        {
            if(num1 < num2)
                return true;
        }

        return false;
    }

    static bool OperationInt(object obj1, object obj2, string oper)
    {
        int num1 = DMData.toInt(obj1);
        int num2 = DMData.toInt(obj2);

        if (oper == "equal")
        {
            if (num1 == num2)
                return true;
        }
        else if (oper == "greaterThan")
        {
            if (num1 > num2)
                return true;
        }
        else if (oper == "lessThan")
        {
            if (num1 < num2)
                return true;
        }

        return false;
    }

    static bool OperationBool(object obj1, object obj2, string oper)
    {
        bool bool1 = DMData.toBool(obj1);
        bool bool2 = DMData.toBool(obj2);

        // Booleans support only "equal".
        if (oper == "equal")
        {
            if (bool1 == bool2)
                return true;
        }

        return false;
    }

    static bool OperationString(object obj1, object obj2, string oper)
    {
        // Strings support only "equal", comparing the ToString forms exactly.
        if (oper == "equal")
        {
            if (obj1.ToString() == obj2.ToString())
                return true;
        }

        return false;
    }

    static object GetValue2Object(JSONClass play, JSONNode node)
    {
        // A three-element array [a, b, c] evaluates a + b * c, with each element resolved as a
        // path or a literal. The kind is chosen from b and c only, so [10, "lv", 2] with lv 3
        // gives 16. Non-numeric kinds return an empty string.
        if (node.GetType() == typeof(JSONArray))
        {
            object key1 = GetKey2Object(play, node[0].Value);
            object key2 = GetKey2Object(play, node[1].Value);
            object key3 = GetKey2Object(play, node[2].Value);

            switch (GetType(key2.GetType(), key3.GetType()))
            {
                case eType.Float:
                    return DMData.toFloat(key1) + (DMData.toFloat(key2) * DMData.toFloat(key3));
                case eType.Int:
                    return DMData.toInt(key1) + (DMData.toInt(key2) * DMData.toInt(key3));
            }

            return string.Empty;
        }
        else
            return GetKey2Object(play, node.Value);
    }

    static object GetKey2Object(JSONClass play, string key)
    {
        JSONNode node = Tables.GetData(key, play);
        // Container nodes are returned as they are, and leaf values are converted from their text.
        // When the path is not found, the key text itself is converted, so a literal like "5" acts
        // as a constant.
        return node != null && node.GetType() != typeof(JSONData) ? node : DMData.String2Object(node == null ? key : node.Value);
    }
}
