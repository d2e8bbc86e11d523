using System;
using UnityEngine;

/// <summary>
/// One sound registered in the AudioManager, with the AudioSource it gets there.
/// </summary>
[Serializable]
public class Sound
{
    public string name;
    public AudioClip clip;
    public float volume;
    public float volumeVariance;
    public float pitch;
    public float pitchVariance;
    public bool loop;
    public float spatialBlend;

    public AudioSource source;
}
