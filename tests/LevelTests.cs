/*
 * Tests the level flow. Lighting the fire bowls wakes the glow and then starts level 1. Waves
 * place golems on unused integer grid points inside tagged spawn areas, and level 2 follows. The
 * run ends with levelFinished set, the controller destroyed and confetti shown. Other tests drive
 * levels 3 to 5, golem walking and death, golem damage to the player with the death sequence, and
 * the spawn-point helpers. levelFinished and playerHasDied are static, so they are read through
 * their types.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
    private static GameObject[] Golems() => GameObject.FindGameObjectsWithTag("Golem");

    private static void LightBowls()
    {
        World.Calibrated();
        // Hit is called directly with null arguments on every bowl, and the short run lets the
        // result take effect.
        foreach (var bowl in Arena.Bowls) bowl.Hit(null, null);
        Engine.Run(0.05f);
    }

    [Fact]
    public void FirstBowlWakesTheGlowAndAllBowlsStartTheFirstWave()
    {
        World.Calibrated();
        Arena.Bowls[0].Hit(null, null);
        Engine.Run(0.05f);
        // The first bowl starts a looping glow sound and enables the level controller. After 3 s
        // the glow colour has full red and green between 0.4 and 0.8.
        Assert.True(World.Playing("melonlord_glow").loop);
        Assert.True(Arena.Level.enabled);
        Engine.Run(3f);
        Color c = Arena.Glow.glowMR.sharedMaterial.GetColor("_Color");
        Assert.Equal(1f, c.r, 3);
        Assert.InRange(c.g, 0.4f, 0.8f);

        // StopGlow is run on the controller and brings the colour back to disabledColor within 3
        // s.
        Arena.Level.StartCoroutine(Arena.Glow.StopGlow());
        Engine.Run(3f);
        Assert.True(Arena.Glow.glowMR.sharedMaterial.GetColor("_Color") == Arena.Glow.disabledColor);

        // The second bowl disables the controller component and starts level 1. The glow sound
        // fades just below full volume and stops within 2.1 s.
        Arena.Bowls[1].Hit(null, null);
        Engine.Run(0.05f);
        Assert.False(Arena.Level.enabled);
        Assert.True(World.Logged("Started Level 1"));
        Assert.InRange(World.Playing("melonlord_glow").volume, 0.9f, 0.999f);
        Assert.NotNull(World.Playing("melonlord_activated"));
        Assert.NotNull(World.Playing("melonlord_loop"));
        Engine.Run(2.1f);
        Assert.Null(World.Playing("melonlord_glow"));
    }

    [Fact]
    public void WavesSpawnGolemsThenTheLevelEndsWithConfetti()
    {
        World.Calibrated();
        Assert.False(Arena.Confetti.activeSelf);
        Arena.Player.playerHealth = 1000;
        Arena.Level.numberOfGolems = 10;
        LevelController level = Arena.Level;
        foreach (var bowl in Arena.Bowls) bowl.Hit(null, null);
        // 6.05 s after the bowls are lit, one golem stands at height 0.5. Its point is stored in
        // usedPoints at height 0, so the match below drops y.
        Engine.Run(6.05f);
        Assert.Single(Golems());
        Vector3 p = Golems()[0].transform.position;
        Assert.Equal(0.5f, p.y);
        Assert.Contains(level.usedPoints, u => Vector3.Distance(u, new Vector3(p.x, 0f, p.z)) < 0.1f);
        Engine.Run(30f);
        // By 36 s seven points are used, and by 46 s nine, with no duplicates.
        Assert.Equal(7, level.usedPoints.Count);
        Assert.True(World.Logged("I'm waiting for seconds: 4.5"));
        Engine.Run(10f);
        Assert.Equal(9, level.usedPoints.Count);
        Assert.Equal(level.usedPoints.Count, level.usedPoints.Distinct().Count());
        // Level 2 has started by 64 s and ended by 144 s. levelFinished is set only within the
        // next 10 s, together with the controller's destruction and the confetti.
        Engine.Run(18f);
        Assert.True(World.Logged("Started Level 2"));
        Assert.NotNull(World.Playing("wave2"));
        Engine.Run(80f);
        Assert.True(World.Logged("Ended Level 2"));
        Assert.False(LevelController.levelFinished);
        Engine.Run(10f);
        Assert.True(LevelController.levelFinished);
        Assert.False(level);
        Assert.True(Arena.Confetti.activeSelf);
    }

    [Fact]
    public void LevelThreeRunsLevelsFourAndFiveWithFasterGolems()
    {
        LightBowls();
        Arena.Player.playerHealth = 1000;
        Arena.Level.numberOfGolems = 10;
        // The coroutines started by LightBowls are stopped, so only the level-three coroutine
        // runs.
        Arena.Level.StopAllCoroutines();
        Arena.Level.StartCoroutine(Arena.Level.LevelThreeCoroutine(Arena.Level.golem));
        // golemSpeed is already 25 when the coroutine starts, before any engine time passes.
        Assert.Equal(25, Golem.golemSpeed);
        Engine.Run(1f);
        Vector3 from = Golems()[0].transform.position;
        Engine.Run(1f);
        // At this speed a golem covers 1.25 m per second, against 2 m in 2 s for the default
        // golems below.
        Assert.Equal(1.25f, Vector3.Distance(from, Golems()[0].transform.position), 2);
        // Every golem is killed every 2 s until levelFinished. The loop is capped at 200 rounds so
        // that the test ends even if the level never finishes.
        for (int i = 0; i < 200 && !LevelController.levelFinished; i++)
        {
            Golems().ToList().ForEach(g => g.GetComponent<Golem>().Hit(null, null));
            Engine.Run(2f);
        }
        Assert.True(World.Logged("Started Level 4"));
        Assert.True(World.Logged("Started Level 5"));
        Assert.True(World.Logged("Ended Level 5"));
        Assert.True(LevelController.levelFinished);
    }

    [Fact]
    public void GolemsWalkToThePlayerAndAFireballKillsOne()
    {
        World.Calibrated();
        Arena.Level.StartCoroutine(Arena.Level.LevelSpawnCoroutine(Arena.Level.golem));
        Transform golem = Golems().Single().transform;
        // The starting distance is taken to the origin, and the later one to (0, 0.5, 0) at golem
        // height; it is 2 m shorter after 2 s, to one decimal.
        float before = Vector3.Distance(golem.position, Vector3.zero);
        bool cleared = false;
        // This local iterator sets cleared once waituntilZeroGolems finishes, and it runs as a
        // coroutine alongside the level.
        IEnumerator AwaitNoGolems() { yield return Arena.Level.waituntilZeroGolems(); cleared = true; }
        Arena.Level.StartCoroutine(AwaitNoGolems());
        Engine.Run(2f);
        Assert.False(cleared);
        Assert.Equal(before - 2f, Vector3.Distance(golem.position, new Vector3(0f, 0.5f, 0f)), 1);

        Arena.Face(golem.position);
        Arena.Headset.Play(Arena.Fireball);
        Engine.Run(1.5f);
        Assert.Empty(Golems());
        Assert.Single(World.Clones("Impact"));
        Assert.True(cleared);
    }

    [Fact]
    public void GolemContactCostsHealthAndTheLastOneKillsThePlayer()
    {
        LightBowls();
        Player player = Arena.Player;
        player.playerHealth = 2;
        // The engine runs 0.1 s at a time until one point of health is lost, for up to 30 s.
        for (int i = 0; i < 300 && player.playerHealth == 2; i++) Engine.Run(0.1f);
        Assert.Equal(1, player.playerHealth);
        Assert.False(Player.playerHasDied);
        Assert.NotEmpty(Golems());
        // The next contact kills the player. It clears all golems, switches the mixer to the Died
        // snapshot, plays the death sound and lowers the music volume.
        for (int i = 0; i < 300 && !Player.playerHasDied; i++) Engine.Run(0.1f);
        Assert.True(player.hasPlayerDied());
        Assert.Empty(Golems());
        Assert.Equal("Died", Arena.Mixer.currentSnapshot.name);
        Assert.NotNull(World.Playing("player_died"));
        Assert.True(World.Playing("melonlord_loop").volume < 1f);
        // The death screen's alpha is 0.85 to 0.9 at 3.5 s and 1 at 4.1 s. 4 s after that, the
        // player object is destroyed and playerHasDied is reset.
        Engine.Run(3.5f);
        Assert.InRange(player.diedScreen.alpha, 0.85f, 0.9f);
        Assert.Empty(Golems());
        Engine.Run(0.6f);
        Assert.Equal(1f, player.diedScreen.alpha);
        Engine.Run(4f);
        Assert.False(player);
        Assert.False(Player.playerHasDied);
    }

    [Fact]
    public void SpawnPointsAreUnusedGridPointsInATaggedArea()
    {
        World.Load();
        LevelController level = Arena.Level;
        // Sixty draws with arguments 1 and 4 return only 1, 2 and 3, each at least once.
        var directions = Enumerable.Range(0, 60).Select(i => level.getRandomDirection(1, 4)).ToList();
        Assert.Equal(new[] { 1, 2, 3 }, directions.Distinct().OrderBy(d => d));
        Assert.Equal(new[] { "front", "left", "right" }, new[] { 1, 2, 3 }.Select(d => level.chooseSpawnComponent(d).tag));
        // Direction 4 has no spawn area.
        Assert.Null(level.chooseSpawnComponent(4));

        MeshCollider area = level.chooseSpawnComponent(1).GetComponent<MeshCollider>();
        for (int i = 0; i < 20; i++)
        {
            // Each point has integer x and z and y equal to 0, lies inside the area's bounds and
            // is not yet in usedPoints. Adding it makes the next draws avoid it.
            Vector3 p = level.getRandomPoint(area);
            Assert.DoesNotContain(p, level.usedPoints);
            Assert.True(p.x == (int)p.x && p.z == (int)p.z && p.y == 0f);
            Assert.InRange(p.x, area.bounds.min.x, area.bounds.max.x);
            Assert.InRange(p.z, area.bounds.min.z, area.bounds.max.z);
            level.usedPoints.Add(p);
        }
    }
}
