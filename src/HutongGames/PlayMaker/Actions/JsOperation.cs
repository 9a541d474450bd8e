/*
 * Applies one arithmetic operation to two values read from JSON paths and writes the result to
 * storeJs, with storeType choosing how the values are read. Float and Int results are built as
 * strings, and that string is also copied to the optional store variable. Vector2 and Vector3
 * operands are read as JSON nodes, combined, and written back as JSON nodes. OnEnter runs one
 * update and finishes unless everyFrame keeps it running, and OnExit passes this Fsm to
 * JsonPlaymaker.jsonList.Remove.
 */
using UnityEngine;
using DMSimpleJSON;
using System.Collections.Generic;
using System;
using System.Linq.Expressions;
using System.Linq;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("FB2")]
    [Tooltip("Gets the Position of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable")]
    public class JsOperation : FsmStateAction
    {
        /// <summary>
        /// Selects both how the two inputs are parsed and how the result is stored, not only the
        /// type of the result.
        /// </summary>
        public enum varType
        {
            Float,
            Int,
            Vector2,
            Vector3,
        }

        /// <summary>
        /// How to perform the math operation.
        /// </summary>
        public enum Operation
        {
            Add,
            Subtract,
            Multiply,
            Divide,
            Min,
            Max,
            Remainder,
        };

        [RequiredField]
        public FsmString jsValue1;

        [RequiredField]
        public FsmString jsValue2;

        /// <summary>
        /// Remainder has no case in the vector branches, so there it leaves the first vector
        /// unchanged.
        /// </summary>
        public Operation oper;

        public varType storeType;

        public FsmString storeJs;

        /// <summary>
        /// When true, OnUpdate repeats the operation each frame, re-reading both operands.
        /// </summary>
        public bool everyFrame;

        [UIHint(UIHint.Variable)]
        public FsmString store;

        public override void Reset()
        {
            jsValue1 = "/JS/";
            jsValue2 = "/JS/";
            oper = Operation.Add;
            storeType = varType.Int;
            storeJs = "/JS/";

            store = new FsmString
            {
                UseVariable = true
            };
            
            everyFrame = false;
        }


        /// <summary>
        /// Parses both strings with DMData.toFloat and applies oper; for example, "7" and "2" give
        /// 9 for Add, 3.5 for Divide and 1 for Remainder. Division or remainder by zero follows
        /// IEEE float rules, giving infinity or NaN rather than throwing.
        /// </summary>
        private float SetFloatOperater(string str1, string str2)
        {
            float   float1 = DMData.toFloat(str1);
            float   float2 = DMData.toFloat(str2);

            switch (oper)
            {
                case Operation.Add:         // +
                    float1 = float1 + float2;
                    break;
                case Operation.Subtract:    // -
                    float1 = float1 - float2;
                    break;
                case Operation.Multiply:    // *
                    float1 = float1 * float2;
                    break;
                case Operation.Divide:      // /
                    float1 = float1 / float2;
                    break;
                case Operation.Min:         // Min
                    float1 = Mathf.Min(float1, float2);
                    break;
                case Operation.Max:         // Max
                    float1 = Mathf.Max(float1, float2);
                    break;
                case Operation.Remainder:    // %
                    float1 = float1 % float2;
                    break;
            }
            return float1;
        }

        public override void OnEnter()
        {
            OnUpdate();
            if (!everyFrame)
                Finish();
        }

        public override void OnUpdate()
        {
            // Stays empty in the vector branches, so store receives an empty string for Vector2
            // and Vector3.
            string  buff        = string.Empty;

            string  str1        = JsonPlaymaker.GetStringFromKey( jsValue1.Value, Fsm );
            string  str2        = JsonPlaymaker.GetStringFromKey( jsValue2.Value, Fsm );
            string  storeKey    = storeJs.Value;

            switch( storeType ) {
                case varType.Float:     // float
                    // The float goes through float.ToString, so the stored text follows the
                    // current culture's number format.
                    buff     = SetFloatOperater( str1, str2 ).ToString();
                    JsonPlaymaker.SetStringFromKey( Fsm, storeKey, buff );
                    break;
                case varType.Int:       // int
                    int     int1        = 0;
                    int     int2        = 0;

                    // If either string is not a plain integer, the float path is used and the cast
                    // truncates its result toward zero; for example, "7.9" and "2" with Add give
                    // 9.9, stored as "9".
                    if( !int.TryParse( str1, out int1 ) || !int.TryParse( str2, out int2 ) ) {
                        int1          = (int) SetFloatOperater( str1, str2 );
                    }
                    else {
                        // Both inputs parsed as integers, so the operation uses integer
                        // arithmetic; "7" and "2" give 3 for Divide and 1 for Remainder, while
                        // "-7" and "2" give -3 and -1.
                        switch( oper ) {
                            case Operation.Add:         // +
                                int1 = int1 + int2;
                                break;
                            case Operation.Subtract:    // -
                                int1 = int1 - int2;
                                break;
                            case Operation.Multiply:    // *
                                int1 = int1 * int2;
                                break;
                            case Operation.Divide:      // /
                                // Integer division and remainder truncate toward zero; a divisor
                                // of 0 gives 0.
                                int1 = int2 == 0 ? 0 : int1 / int2;
                                break;
                            case Operation.Min:         // Min
                                int1 = Mathf.Min(int1, int2);
                                break;
                            case Operation.Max:         // Max
                                int1 = Mathf.Max(int1, int2);
                                break;
                            case Operation.Remainder:    // %
                                int1 = int2 == 0 ? 0 : int1 % int2;
                                break;
                        }
                    }
                    buff     = int1.ToString();  // set data to string
                    JsonPlaymaker.SetStringFromKey( Fsm, storeKey, buff );
                    break;
                case varType.Vector2:   // vector2
                {
                    JSONNode    json1   = JsonPlaymaker.GetJsonFromKey( jsValue1.Value, Fsm );
                    JSONNode    json2   = JsonPlaymaker.GetJsonFromKey( jsValue2.Value, Fsm );
                    // A missing operand ends the update before anything is written, leaving
                    // storeJs and store untouched for this pass.
                    if( json1 == null || json2 == null )
                        return;

                    Vector2     v1      = DMData.Json2Vector2( json1 );
                    Vector2     v2      = DMData.Json2Vector2( json2 );
                    switch( oper ) {
                        case Operation.Add:         // +
                            v1 = v1 + v2;
                            break;
                        case Operation.Subtract:    // -
                            v1 = v1 - v2;
                            break;
                        case Operation.Multiply:    // *
                            // Multiply scales v1 by the x component of v2 only, so (2, 3) times
                            // (4, 9) gives (8, 12).
                            v1 = v1 * v2.x;
                            break;
                        case Operation.Divide:      // /
                            // Divide likewise uses only v2.x as the divisor, so (8, 12) divided by
                            // (4, 0) gives (2, 3).
                            v1 = v1 / v2.x;
                            break;
                        case Operation.Min:         // Min
                            // Min and Max work per component; the Min of (1, 5) and (3, 2) is (1,
                            // 2).
                            v1 = Vector2.Min(v1, v2);
                            break;
                        case Operation.Max:         // Max
                            v1 = Vector2.Max(v1, v2);
                            break;
                    }

                    // storage
                    JsonPlaymaker.SetJsonFromKey( Fsm, storeKey, DMData.Vector2toJson( v1 ) );
                    break;
                }
                case varType.Vector3:   // vector3
                {
                    JSONNode    json1   = JsonPlaymaker.GetJsonFromKey( jsValue1.Value, Fsm );
                    JSONNode    json2   = JsonPlaymaker.GetJsonFromKey( jsValue2.Value, Fsm );
                    // As in the Vector2 branch, a missing operand returns before anything is
                    // stored.
                    if( json1 == null || json2 == null )
                        return;

                    Vector3     v1      = DMData.Json2Vector3( json1 );
                    Vector3     v2      = DMData.Json2Vector3( json2 );
                    switch( oper ) {
                        case Operation.Add:         // +
                            v1 = v1 + v2;
                            break;
                        case Operation.Subtract:    // -
                            v1 = v1 - v2;
                            break;
                        case Operation.Multiply:    // *
                            // Scales every component by v2.x alone, as in the Vector2 branch.
                            v1 = v1 * v2.x;
                            break;
                        case Operation.Divide:      // /
                            v1 = v1 / v2.x;
                            break;
                        case Operation.Min:         // Min
                            v1 = Vector3.Min(v1, v2);
                            break;
                        case Operation.Max:         // Max
                            v1 = Vector3.Max(v1, v2);
                            break;
                    }

                    // storage
                    JsonPlaymaker.SetJsonFromKey( Fsm, storeKey, DMData.Vector3toJson( v1 ) );
                    break;
                }
            }

            // Skipped when a vector operand was missing, because those branches return before
            // reaching this point.
            if (!store.IsNone)
                store.Value = buff;
        }

        public override void OnExit()
        {
            JsonPlaymaker.jsonList.Remove(Fsm);
        }
    }
}
