using UnityEngine;
using System;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Singleton that holds every registered Sound and plays each one on a short-lived child
/// GameObject. Volume is scaled by the saved GameVolume setting.
/// </summary>
public class AudioManager : MonoBehaviour
{
    private const string GameVolume = "GameVolume";
    public static AudioManager instance;
    public float GameVolumeSetting { get; set; }

    public AudioMixerGroup MixerGroup;
    public GameObject DefaultFolder;

    // all registered sounds with their own paramters and AudioSources:
    public Sound[] Sounds;



    void Awake()
    {
        // manage the instances of the AudioManager, we dont want more then one
        if (instance == null)
        {
            instance = this;
        } 
        else if (instance != this)
        {
            // Only this component is removed, not its GameObject. The return skips source
            // creation, so the per-Sound sources exist only on the first instance.
            Destroy(this);
            return;
        }

        // create the sources for the sounds beneath this AudioManager:
        foreach (Sound s in Sounds)
        {
            s.source = gameObject.AddComponent<AudioSource>();
            s.source.clip = s.clip;

            s.source.loop = s.loop;
            s.source.outputAudioMixerGroup = MixerGroup;
        }

        // Keeps the manager at the world origin.
        if (this.transform.position.magnitude != 0)
        {
            this.transform.position = Vector3.zero;
        }

        // A value saved under "GameVolume" wins; when none was ever saved the game volume is 1.
        if (PlayerPrefs.HasKey(GameVolume))
        {
            GameVolumeSetting = PlayerPrefs.GetFloat(GameVolume);
        }
        else
        {
            GameVolumeSetting = 1f;
        }
        

    }



    /// <summary>
    /// The holder object sits at soundOrigin under DefaultFolder. It is destroyed at once when the
    /// sound name is unknown, and otherwise after the clip length, which also removes the child
    /// made by PlayFromGameObject.
    /// </summary>
    public AudioSource PlayFromLocation(string sound, Vector2 soundOrigin, float volumeMultiplicator = 0.025f)
    {
        // create a GameObject to store the audio in it:
        GameObject sOrigin = new GameObject(AudioSimpleAccess.GetNamePfL() + sound);
        // set the origin of the sound:
        sOrigin.transform.position = soundOrigin;
        // place it into the right container
        sOrigin.transform.parent = DefaultFolder.transform;

        //let the created object play:
        AudioSource returnsource = PlayFromGameObject(sound, sOrigin, volumeMultiplicator);
        if (returnsource == null)
        {
            Destroy(sOrigin);
            return null;
        }

        Destroy(sOrigin, returnsource.clip.length);
        return returnsource;
    }




    /// <summary>
    /// Returns null with a warning for an unknown name. Final volume = multiplier *
    /// GameVolumeSetting * s.volume * (1 ± volumeVariance/2). For example 1 * 0.8 * 0.5 with
    /// variance 0.2 gives 0.36 to 0.44.
    /// </summary>
    public AudioSource PlayFromGameObject(string sound, GameObject obj, float volumeMultiplicator = 0.025f)
    {
        Sound s = Array.Find(Sounds, item => item.name == sound);
        if (s == null)
        {
            Debug.LogWarning("Sound: " + sound + " not found!");
            return null;
        }


        // volume modifications:
        volumeMultiplicator *= GameVolumeSetting;
        volumeMultiplicator *= s.volume;
        volumeMultiplicator *= (1 + UnityEngine.Random.Range(-s.volumeVariance / 2, s.volumeVariance / 2));

        // create a new GameObject to be able to manipulate effects from outside:
        GameObject newGOForSound = new GameObject(AudioSimpleAccess.GetNamePfO() + sound);
        newGOForSound.transform.parent = obj.transform;


        AudioSource source = newGOForSound.AddComponent<AudioSource>();

        source.volume = volumeMultiplicator;
        // pitch modifications:
        source.pitch = s.pitch * (1 + UnityEngine.Random.Range(-s.pitchVariance /2 ,s.pitchVariance / 2 ));

        source.spatialBlend = s.spatialBlend;
        source.clip = s.clip;
        source.Play();

        // destroy the source after playing the sound:
        Destroy(newGOForSound, s.clip.length);

        // The returned source is destroyed once the clip length has passed, so callers that keep
        // it should check it before use.
        return source;
    }
}
