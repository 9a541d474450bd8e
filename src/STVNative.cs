/// <summary>
/// An empty MonoBehaviour that adds no members of its own.
/// </summary>
public class STVNative : UnityEngine.MonoBehaviour {}
