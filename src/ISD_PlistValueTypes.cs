/// <summary>
/// Lists the value kinds a plist entry can hold, including nested containers.
/// </summary>
public enum ISD_PlistValueTypes
{
    String = 0,
    Integer = 1,
    Float = 2,
    Boolean = 3,
    Array = 4,
    Dictionary = 5,
}
