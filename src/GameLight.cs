/*
 * Copies rotation, intensity and colour from a scene light onto this object's Light, passes this
 * transform to DMLight.SetShadowTM, then deactivates and destroys the source light.
 */
using UnityEngine;

public class GameLight : MonoBehaviour {
    public static GameLight instance;

    void Awake()
    {
        instance = this;
    }

    public void SetLight(Light src)
    {
        src.gameObject.SetActive(false);

        Transform tm = src.transform;
        Transform thisTM = transform;
        Light thisLight = GetComponent<Light>();

        thisTM.rotation = tm.rotation;
        thisLight.intensity = src.intensity;
        thisLight.color = src.color;

        DMLight.SetShadowTM(thisTM);

        DestroyObject(src.gameObject);
    }
}
