/*
 * Runs JSONNode.Parse with ReplaceDic installed on JSONNode for that call only, returning null
 * instead of throwing on any failure.
 */
using System;
using System.Collections.Generic;

namespace DMSimpleJSON
{
	public static class JSON
	{
        public static Dictionary<string, string> ReplaceDic = null;
		public static JSONNode Parse(string aJSON) 
		{
            JSONNode.ReplaceDic = ReplaceDic;

            JSONNode result = null;
            try
            {
                result = JSONNode.Parse(aJSON);
            }
            catch(Exception)
            {
            }
            // Cleared so later JSONData values built outside Parse skip substitution.
            JSONNode.ReplaceDic = null;
            return result;
		}
	}
}
