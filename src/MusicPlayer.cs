/*
 * Plays a room theme on this object until bossDefeated is set, then fades that theme out step by
 * step and starts a victory theme. Both checks look for the child that
 * AudioManager.PlayFromGameObject creates, so a theme starts only when no copy is present. That
 * child is destroyed after one clip length, so the theme starts again on the next physics step.
 */
using UnityEngine;

public class MusicPlayer : MonoBehaviour
{
    private const string MusicVolume = "MusicVolume";
    public string roomThemeName;
    public string victoryThemeName;
    public bool bossDefeated;

    public float musicVolumeMod;
    public float volumeReductionPerFrame;

    private void FixedUpdate()
    {
        if (!bossDefeated)
        {
            if (AudioSimpleAccess.SoundAlreadyExists(gameObject, roomThemeName) == null && roomThemeName != "") // only do once
            {
                AudioSource source = AudioManager.instance.PlayFromGameObject(roomThemeName, gameObject, 1f);
                if (source == null)
                {
                    return;
                }
                // The returned volume already includes the game volume, the sound's own volume and
                // its random variance. musicVolumeMod scales it further, e.g. 0.4 with a mod of
                // 0.5 gives 0.2.
                float vol = source.volume;
                source.volume = vol * musicVolumeMod;
                
            }
        }
        else
        {
            GameObject osound = AudioSimpleAccess.SoundAlreadyExists(gameObject, roomThemeName);
            if (osound != null)
            {
                AudioSource aosound = osound.GetComponent<AudioSource>();
                // The volume drops once per physics step. For example, starting at 0.2 and
                // dropping 0.01 per step, it reaches 0 after 20 steps and is paused.
                aosound.volume -= volumeReductionPerFrame;
                if (aosound.volume <= 0)
                {
                    AudioSimpleAccess.Pause(aosound);
                }
            }

            if (AudioSimpleAccess.SoundAlreadyExists(gameObject, victoryThemeName) == null) // only do once
            {
                AudioSource source = AudioManager.instance.PlayFromGameObject(victoryThemeName, gameObject, 1f); 
                
                if (source == null)
                {
                    return;
                }

                float vol = source.volume;
                source.volume = vol * musicVolumeMod;
            }
        }
        
    }

    private void Awake()
    {
        if (PlayerPrefs.HasKey(MusicVolume))
        {
            musicVolumeMod = PlayerPrefs.GetFloat(MusicVolume);
        }
        else
        {
            musicVolumeMod = 1f;
        }
        Debug.Log("Music volume set to: " + musicVolumeMod);
    }
}
