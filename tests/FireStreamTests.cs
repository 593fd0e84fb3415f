/*
 * Tests the fire-stream form. Form3 faces a target and plays IntroR, IntroL and Straight for 0.6 s
 * each. Stream charges attach to the named hand's targeting transform and stop emitting at fixed
 * times. The stream appears between the hands and is removed within a few seconds, and its
 * particles lower a ParticleCollision health count until the target breaks.
 */
using System.Linq;
using BendingMoves.Actions;
using UnityEngine;
using Xunit;

public class FireStreamTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so the constructor loads the world before every
    /// test.
    /// </summary>
    public FireStreamTests() => World.Load();

    private static bool Emitting(GameObject charge) => charge.GetComponent<ParticleSystem>().emission.rateOverTime > 0f;

    /// <summary>Form3_intro_r, Form3_intro_l, then Form3_straight, facing the target.</summary>
    private static void Form3(Vector3 target)
    {
        World.Calibrated();
        Arena.Face(target);
        foreach (Move m in new[] { Arena.IntroR, Arena.IntroL, Arena.Straight })
        {
            Arena.Headset.Play(m);
            Engine.Run(0.6f);
        }
    }

    [Fact]
    public void ChargeOnTheNamedHandLastsAsTheMoveEventsSay()
    {
        World.Calibrated();
        // The action is executed directly with parameter "l" and no move, so the charge goes under
        // the left hand's targeting transform.
        ScriptableObject.CreateInstance<BMActionStreamCharge>().Execute(null, 1f, "l", 0f);
        GameObject charge = World.Clones("StreamCharge").Single();
        Assert.Same(Arena.Recognition.LHandTargeting, charge.transform.parent);
        // Emission stops between 1.95 s and 2.05 s, and the object itself is destroyed between
        // 6.95 s and 7.15 s.
        Engine.Run(1.95f);
        Assert.True(Emitting(charge));
        Engine.Run(0.1f);
        Assert.False(Emitting(charge));
        Engine.Run(4.9f);
        // A destroyed Unity object converts to false, so these asserts check whether it still
        // exists.
        Assert.True(charge);
        Engine.Run(0.2f);
        Assert.False(charge);

        World.Calibrated();
        Arena.Headset.Play(Arena.IntroR);
        Engine.Run(0.5f);
        charge = World.Clones("StreamCharge").Single();
        Assert.Same(Arena.Recognition.RHandTargeting, charge.transform.parent);
        float success = Arena.Recognition.Cache.timestamp;
        // The time is measured from the cached success: emission ends between 1.15 s and 1.25 s
        // after it.
        Engine.Run(success + 1.15f - Time.time);
        Assert.True(Emitting(charge));
        Engine.Run(0.1f);
        Assert.False(Emitting(charge));

        World.Calibrated();
        // Leaving the intro after 0.15 s makes execution fail, and the charge it spawned stops
        // emitting.
        Arena.Headset.Play(t => t < 0.15f ? Arena.IntroR.At(t) : Arena.TPose);
        Engine.Run(0.6f);
        Assert.True(World.Logged("execution failed"));
        Assert.False(Emitting(World.Clones("StreamCharge").Single()));
    }

    [Fact]
    public void StraightAfterBothIntrosPutsTheStreamBetweenTheHandsUntilItEnds()
    {
        Form3(Arena.Headset.transform.position + Vector3.forward);
        Assert.True(World.Logged("### Recognized followup: Form3_straight"));
        GameObject stream = World.Clones("FireStream").Single();
        Assert.Same(stream.GetComponent<FireStream>(), FireStream.Inst);
        // Once the stream exists, both intro charges are still there but no longer emitting.
        Assert.Equal(2, World.Clones("StreamCharge").Count(c => !Emitting(c)));
        // Halfway between the hands, which mirror each other, as they were at the action point.
        Vector3 s = stream.transform.position;
        Assert.Equal(0f, s.x, 3);
        Assert.InRange(s.y, 1.46f, 1.5f);
        Assert.True(Vector3.Angle(stream.transform.forward, Vector3.forward) < 1f);
        // The stream is destroyed within 2.9 s.
        Engine.Run(2.9f);
        Assert.False(stream);
    }

    [Fact]
    public void StreamParticlesWearDownWhatTheyHit()
    {
        Form3(Arena.Barrel.transform.position);
        var health = Arena.Barrel.GetComponent<ParticleCollision>();
        // The barrel's health is already below its full 300 after the form, and it reaches 0 or
        // less within 2.5 s more, which swaps the solid model for the broken one.
        Assert.InRange(health.particleHealth, 1, 299);
        Assert.True(Arena.Barrel.solid.activeSelf);
        Engine.Run(2.5f);
        Assert.True(health.particleHealth <= 0);
        Assert.False(Arena.Barrel.solid.activeSelf);
        Assert.True(Arena.Barrel.broken.activeSelf);

        // Aiming at the box breaks only the box and leaves the barrel's health at 300.
        Form3(Arena.Box.transform.position);
        Engine.Run(3f);
        Assert.Equal(300, Arena.Barrel.GetComponent<ParticleCollision>().particleHealth);
        Assert.False(Arena.Box.solid.activeSelf);
    }
}
