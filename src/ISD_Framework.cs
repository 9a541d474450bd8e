/*
 * Plain serializable data holders: two records with a name and optional/open flags, and one keyed
 * entry holding a type tag plus a separate field for each kind of value.
 */
using System;

[Serializable]
public class ISD_Framework  {
	public string Name;
	public bool IsOptional = false;
	public bool IsOpen     = true;
}

[Serializable]
public class ISD_Lib  
{
	public string Name;
	public bool IsOptional = false;
	public bool IsOpen     = true;
}

[Serializable]
public class ISD_VariableListed 
{
	public string DictKey = string.Empty;
	public ISD_PlistValueTypes Type;
	public string StringValue = string.Empty;
	public int IntegerValue = 0;
	public float FloatValue = 0.0f;
	public bool BooleanValue = true;
	public bool IsOpen = true;
}
