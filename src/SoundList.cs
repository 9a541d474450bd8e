/*
 * Keeps one persistent sound player built from a prefab. Awake indexes the one-shot clips by name,
 * clones each loop source as a child of this object, and then registers the instance. PlaySound
 * plays a one-shot clip through this object's AudioSource, or enables and starts the loop clone,
 * optionally after a delay. StopSound acts only on loop clones. When a name exists in both
 * dictionaries, the one-shot clip wins in PlaySound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundList : MonoBehaviour
{
    static SoundList _instance = null;

    public AudioClip[] sounds;
    public AudioSource[] loopSounds;
    public Dictionary<string, AudioClip> soundDic = new Dictionary<string, AudioClip>();
    public Dictionary<string, AudioSource> loopSoundDic = new Dictionary<string, AudioSource>();

    public static void CreateSoundList()
    {
        if(_instance == null)
        {
            // Instantiating the prefab runs Awake on the new object, and that is what sets
            // _instance for the getter below.
            FB2Resources.assetMng.LoadAsset<DMAssetObject>("Assets/Common/sound/SoundList.prefab").Instantiate();
        }
    }

    public static SoundList instance
    {
        get
        {
            if( _instance == null)
            {
                CreateSoundList();
            }

            return _instance;
        }
    }

    void Awake()
    {
        foreach (AudioClip clip in sounds)
        {
            if (clip != null)
                soundDic[clip.name] = clip;
        }

        foreach (AudioSource source in loopSounds)
        {
            if (source == null)
                continue;

            // Keys come from the prefab source's name, not the clone's, and a later source with
            // the same name replaces the earlier entry.
            loopSoundDic[source.name] = (AudioSource)(Instantiate(source));
            loopSoundDic[source.name].transform.parent = transform;
        }

        _instance = this;
    }

    void Start ()
    {
        DMScene.DontDestroyOnScene(gameObject);
    }

    public void StopSound(string name, float delay)
    {
        if (!loopSoundDic.ContainsKey(name) && !soundDic.ContainsKey(name))
            return;

        // Only loop sounds are stopped, at once or after the delay; one-shot clips play out.
        if (delay > 0 && loopSoundDic.ContainsKey(name))
            StartCoroutine(StopDelay(name, delay));
        else if (loopSoundDic.ContainsKey(name))
        {
            loopSoundDic[name].Stop();
            // The source is also disabled here, so PlaySound must re-enable it before playing, as
            // it does.
            loopSoundDic[name].GetComponent<AudioSource>().enabled = false;
        }
    }

    IEnumerator StopDelay(string name, float delay)
    {
        yield return new WaitForSeconds(delay);
        // This indexes loopSoundDic directly; StopSound only starts this coroutine after
        // confirming the name is a loop key.
        loopSoundDic[name].Stop();
        loopSoundDic[name].GetComponent<AudioSource>().enabled = false;
    }

    public void PlaySound(string name, float volume)
    {
        if (soundDic.ContainsKey(name))
            GetComponent<AudioSource>().PlayOneShot(soundDic[name], volume);
        else if (loopSoundDic.ContainsKey(name))
        {
            loopSoundDic[name].GetComponent<AudioSource>().enabled = true;
            loopSoundDic[name].Play();
            loopSoundDic[name].volume = volume;
        }
    }

    public void PlaySound(string name, float volume, float delay)
    {
        // Only an exact zero plays at once; any other delay, including a negative one, goes
        // through the coroutine.
        if (delay == 0)
            PlaySound(name, volume);
        else
            StartCoroutine(PlaySoundDelay(name, volume, delay));
    }

    IEnumerator PlaySoundDelay(string name, float volume, float delay)
    {
        yield return new WaitForSeconds(delay);
        PlaySound(name, volume);
    }
}
