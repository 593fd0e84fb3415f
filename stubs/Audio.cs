// Stand-in for the Unity engine (not Unity's code): audio over simulated time. Nothing is heard;
// clips are silent and only have a length, sources only know when they play.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        private bool looping;
        [NonSerialized] private bool playing, paused;
        [NonSerialized] private double start, end, pausedAt;

        /// <summary>Turned off while playing, the source ends with the current pass of the clip.</summary>
        public bool loop
        {
            get => looping;
            set
            {
                if (looping && !value) end = start + Math.Max(1, Math.Ceiling((Engine.time - start) / clip.length)) * clip.length;
                if (value) end = double.MaxValue;
                looping = value;
            }
        }

        /// <summary>True from the call through the delay and the clip, false while paused.</summary>
        public bool isPlaying => playing && !paused && Engine.time < end;

        public void Play() => PlayDelayed(0f);

        public void PlayDelayed(float delay)
        {
            playing = true;
            paused = false;
            start = Engine.time + delay;
            end = looping ? double.MaxValue : start + clip.length;
        }

        public void Pause()
        {
            if (!isPlaying) return;
            paused = true;
            pausedAt = Engine.time;
        }

        public void UnPause()
        {
            if (!paused) return;
            paused = false;
            start += Engine.time - pausedAt;
            end += Engine.time - pausedAt;
        }

        public void Stop() => playing = false;
    }
}

namespace UnityEngine.Audio
{
    public sealed class AudioMixer : Object
    {
        private readonly List<AudioMixerSnapshot> snapshots = new List<AudioMixerSnapshot>();

        /// <summary>Host-side: a mixer with snapshots of these names.</summary>
        public AudioMixer(params string[] snapshotNames)
        {
            foreach (string n in snapshotNames) snapshots.Add(new AudioMixerSnapshot(this) { name = n });
        }

        /// <summary>Host-side: the snapshot last transitioned to.</summary>
        public AudioMixerSnapshot currentSnapshot { get; internal set; }

        public AudioMixerSnapshot FindSnapshot(string name) => snapshots.Find(s => s.name == name);
    }

    public sealed class AudioMixerGroup : Object
    {
    }

    public sealed class AudioMixerSnapshot : Object
    {
        private readonly AudioMixer mixer;

        internal AudioMixerSnapshot(AudioMixer mixer) { this.mixer = mixer; }

        public void TransitionTo(float timeToReach) => mixer.currentSnapshot = this;
    }
}
