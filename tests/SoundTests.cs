/*
 * Tests sound playback on the arena's Sounds object. Each test reloads the world with World.Load,
 * which can reconfigure components before they wake. It then calls SoundManager and advances time
 * with Engine.Run, checking volumes, mixer groups, pausing and the removal of finished
 * AudioSources. Helpers set private fields through Engine.Set and find sources by clip name. All
 * tests share World's process-wide state, so they run one at a time.
 */
using System.Linq;
using Sounds;
using UnityEngine;
using Xunit;

public class SoundTests
{
    /// <summary>
    /// Builds a clip at 1000 samples per second, so 2f gives 2000 samples, or two seconds of audio.
    /// A length of zero or less leaves the clip null, which triggers the missing-AudioClip warning.
    /// </summary>
    private static Sound Sound(string name, float seconds, float volumeModifier = 1f)
    {
        var s = new Sound();
        Engine.Set(s, ("name", name), ("volumeModifier", volumeModifier),
            ("clip", seconds > 0f ? AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false) : null));
        return s;
    }

    /// <summary>
    /// Unlike World.Playing, this matches a source whether or not it is playing, and returns null
    /// when none has that clip name.
    /// </summary>
    private static AudioSource Source(string name) =>
        Arena.Sounds.gameObject.GetComponents<AudioSource>().FirstOrDefault(s => s.clip.name == name);

    [Fact]
    public void PlayAppliesTheOptionsAndRemovesFinishedSources()
    {
        // The sounds array is replaced before the arena wakes, so the missing-clip warning for
        // "silent" is logged during loading.
        World.Load(() => Engine.Set(Arena.Sounds, ("sounds", new[] { Sound("half", 2f, 0.5f), Sound("plain", 1f), Sound("silent", 0f) })));
        Assert.True(World.Logged("Warning: SoundManager: Sound needs to have an AudioClip: silent"));
        SoundManager.Play("half", new SoundOptions { volume = 0.8f, pitch = 1.2f, mixerGroupName = "SFX", fadeIn = 1f });
        SoundManager.Play("plain", new SoundOptions { mixerGroupName = "Nowhere", delay = 1f, fadeOut = 0.5f });
        SoundManager.Play("silent");
        Assert.True(World.Logged("Warning: Sound not found: silent"));
        SoundManager.Play("nothing");
        Assert.True(World.Logged("Sound not found: nothing"));

        AudioSource half = Source("half"), plain = Source("plain");
        // Because of fadeIn, "half" starts at zero volume. "plain" has no fade, so it starts at
        // full volume, and its unknown mixer group leaves the output null.
        Assert.Equal(0f, half.volume);
        Assert.Equal(1.2f, half.pitch);
        Assert.Equal("SFX", half.outputAudioMixerGroup.name);
        Assert.Null(plain.outputAudioMixerGroup);
        Assert.Equal(1f, plain.volume);
        Assert.Equal(1f, plain.pitch);
        Assert.False(half.loop || plain.loop);
        // The target volume is 0.8 × 0.5 = 0.4, reached over one second, so at 0.5 s the volume is
        // near 0.2 and after 1.1 s it stays at 0.4.
        Engine.Run(0.5f);
        Assert.InRange(half.volume, 0.18f, 0.22f);
        Engine.Run(0.6f);
        Assert.Equal(0.4f, half.volume, 4);
        // "plain" starts after a 1 s delay and its 1 s clip ends at 2.0 s. At 1.75 s it is halfway
        // through the 0.5 s fade-out, so its volume is near 0.5, and by 2.05 s it has stopped.
        Engine.Run(0.65f);
        Assert.InRange(plain.volume, 0.35f, 0.65f);
        Assert.True(plain.isPlaying);
        Engine.Run(0.3f);
        Assert.Equal(0f, plain.volume);
        Assert.False(plain.isPlaying);
        Engine.Run(2f);
        // This uses Unity's bool conversion, which is false once the object has been destroyed.
        Assert.False(half);
        Engine.Run(1f);
        Assert.False(plain);
    }

    [Fact]
    public void PauseUnPauseStopAndFadeOutActOnThePlayingSound()
    {
        World.Load();
        Engine.Run(7f);
        AudioSource atmo = World.Playing("atmo_base");
        SoundManager.Pause("atmo_base");
        Assert.False(atmo.isPlaying);
        SoundManager.UnPause("atmo_base");
        Assert.True(atmo.isPlaying);
        SoundManager.Play("crow");
        SoundManager.Stop("crow");
        Assert.False(Source("crow").isPlaying);

        // FadeOut clears loop, so the source ends and is later destroyed.
        SoundManager.FadeOut("atmo_base", 1f);
        Engine.Run(1.05f);
        Assert.Equal(0f, atmo.volume);
        Assert.False(atmo.loop);
        Engine.Run(60f);
        Assert.False(atmo);
        Assert.Null(Source("crow"));
        SoundManager.Play("atmo_base");
        SoundManager.Pause("atmo_base");
        Assert.False(Source("atmo_base").isPlaying);
    }

    [Fact]
    public void PlaySoundPlaysOnStartAndWarnsWithoutAName()
    {
        World.Load();
        var named = new GameObject("Voice").AddComponent<PlaySound>();
        Engine.Set(named, ("soundName", "wave2"), ("options", new SoundOptions { mixerGroupName = "Voice" }));
        new GameObject("Nameless").AddComponent<PlaySound>();
        // PlaySound only starts its sound in Start, so nothing plays until a frame runs.
        Assert.Null(Source("wave2"));
        Engine.Run(0.01f);
        Assert.Equal("Voice", World.Playing("wave2").outputAudioMixerGroup.name);
        Assert.True(World.Logged("Warning: PlaySound needs a sound name provided!"));
    }

    [Fact]
    public void AtmoFadesTheBaseInAndRollsForRandomEvents()
    {
        // A probability of 1 makes a random event play within the first five seconds.
        World.Load(() => Engine.Set(Arena.Sounds.GetComponent<Atmo>(), ("randomEventProbability", 1f)));
        Engine.Run(0.01f);
        AudioSource atmo = World.Playing("atmo_base");
        Assert.True(atmo.loop);
        Assert.Equal("Base", atmo.outputAudioMixerGroup.name);
        Assert.Equal(0f, atmo.volume);
        Engine.Run(3.5f);
        Assert.InRange(atmo.volume, 0.45f, 0.55f);
        Engine.Run(1.5f);
        AudioSource e = Arena.Sounds.gameObject.GetComponents<AudioSource>().Single(s => s != atmo);
        Assert.Equal("RandomEvents", e.outputAudioMixerGroup.name);
        Assert.InRange(e.pitch, 0.5f, 1.5f);

        // A probability of 0 means 20 s pass with only the base source playing.
        World.Load(() => Engine.Set(Arena.Sounds.GetComponent<Atmo>(), ("randomEventProbability", 0f)));
        Engine.Run(20f);
        Assert.Single(Arena.Sounds.gameObject.GetComponents<AudioSource>());
    }
}
