/*
 * Tests the fireball. Shoot faces a target, performs the move and returns the single projectile
 * 0.36 s in. The tests check the charge on the right hand and the shot's speed and direction. They
 * also check how each arena object responds to a hit: a barrel breaks and later crumbles away, a
 * trigger collider destroys the shot at once, fire bowls light, a gong disc rings and swings, a
 * wall pushes a nearby crate, and a lantern lets the shot pass.
 */
using System.Linq;
using BendingMoves.Actions;
using InteractableObjects;
using UnityEngine;
using Xunit;

public class FireballTests
{
    public FireballTests() => World.Load();

    /// <summary>Faces the target, performs the fireball move and returns the projectile just after the shot.</summary>
    private static Projectile Shoot(Vector3 target)
    {
        World.Calibrated();
        Arena.Face(target);
        Arena.Headset.Play(Arena.Fireball);
        Engine.Run(0.36f);
        // Single fails unless exactly one projectile exists at this point.
        return Object.FindObjectsOfType<Projectile>().Single();
    }

    [Fact]
    public void ChargeSitsOnTheNamedHandForTwoSecondsAndTheShotFliesAlongTheHand()
    {
        Projectile p = Shoot(new Vector3(-10f, 0f, -10f));
        Transform rtarget = Arena.Recognition.RHandTargeting;
        Assert.Single(World.Clones("FireballCharge"), c => c.transform.parent == rtarget);
        Assert.True(Vector3.Distance(p.transform.position, rtarget.position) < 0.2f);
        Vector3 v = p.Rigidbody.velocity;
        // The shot leaves at a speed of exactly 11.
        Assert.Equal(11f, v.magnitude, 3);
        // After facing (-10, 0, -10), the right hand's forward and the velocity both lie along the
        // horizontal diagonal (-1, 0, -1).
        Assert.True(Vector3.Angle(v, rtarget.forward) < 1f && Vector3.Angle(v, new Vector3(-1f, 0f, -1f)) < 1f);

        // A directly executed charge with "l" goes on the left hand. One charge is left after 1.75
        // s, and none after 0.3 s more.
        ScriptableObject.CreateInstance<BMActionProjectileCharge>().Execute(null, 1f, "l", 0f);
        Assert.Single(World.Clones("FireballCharge"), c => c.transform.parent == Arena.Recognition.LHandTargeting);
        Engine.Run(1.75f);
        Assert.Single(World.Clones("FireballCharge"));
        Engine.Run(0.3f);
        Assert.Empty(World.Clones("FireballCharge"));
    }

    [Fact]
    public void AcceptedHitStopsTheProjectileAndBreaksTheBarrel()
    {
        Projectile p = Shoot(Arena.Barrel.transform.position);
        Engine.Run(0.5f);
        // An accepted hit hides, silences and freezes the projectile instead of destroying it at
        // once. It is destroyed within the next 2 s.
        Assert.False(p.GetComponent<MeshRenderer>().enabled);
        Assert.False(p.GetComponent<Collider>().enabled);
        Assert.Equal(0f, p.GetComponentInChildren<ParticleSystem>().emission.rateOverTime);
        Assert.True(p.Rigidbody.isKinematic);
        Assert.True(World.Clones("EnviroHitSound").Single().GetComponent<AudioSource>().isPlaying);
        Transform impact = World.Clones("Impact").Single().transform;
        // The impact effect faces from the projectile back toward the head.
        Assert.True(Vector3.Angle(impact.forward, Arena.Headset.head.position - p.transform.position) < 1f);

        Assert.False(Arena.Barrel.GetComponent<BoxCollider>().enabled);
        Assert.False(Arena.Barrel.solid.activeSelf);
        Assert.True(Arena.Barrel.broken.activeSelf);
        Assert.True(Arena.Barrel.GetComponent<AudioSource>().isPlaying);
        Engine.Run(2f);
        Assert.False(p);
        // 37.5 s later three broken pieces are still active, and after 0.8 s more the whole barrel
        // is gone.
        Engine.Run(37.5f);
        Assert.Equal(3, Arena.Barrel.broken.GetComponentsInChildren<Rigidbody>().Count(r => r.gameObject.activeSelf));
        Engine.Run(0.8f);
        Assert.False(Arena.Barrel);
    }

