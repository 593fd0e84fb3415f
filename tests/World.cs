using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is one process-wide world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Loads the example's arena as scene 0 and records the engine log.</summary>
public static class World
{
    public static StringWriter Log;

    /// <summary>A fresh arena; change runs after it is built and before it wakes.</summary>
    public static void Load(Action change = null)
    {
        Log = new StringWriter();
        Console.SetOut(Log);
        Input.SetKey(KeyCode.Return, false);
        LevelController.levelFinished = false;
        Golem.golemSpeed = 20;
        UnityEngine.Random.InitState(3);
        Arena.Register();
        SceneManager.AddScene(0, () => { Arena.Build(); change?.Invoke(); });
        SceneManager.LoadScene(0);
    }

    /// <summary>The arena, calibrated with the default body.</summary>
    public static void Calibrated()
    {
        Load();
        Arena.Calibrate();
    }

    public static bool Logged(string text) => Log.ToString().Contains(text);

    public static GameObject[] Clones(string name) =>
        UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.name == name + "(Clone)").ToArray();

    public static AudioSource Playing(string sound) =>
        Arena.Sounds.gameObject.GetComponents<AudioSource>().FirstOrDefault(s => s.clip.name == sound && s.isPlaying);
}
