// Stand-in for the Unity engine: AudioSource and AudioClip (UnityEngine), AudioMixer and
// AudioMixerGroup (UnityEngine.Audio). No sound is made: settings, what was played and mixer
// parameters are stored.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }   // seconds

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        // One play list per source, also for sources cloned by Instantiate (a plain list field
        // would be shared by the clones).
        private static readonly ConditionalWeakTable<AudioSource, List<AudioClip>> playLists = new ConditionalWeakTable<AudioSource, List<AudioClip>>();

        private bool started;
        private float startTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }

        // Every clip this source played (Play and PlayOneShot), in order.
        public List<AudioClip> played { get { return playLists.GetValue(this, s => new List<AudioClip>()); } }

        // Playing from Play until Stop, or until a clip that does not loop has run its length.
        public bool isPlaying
        {
            get { return started && clip != null && (loop || Time.realtimeSinceStartup - startTime < clip.length); }
        }

        // As in Unity, a disabled or inactive source, or one without a clip, plays nothing.
        public void Play()
        {
            if (clip == null || !isActiveAndEnabled) return;
            started = true;
            startTime = Time.realtimeSinceStartup;
            played.Add(clip);
        }

        public void Stop() { started = false; }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !isActiveAndEnabled) return;
            played.Add(clip);
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value) { parameters[name] = value; return true; }

        public bool GetFloat(string name, out float value) { return parameters.TryGetValue(name, out value); }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
    }
}