    [Fact]
    public void TriggerHitDestroysAtOnceAndUnhitProjectilesLastTenSeconds()
    {
        Projectile p = Shoot(Arena.Box.transform.position);
        // Once the box collider is a trigger, the hit destroys the projectile at once and leaves
        // no impact effect.
        Arena.Box.GetComponent<BoxCollider>().isTrigger = true;
        Engine.Run(0.5f);
        Assert.False(p);
        Assert.False(Arena.Box.solid.activeSelf);
        Assert.Empty(World.Clones("Impact"));

        p = Shoot(new Vector3(-10f, 0f, -10f));
        // A shot that hits nothing still exists 9.5 s after Shoot returns and is gone by 10.1 s.
        Engine.Run(9.5f);
        Assert.True(p);
        Engine.Run(0.6f);
        Assert.False(p);
    }

    [Fact]
    public void TheFireballMoveLightsTheFireBowlsAhead()
    {
        // Aiming at the second bowl is enough for every bowl to burn, with its particles active
        // and all its sounds playing.
        Shoot(Arena.Bowls[1].transform.position);
        Engine.Run(1f);
        foreach (FireBowl bowl in Arena.Bowls)
        {
            Assert.True(bowl.Burning);
            Assert.True(bowl.GetComponentInChildren<ParticleSystem>().gameObject.activeSelf);
            Assert.All(bowl.GetComponentsInChildren<AudioSource>(), s => Assert.True(s.isPlaying));
        }
    }

    [Fact]
    public void GongDiscRingsAndSwingsWhileItsFrameSoundsLikeTheEnvironment()
    {
        Shoot(Arena.Gong.transform.position);
        Engine.Run(0.5f);
        // A hit on the disc spawns one gong sound and one environment sound, and it leaves the
        // disc moving faster than 0.1.
        Assert.Single(World.Clones("GongSound"));
        Assert.Single(World.Clones("EnviroHitSound"));
        Assert.True(Arena.Gong.GetComponentInChildren<Rigidbody>().velocity.magnitude > 0.1f);

        // The second shot aims 1 m along z from the disc. It adds an environment sound but no gong
        // sound, and it leaves the disc at rest.
        Shoot(Arena.Gong.transform.position + new Vector3(0f, 0f, 1f));
        Engine.Run(0.5f);
        Assert.Equal(2, World.Clones("EnviroHitSound").Length);
        Assert.Empty(World.Clones("GongSound"));
        Assert.Equal(0f, Arena.Gong.GetComponentInChildren<Rigidbody>().velocity.magnitude);
    }

    [Fact]
    public void WallPushesNearbyBodiesAndTheLanternLetsTheFireballPass()
    {
        Shoot(Arena.Wall.transform.position);
        Engine.Run(0.6f);
        // The wall hit pushes the crate along +x at more than 0.5 and slightly upward.
        Assert.True(Arena.Crate.velocity.x > 0.5f && Arena.Crate.velocity.y > 0f);

        Projectile p = Shoot(Arena.Lantern.transform.position);
        Engine.Run(0.5f);
        // The lantern does not stop the shot: it stays visible and non-kinematic, ends up more
        // than 5 m from the origin and leaves no impact effect.
        Assert.True(p.GetComponent<MeshRenderer>().enabled);
        Assert.False(p.Rigidbody.isKinematic);
        Assert.True(Vector3.Distance(p.transform.position, Vector3.zero) > 5f);
        Assert.Empty(World.Clones("Impact"));
    }
}
