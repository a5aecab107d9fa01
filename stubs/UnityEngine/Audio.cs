// Stand-in for the Unity engine (AudioSource, AudioListener, UnityEngine.Audio mixers), written from the game's callers:
// no sound; the components keep the values set on them.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
    }

    public class AudioListener : Behaviour { }
}

namespace UnityEngine.Audio
{
    // A mixer keeps its exposed parameters; FindSnapshot gives the snapshot of that name.
    public class AudioMixer : Object
    {
        [System.NonSerialized] readonly Dictionary<string, float> values = new Dictionary<string, float>();
        [System.NonSerialized] readonly Dictionary<string, AudioMixerSnapshot> snapshots = new Dictionary<string, AudioMixerSnapshot>();

        // Stand-in only: the snapshot last transitioned to.
        public AudioMixerSnapshot currentSnapshot { get; internal set; }

        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
        public AudioMixerSnapshot FindSnapshot(string name)
        {
            if (!snapshots.TryGetValue(name, out var s)) snapshots[name] = s = new AudioMixerSnapshot(this, name);
            return s;
        }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; private set; }
        internal AudioMixerSnapshot(AudioMixer mixer, string name) { audioMixer = mixer; this.name = name; }
        public void TransitionTo(float timeToReach) { audioMixer.currentSnapshot = this; }
    }
}
