// Stand-in for the Unity engine: AudioClip and AudioSource (no sound; the state the scripts read back).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal AudioClip() { }

        internal float length;
    }

    public class AudioSource : Behaviour
    {
        AudioClip audioClip;
        bool playing;
        bool looping;
        bool muted;
        float audioPitch = 1f;
        float audioVolume = 1f;

        public AudioClip clip { internal get => audioClip; set => audioClip = value; }
        /// True after Play until Stop.
        public bool isPlaying => playing;
        public bool loop { internal get => looping; set => looping = value; }
        public bool mute { internal get => muted; set => muted = value; }
        public float pitch { internal get => audioPitch; set => audioPitch = value; }
        public float volume { get => audioVolume; set => audioVolume = Mathf.Clamp01(value); }

        public void Play() { playing = true; }
        public void Stop() { playing = false; }
    }
}
