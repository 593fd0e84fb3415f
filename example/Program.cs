// The start command: loads the arena and plays the headset through calibration, a fireball at the
// fire bowls and the first seconds of the level, printing the engine log.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main()
    {
        // A fixed seed makes the random choices repeat from run to run.
        Random.InitState(1);
        // Register runs first because it adds scene 0, which LoadScene then builds.
        Arena.Register();
        SceneManager.LoadScene(0);
        Debug.Log("[example] calibration: Return held in the measuring pose");
        Arena.Calibrate();
        Debug.Log($"[example] calibrated: arm length {Arena.Recognition.PlayerProps.armLength:F2} m, overlay shown: {Arena.Overlay.activeSelf}, {Playing()}");
        Debug.Log("[example] the fireball move, aimed at the fire bowls");
        Arena.Headset.Play(Arena.Fireball);
        // This matches the Fireball move's 0.4 s duration, so the whole move has played.
        Engine.Run(0.4f);
        Projectile shot = Object.FindObjectsOfType<Projectile>().FirstOrDefault();
        Debug.Log($"[example] actions: charge on {Arena.Recognition.RHandTargeting.GetComponentInChildren<ParticleSystem>()?.gameObject.name}, "
            + $"projectile at {shot?.transform.position} flying {shot?.Rigidbody.velocity}");
        // Together with the 0.4 s before it, this makes 2 s since the move began.
        Engine.Run(1.6f);
        Debug.Log($"[example] fire bowls burning: {string.Join(", ", Arena.Bowls.Select(b => b.Burning))}; {Playing()}");
        // There are four 4 s steps, covering the first 16 s, and golem positions are logged after
        // each one.
        for (int i = 0; i < 4; i++)
        {
            Engine.Run(4f);
            var golems = GameObject.FindGameObjectsWithTag("Golem").Select(g => g.transform.position);
            Debug.Log($"[example] golems walking to the player: {string.Join(" ", golems)}");
        }
    }

    /// <summary>
    /// This lists the clip names of the SoundManager's audio sources that are playing at that
    /// moment.
    /// </summary>
    private static string Playing() =>
        "playing: " + string.Join(", ", Arena.Sounds.gameObject.GetComponents<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name));
}
