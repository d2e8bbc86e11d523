// Stand-in of the Unity engine (not the engine): AudioClip, AudioSource and AudioMixerGroup, written from the callers in src/.
namespace UnityEngine
{
    /// <summary>A clip holds only its length; there is no sound data.</summary>
    public class AudioClip : Object
    {
        /// <summary>The clip's length in seconds.</summary>
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>
    /// Plays its clip silently: the play time advances by Time.deltaTime x pitch each frame, and a
    /// clip that does not loop stops at its end.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public float spatialBlend;
        public Audio.AudioMixerGroup outputAudioMixerGroup;

        private float _time;
        private bool _paused;

        /// <summary>True while the clip plays (not while paused or stopped).</summary>
        public bool isPlaying { get; private set; }

        /// <summary>Plays the clip from its start; without a clip nothing plays.</summary>
        public void Play()
        {
            _time = 0f;
            _paused = false;
            isPlaying = clip != null;
        }

        public void Stop()
        {
            _time = 0f;
            _paused = false;
            isPlaying = false;
        }

        public void Pause()
        {
            _paused |= isPlaying;
            isPlaying = false;
        }

        public void UnPause()
        {
            isPlaying |= _paused;
            _paused = false;
        }

        private void Update()
        {
            if (!isPlaying)
            {
                return;
            }
            if (clip == null)
            {
                Stop();
                return;
            }
            _time += Time.deltaTime * pitch;
            if (_time < clip.length)
            {
                return;
            }
            if (loop && clip.length > 0f)
            {
                _time %= clip.length;
            }
            else
            {
                Stop();
            }
        }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>A mixer group the sources are routed to; it holds nothing but its name.</summary>
    public class AudioMixerGroup : Object
    {
    }
}
