/*
 * Plays named clips through a scene-wide singleton, adding one AudioSource per play to the
 * manager's GameObject. Awake builds name lookups for mixer groups and clips; Play sets up a
 * source from SoundOptions, starts any fades and records it in playingSounds. Pause, UnPause, Stop
 * and FadeOut act on the first recorded entry with that name, and an end watcher destroys finished
 * sources and drops their entries. Every static method goes through Inst, so Awake must run first.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

using System.Collections;

namespace Sounds
{
    public class SoundManager : MonoBehaviour
    {
        public static SoundManager Inst { get; private set; }
        public AudioMixer Mixer => mixer;

        [Header("Setup")]
        [SerializeField]
        private AudioMixer mixer;
        [SerializeField]
        private AudioMixerGroup[] mixerGroups;

        [Header("Sounds")]
        [SerializeField]
        private Sound[] sounds;

        private Dictionary<string, AudioMixerGroup> mixerGroupsDict = new Dictionary<string, AudioMixerGroup>();
        private Dictionary<string, Sound> soundsDict = new Dictionary<string, Sound>();
        /// <summary>
        /// Removal compares struct fields, so it finds an entry only through an unmodified copy.
        /// </summary>
        private List<PlayingSound> playingSounds = new List<PlayingSound>();

        private struct PlayingSound
        {
            public Sound sound;
            public AudioSource source;
            public SoundOptions options;
        }


        private void Awake()
        {
            Inst = this;

            // A repeated group or sound name makes Dictionary.Add throw; sounds without a clip are
            // skipped and cannot be played.
            foreach (AudioMixerGroup mg in mixerGroups)
            {
                mixerGroupsDict.Add(mg.name, mg);
            }

            foreach(Sound s in sounds)
            {
                if(s.Clip == null)
                {
                    Debug.LogWarning("SoundManager: Sound needs to have an AudioClip: " + s.Name);
                    continue;
                }

                soundsDict.Add(s.Name, s);
            }

            mixer.FindSnapshot("Default").TransitionTo(0f);
        }

        public static void Play(string name, SoundOptions options = default)
        {
            if(Inst.soundsDict.TryGetValue(name, out Sound sound))
            {
                AudioSource audioSource = Inst.gameObject.AddComponent<AudioSource>();
                audioSource.clip = sound.Clip;
                // Zero or negative options fall back to 1: volume 0.5 with modifier 0.8 gives 0.4,
                // while a default SoundOptions plays at the modifier alone.
                audioSource.volume = (options.volume > 0f ? options.volume : 1f) * sound.VolumeModifier;
                audioSource.loop = options.loop;
                audioSource.outputAudioMixerGroup = GetMixerGroup(options.mixerGroupName);
                audioSource.pitch = options.pitch > 0f ? options.pitch : 1f;

                PlayingSound ps = new PlayingSound() { sound = sound, source = audioSource, options = options};

                if (options.fadeIn > 0f)
                {
                    // The fade-in coroutine runs to its first yield right away, so the volume is
                    // zero before the source starts below.
                    Inst.StartCoroutine(FadeInRoutine(ps));
                }

                if (options.fadeOut > 0f)
                {
                    Inst.StartCoroutine(FadeOutRoutine(ps));
                }

                if (options.delay > 0f)
                {
                    audioSource.PlayDelayed(options.delay);
                }
                else
                {
                    audioSource.Play();
                }

                Inst.playingSounds.Add(ps);

                // Looping sounds get no end watcher until FadeOut ends the loop.
                if (!options.loop)
                {
                    Inst.StartCoroutine(WaitForAudioEndRoutine(ps));
                }
            }
            else
            {
                Debug.LogWarning("Sound not found: " + name);
            }

        }

        public static void Pause(string name)
        {
            // With no match the default entry has a null source and nothing happens.
            PlayingSound ps = GetPlayingSound(name);
            ps.source?.Pause();
        }

        public static void UnPause(string name)
        {
            PlayingSound ps = GetPlayingSound(name);
            ps.source?.UnPause();
        }

        public static void Stop(string name)
        {
            PlayingSound ps = GetPlayingSound(name);
            ps.source?.Stop();
        }

        public static void FadeOut(string name, float fadeOut)
        {
            PlayingSound ps = GetPlayingSound(name);

            if (!ps.source)
                return;

            if (ps.options.loop)
            {
                // Started with the unmodified copy, so the entry it removes matches the list's.
                Inst.StartCoroutine(WaitForAudioEndRoutine(ps));
            }

            // ps is a copy of the list entry; only the coroutine started below sees the new
            // fadeOut value.
            ps.options.fadeOut = fadeOut;
            Inst.StartCoroutine(FadeOutImmediatelyRoutine(ps));

            ps.options.loop = false;
            ps.source.loop = false;
        }

        /// <summary>
        /// Checks every delay + clip length + 1 s of real time, every 4 s for a 3 s clip with no
        /// delay.
        /// </summary>
        private static IEnumerator WaitForAudioEndRoutine(PlayingSound ps)
        {
            while (ps.source.isPlaying)
            {
                yield return new WaitForSecondsRealtime(ps.options.delay + ps.sound.Clip.length + 1f);
            }

            Destroy(ps.source);
            Inst.playingSounds.Remove(ps);
        }

        private static IEnumerator FadeInRoutine(PlayingSound ps)
        {
            float targetVolume = ps.source.volume;
            ps.source.volume = 0f;
            yield return new WaitForSecondsRealtime(ps.options.delay);

            // Step size fadeIn-scales the target: target 0.8, fadeIn 2, fixedDeltaTime 0.02 gives
            // steps of 0.008, about 2 s in all.
            while (ps.source.volume < targetVolume)
            {
                ps.source.volume = Mathf.MoveTowards(ps.source.volume, targetVolume, Time.fixedDeltaTime / ps.options.fadeIn * targetVolume);
                yield return new WaitForFixedUpdate();
            }
        }

        private static IEnumerator FadeOutRoutine(PlayingSound ps)
        {
            // A 5 s clip with fadeOut 1 and no delay starts fading at 4 s.
            yield return new WaitForSecondsRealtime(ps.options.delay + ps.sound.Clip.length - ps.options.fadeOut);
            float startVolume = ps.source.volume;

            while (ps.source.volume > 0f)
            {
                ps.source.volume = Mathf.MoveTowards(ps.source.volume, 0f, Time.fixedDeltaTime / ps.options.fadeOut * startVolume);
                yield return new WaitForFixedUpdate();
            }
        }

        private static IEnumerator FadeOutImmediatelyRoutine(PlayingSound ps)
        {
            float startVolume = ps.source.volume;

            while (ps.source.volume > 0f)
            {
                ps.source.volume = Mathf.MoveTowards(ps.source.volume, 0f, Time.fixedDeltaTime / ps.options.fadeOut * startVolume);
                yield return new WaitForFixedUpdate();
            }
        }

        /// <summary>
        /// Blank or unknown names give null, so the source uses no mixer group.
        /// </summary>
        public static AudioMixerGroup GetMixerGroup(string name)
        {
            AudioMixerGroup group = null;

            if (!string.IsNullOrWhiteSpace(name))
            {
                Inst.mixerGroupsDict.TryGetValue(name, out group);
            }

            return group;
        }

        private static PlayingSound GetPlayingSound(string name)
        {
            return Inst.playingSounds.Find(x => x.sound.Name == name);
        }
    }
}
