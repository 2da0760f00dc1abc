// Stand-in for the engine's audio: sources, clips and the mixer keep their state (play state runs on game time); nothing sounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        bool playing;
        float playStart, oneShotEnd;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }

        // A played clip runs for its length (scaled by pitch) unless looping; one-shots count too.
        public bool isPlaying =>
            (playing && (loop || Time.time < playStart + Length(clip))) || Time.time < oneShotEnd;

        float Length(AudioClip c) => c == null ? 0f : c.length / Math.Max(Math.Abs(pitch), 1e-3f);

        public void Play() => PlayDelayed(0f);
        public void PlayDelayed(float delay)
        {
            if (clip == null) return;
            playing = true;
            playStart = Time.time + delay;
        }
        public void Stop() { playing = false; oneShotEnd = 0f; }
        public void PlayOneShot(AudioClip c) => PlayOneShot(c, 1f);
        public void PlayOneShot(AudioClip c, float volumeScale)
        {
            if (c != null) oneShotEnd = Math.Max(oneShotEnd, Time.time + Length(c));
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}
