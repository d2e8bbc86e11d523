// Stand-in of the Unity engine (not the engine): Cinemachine's virtual camera and its noise component, written from the callers in src/.
using UnityEngine;

namespace Cinemachine
{
    /// <summary>
    /// Moves no camera. Its pipeline components are plain components on its own object (Unity
    /// keeps them on a hidden child).
    /// </summary>
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        /// <summary>The pipeline component of type T, or null.</summary>
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            return GetComponent<T>();
        }

        /// <summary>Host side: adds a T to the pipeline, or hands out the one it has.</summary>
        public T AddCinemachineComponent<T>() where T : CinemachineComponentBase, new()
        {
            T component = GetComponent<T>();
            return component != null ? component : gameObject.AddComponent<T>();
        }
    }

    public abstract class CinemachineComponentBase : MonoBehaviour
    {
    }

    /// <summary>Camera shake: the gains scale the noise (1 is the profile's own).</summary>
    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public float m_AmplitudeGain = 1f;
        public float m_FrequencyGain = 1f;
    }
}
