/// <summary>
/// Enumerates video zone kinds: none, interstitial and V4VC.
/// </summary>
public enum ADCVideoZoneType
{
    None = 0,
    Interstitial = 1,
    V4VC = 2,
}
