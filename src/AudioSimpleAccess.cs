/*
 * Static helpers that read, set and control an AudioSource returned by AudioManager, plus the two
 * name prefixes AudioManager gives the GameObjects it creates for each sound. SoundAlreadyExists
 * rebuilds those names to find a sound still present under an object, which callers use to avoid
 * starting the same sound twice.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioSimpleAccess : Object
{
    private static string _parentnamePlayFromLocation = "AudioManager_PfL_";
    private static string _parentnamePlayFromObject = "AudioManager_PfO_";

    public static void Test()
    {
        Debug.Log("Called uppon AudioSimpleAccess.");
    }

    public static GameObject GetGameObjectOffAudio(AudioSource source)
    {
        return source.gameObject;
    }

    public static AudioClip GetClip(AudioSource source)
    {
        return source.clip;
    }




    // Standard Source functions: =================================
    public static bool GetIsPlaying(AudioSource source)
    {
        return source.isPlaying;
    }
    
    public static bool GetLoop(AudioSource source)
    {
        return source.loop;
    }
    public static void SetLoop(AudioSource source, bool loop)
    {
        source.loop = loop;
    }

    public static bool GetMute(AudioSource source)
    {
        return source.mute;
    }
    public static void SetMute(AudioSource source, bool mute)
    {
        source.mute = mute;
    }

    public static float GetVolume(AudioSource source)
    {
        return source.volume;
    }
    public static void SetVolume(AudioSource source, float volume)
    {
        source.volume = volume;
    }

    public static float GetPitch(AudioSource source)
    {
        return source.pitch;
    }
    public static void SetPitch(AudioSource source, float pitch)
    {
        source.pitch = pitch;
    }

    public static float GetSpatialBlend(AudioSource source)
    {
        return source.spatialBlend;
    }
    /// <summary>
    /// Values outside 0 to 1 are ignored and leave the current blend unchanged. NaN is ignored too,
    /// because every comparison with it is false.
    /// </summary>
    public static void SetSpatialBlend(AudioSource source, float sb)
    {
        if (0f <= sb && sb <= 1f)
        {
            source.spatialBlend = sb;
        }
        
    }

    // misc functions:
    public static void Play(AudioSource source)
    {
        source.Play();
    }
    public static void Stop(AudioSource source)
    {
        source.Stop();
    }
    public static void Pause(AudioSource source)
    {
        source.Pause();
    }
    public static void UnPause(AudioSource source)
    {
        source.UnPause();
    }

    /// <summary>
    /// Unity overloads == for its objects, so this also returns false for a source whose component
    /// was destroyed while the C# reference is still held.
    /// </summary>
    public static bool DoesItStillExist(AudioSource source)
    {
        return source != null;
    }

    /// <summary>
    /// Transform.Find with a plain name searches only direct children. PlayFromGameObject names its
    /// child with the PfO prefix under obj, and PlayFromLocation parents its PfL object under
    /// DefaultFolder. The location match is returned first if both exist. Null means neither
    /// exists, for example after the timed Destroy has removed the child at clip end.
    /// </summary>
    public static GameObject SoundAlreadyExists(GameObject obj, string sound)
    {
        Transform childTransformFound = obj.transform.Find(_parentnamePlayFromLocation + sound);
        Transform childTransformFound2 = obj.transform.Find(_parentnamePlayFromObject + sound);

        if (childTransformFound != null)
        {
            return childTransformFound.gameObject;
        }
        if (childTransformFound2 != null)
        {
            return childTransformFound2.gameObject;
        }

        return null;


    }

    public static string GetNamePfL()
    {
        return _parentnamePlayFromLocation;
    }
    public static string GetNamePfO()
    {
        return _parentnamePlayFromObject;
    }
}
