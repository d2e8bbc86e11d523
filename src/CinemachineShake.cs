using UnityEngine;
using Cinemachine;

public class CinemachineShake : MonoBehaviour
{

    // trigger ShakePlayerCam(float amplitude, float frequency, float time) to shake the camera of the player. amplitude and frequency are parameters of the shake, while time defines how long the shake should be active.
    private CinemachineVirtualCamera cinemachineVirtualCamera;

    public float shakeTime;
    private float totalTime;
    private float initAmplitude;

    public static CinemachineShake Instance { get; private set; }

    public void Awake()
    {
        // The last instance to wake becomes Instance.
        Instance = this;
        cinemachineVirtualCamera = GetComponent<CinemachineVirtualCamera>();
    }

    public void ShakePlayerCam(float amplitude, float frequency, float time)
    {
        var cinemachine_noise_component = cinemachineVirtualCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
        cinemachine_noise_component.m_AmplitudeGain = amplitude;
        cinemachine_noise_component.m_FrequencyGain = frequency;
        // Amplitude then fades linearly to 0 over time seconds, while frequency stays as set. With
        // time 0 or less no fade runs and the amplitude stays.
        totalTime = time;
        shakeTime = time;
        initAmplitude = amplitude;
    }

    public void Update()
    {
        if (shakeTime > 0)
        {
            shakeTime -= Time.deltaTime;
            var cinemachine_noise_component = cinemachineVirtualCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
            // E.g. amplitude 2 over 0.5 s gives gain 1 with 0.25 s left. The Max keeps the final
            // overshooting frame from going negative.
            cinemachine_noise_component.m_AmplitudeGain = Mathf.Max(initAmplitude*(shakeTime/totalTime), 0f);  //fade out
        }
    }
    
}
