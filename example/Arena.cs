// The host's part of the game, in code: what Unity's scene and prefab files would hold for the arena
// (scene 0), and the bending-move assets, recorded the way a recorder would record a player.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using BendingMoves;
using BendingMoves.Actions;
using InteractableObjects;
using Sounds;

/// <summary>
/// Register has to run before SceneManager.LoadScene(0), because it is what hands Build to the
/// scene manager as scene 0. Program reads the scene's parts through these static fields.
/// </summary>
public static class Arena
{
    /// <summary>
    /// Both hands are at waist height, 0.25 m to either side and 0.15 m forward. The head stays at
    /// 1.7 m, as in every pose built by Pose.
    /// </summary>
    public static readonly BMRecData Idle = Pose(new Vector3(0.25f, 1f, 0.15f), new Vector3(-0.25f, 1f, 0.15f));
    /// <summary>
    /// Both arms are spread 0.75 m sideways at 1.45 m. The default body props are measured in this
    /// pose, and Calibrate holds it unless it is given another pose.
    /// </summary>
    public static readonly BMRecData TPose = Pose(new Vector3(0.75f, 1.45f, 0f), new Vector3(-0.75f, 1.45f, 0f));
    /// <summary>Shoulders in the normalised space of a sample (head at the origin).</summary>
    public static readonly Vector3 AnchorR = new Vector3(0.2f, -0.25f, 0f), AnchorL = new Vector3(-0.2f, -0.25f, 0f);

    /// <summary>
    /// Only the right hand moves, from near the shoulder to 0.75 m forward, over 0.4 s. The left
    /// hand starts and ends at Idle.lhandPos, so it stays still.
    /// </summary>
    public static readonly Move Fireball = new Move("Fireball", 0.4f,
        new Vector3(0.15f, 1.35f, 0.15f), new Vector3(0.2f, 1.4f, 0.75f), Idle.lhandPos, Idle.lhandPos);
    /// <summary>
    /// This is the first of a chain of three: IntroR, then IntroL, then Straight. Register passes
    /// each earlier move as the condition of the next one.
    /// </summary>
    public static readonly Move IntroR = new Move("Form3_intro_r", 0.4f,
        new Vector3(0.4f, 1f, 0.35f), new Vector3(0.2f, 1.55f, 0.3f), Idle.lhandPos, Idle.lhandPos);
    /// <summary>
    /// The right hand is held where IntroR leaves it, at (0.2, 1.55, 0.3). The left hand mirrors
    /// IntroR's path.
    /// </summary>
    public static readonly Move IntroL = new Move("Form3_intro_l", 0.4f,
        new Vector3(0.2f, 1.55f, 0.3f), new Vector3(0.2f, 1.55f, 0.3f), new Vector3(-0.4f, 1f, 0.35f), new Vector3(-0.2f, 1.55f, 0.3f));
    /// <summary>
    /// Both hands start where IntroR and IntroL leave them and push forward to z 0.9 m.
    /// </summary>
    public static readonly Move Straight = new Move("Form3_straight", 0.4f,
        new Vector3(0.2f, 1.55f, 0.3f), new Vector3(0.1f, 1.45f, 0.9f), new Vector3(-0.2f, 1.55f, 0.3f), new Vector3(-0.1f, 1.45f, 0.9f));
    /// <summary>Recognised with arm x-rotation normalisation; its actions only log.</summary>
    public static readonly Move Ward = new Move("Ward", 0.4f,
        new Vector3(0.45f, 1.2f, 0.2f), new Vector3(0.45f, 1.2f, 0.7f), new Vector3(-0.45f, 1.2f, 0.2f), new Vector3(-0.45f, 1.2f, 0.7f));

    /// <summary>
    /// Register fills this in once. Because it is checked with Unity's bool rule, a second Register
    /// call skips recording again.
    /// </summary>
    public static BodyPropsAsset DefaultBodyProps;

    // The scene's parts, set when scene 0 is built.
    public static Headset Headset;
    public static Player Player;
    public static BMRecognition Recognition;
    public static SoundManager Sounds;
    public static AudioMixer Mixer;
    public static LevelController Level;
    public static FireBowl[] Bowls;
    public static MelonlordGlow Glow;
    public static GameObject Confetti, Overlay;
    public static Barrel Barrel;
    public static Box Box;
    public static Gong Gong;
    public static Lantern Lantern;
    public static DefaultHittable Wall;
    public static Rigidbody Crate;
    public static ScrollGrabbable Handle1, Handle2;
    public static GameObject Instructions;

    /// <summary>
    /// Every rotation is identity and the head is fixed, so poses built here differ only in their
    /// hand positions. Idle, TPose and every Move.At sample are built this way.
    /// </summary>
    public static BMRecData Pose(Vector3 rhand, Vector3 lhand) => new BMRecData
    {
        headPos = new Vector3(0f, 1.7f, 0f), headRot = Quaternion.identity,
        rhandPos = rhand, rhandRot = Quaternion.identity, lhandPos = lhand, lhandRot = Quaternion.identity
    };

    /// <summary>Records the bending moves once, and registers the arena as scene 0.</summary>
    public static void Register()
    {
        // The scene is registered before the early return, so a repeated call still adds scene 0.
        SceneManager.AddScene(0, Build);
        if (DefaultBodyProps) return;
        // The recording rig is a separate object from the player's rig. Its transforms are set
        // directly by Apply, so sampling needs no engine frames.
        Headset rig = Rig("Recorder");
        rig.Apply(TPose);
        // The body props are captured while the recorder stands in TPose, which is the same pose
        // Calibrate asks the player for by default.
        DefaultBodyProps = ScriptableObject.CreateInstance<BodyPropsAsset>().Init(new BodyProps(rig.head, rig.rhand, rig.lhand));
        // These action assets are shared between moves. streamCharge serves both intros, and test
        // serves IntroL and Ward.
        var charge = ScriptableObject.CreateInstance<BMActionProjectileCharge>();
        var shot = ScriptableObject.CreateInstance<BMActionProjectileShot>();
        var streamCharge = ScriptableObject.CreateInstance<BMActionStreamCharge>();
        var test = ScriptableObject.CreateInstance<BMActionTest>();
        // Each tuple holds a sample index into the recorded data, the action to attach there, and
        // its param string.
        Record(rig, Fireball, null, (5, charge, "r"), (35, shot, "r"));
        BendingMove introR = Record(rig, IntroR, null, (5, streamCharge, "r"));
        // introR is passed as the condition here, and introL is passed to Straight in turn, which
        // is why Record returns the asset.
        BendingMove introL = Record(rig, IntroL, introR, (5, streamCharge, "l"), (9, test, "l"));
        Record(rig, Straight, introL, (30, ScriptableObject.CreateInstance<BMActionFireStream>(), null));
        Record(rig, Ward, null, (3, test, "a"), (20, test, "b"), (39, test, "c"));
    }

    /// <summary>Samples the move every BMOptions.REC_SPEED, normalises it and stores it under Resources.</summary>
    private static BendingMove Record(Headset rig, Move move, BendingMove condition, params (uint index, BMAction action, string param)[] points)
    {
        // With a step of s, this gives floor(Duration / s) + 1 samples; for example, a 0.4 s move
        // sampled every 0.1 s yields 5. The 1e-4 margin keeps the final sample when the product
        // rounds just above Duration. Move.At clamps, so that sample still shows the end pose.
        var data = new List<BMRecData>();
        for (int i = 0; i * BMOptions.REC_SPEED <= move.Duration + 1e-4f; i++)
        {
            // Apply writes the transforms, and Create reads them back straight away.
            rig.Apply(move.At(i * BMOptions.REC_SPEED));
            data.Add(BMRecData.Create(rig.head, rig.rhand, rig.lhand));
        }
        // This normalisation runs on every move. The x-rotation step after it runs only for Ward.
        BMRecData.NormalizeSeperate(ref data);
        // Move does not override equality, so this is a reference check that only the Ward
        // instance passes. The flag is also handed to Init along with the anchors.
        bool xRot = move == Ward;
        if (xRot) BMRecData.NormalizeXRotSeperate(ref data, AnchorR, AnchorL);
        var actionPoints = new List<BendingMove.BMActionPoint>();
        foreach (var p in points) actionPoints.Add(new BendingMove.BMActionPoint { recDataIndex = p.index, action = p.action, param = p.param });
        // All five moves share the same threshold, score range, weights and the value 2. They
        // differ only in name, data, x-rotation flag, condition and action points.
        BendingMove bm = ScriptableObject.CreateInstance<BendingMove>().Init(move.Name, data, 0.97f,
            new BendingMove.BMScoreRange { min = 0.9f, max = 1f }, xRot, AnchorR, AnchorL,
            new BendingMove.BMWeights(0f, 1f, 1f), condition, 2f, actionPoints);
        bm.name = move.Name;
        // Moves are stored in recording order: Fireball, the two intros, Straight, then Ward.
        Resources.Add(BMOptions.DEFAULT_BENDING_MOVES_RESOURCES_FOLDER, bm);
        return bm;
    }

    /// <summary>Turns the player rig to face a point.</summary>
    public static void Face(Vector3 target)
    {
        // The height difference is dropped so that the rig only turns about the vertical axis and
        // never tilts.
        Vector3 d = target - Headset.transform.position;
        Headset.transform.rotation = Quaternion.LookRotation(new Vector3(d.x, 0f, d.z));
    }

    /// <summary>Holds Return for a frame in the measuring pose (the default body's T-pose), then stands idle.</summary>
    public static void Calibrate(BMRecData? measuringPose = null)
    {
        // The lambda ignores t, so every frame shows the same pose. The pose is chosen at call
        // time.
        Headset.Play(t => measuringPose ?? TPose);
        // This lets at least one frame show the measuring pose before Return goes down.
        Engine.Run(0.02f);
        // Return stays held for exactly one 0.02 s run, then is released.
        Input.SetKey(KeyCode.Return, true);
        Engine.Run(0.02f);
        Input.SetKey(KeyCode.Return, false);
        // The rig returns to idle and settles for 0.1 s before the caller continues.
        Headset.Play(t => Idle);
        Engine.Run(0.1f);
    }

    /// <summary>
    /// The parent is set before the local position. Because the parent setter keeps the world
    /// position, the reverse order would turn localPosition into a world offset.
    /// </summary>
    private static GameObject Make(string name, Vector3 localPosition, Transform parent = null)
    {
        var g = new GameObject(name);
        g.transform.parent = parent;
        g.transform.localPosition = localPosition;
        return g;
    }

    private static BoxCollider Collider(GameObject g, Vector3 size, Vector3 center = default)
    {
        var c = g.AddComponent<BoxCollider>();
        (c.size, c.center) = (size, center);
        return c;
    }

    /// <summary>
    /// The clip is mono at 44100 Hz, and the sample count is truncated. For example, 1.5 s gives
    /// 66150 samples, whose length works back to 1.5 s.
    /// </summary>
    private static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    /// <summary>
    /// Play3DSound requires an AudioSource, so AddComponent creates one first and GetComponent
    /// finds it. Every such clip is 1.5 s long.
    /// </summary>
    private static Play3DSound Sound3D(GameObject g, string clip)
    {
        var s = g.AddComponent<Play3DSound>();
        g.GetComponent<AudioSource>().clip = Clip(clip, 1.5f);
        return s;
    }

    /// <summary>
    /// emission is a module handle, so setting rateOverTime on the local copy still changes the
    /// system. Without a rate argument, it emits 10 particles per second.
    /// </summary>
    private static ParticleSystem Particles(string name, Transform parent, float rate = 10f)
    {
        var ps = Make(name, Vector3.zero, parent).AddComponent<ParticleSystem>();
        var em = ps.emission;
        em.rateOverTime = rate;
        return ps;
    }

    /// <summary>
    /// The children are created in the order head, right hand, left hand. Each hand's first child
    /// is its Targeting point, 0.1 m forward, which Build reaches through GetChild(0).
    /// </summary>
    private static Headset Rig(string name)
    {
        var h = new GameObject(name).AddComponent<Headset>();
        h.head = Make("Head", Vector3.zero, h.transform).transform;
        h.rhand = Make("RightHand", Vector3.zero, h.transform).transform;
        h.lhand = Make("LeftHand", Vector3.zero, h.transform).transform;
        foreach (Transform hand in new[] { h.rhand, h.lhand })
        {
            hand.gameObject.AddComponent<OVRGrabber>();
            Make("Targeting", new Vector3(0f, 0f, 0.1f), hand);
        }
        // The rig starts in the idle pose, so its transforms are set before any frame runs.
        h.Apply(Idle);
        return h;
    }

    /// <summary>A breakable: collider on the root, solid and broken parts beneath, and a ParticleCollision.</summary>
    private static T Breakable<T>(string name, Vector3 position) where T : MonoBehaviour
    {
        GameObject g = Make(name, position);
        // The collider box is 1.2 m tall and centred 1.4 m up, so it spans 0.8 m to 2 m above the
        // root.
        Collider(g, new Vector3(1f, 1.2f, 1f), new Vector3(0f, 1.4f, 0f));
        T b = g.AddComponent<T>();
        // The clip name comes from the lowercase object name. For example, "Barrel" gives
        // "barrel_break".
        Sound3D(g, name.ToLower() + "_break");
        GameObject broken = Make("Broken", Vector3.zero, g.transform);
        // Three rigidbody parts are stacked at 1 m, 1.3 m and 1.6 m under Broken.
        for (int i = 0; i < 3; i++) Make("Part", new Vector3(0f, 1f + 0.3f * i, 0f), broken.transform).AddComponent<Rigidbody>();
        // The Solid child is created inline here and handed over by name together with the Broken
        // root and the collider's object.
        Engine.Set(b, ("solid", Make("Solid", Vector3.zero, g.transform)), ("broken", broken), ("initCollider", g));
        g.AddComponent<ParticleCollision>();
        return b;
    }

    public static void Build()
    {
        // The player rig, driven by the headset.
        Headset = Rig("Player");
        Player = Headset.gameObject.AddComponent<Player>();
        // The trigger box is 1.8 m tall and centred at 0.9 m, so it runs from the floor to 1.8 m.
        Collider(Headset.gameObject, new Vector3(0.6f, 1.8f, 0.6f), new Vector3(0f, 0.9f, 0f)).isTrigger = true;
        // The died screen hangs under the head and starts fully transparent.
        Player.diedScreen = Make("DiedScreen", Vector3.zero, Headset.head).AddComponent<CanvasGroup>();
        Player.diedScreen.alpha = 0f;
        // The overlay sits 0.5 m in front of the head and is handed to Recognition as the body
        // measurement overlay.
        Overlay = Make("BodyMeasurementOverlay", new Vector3(0f, 0f, 0.5f), Headset.head);

        // Prefabs: templates under an inactive root, which never run themselves.
        Transform prefabs = Make("Prefabs", Vector3.zero).transform;
        // The root is deactivated before any template is made under it, so the later AddComponent
        // calls wake nothing.
        prefabs.gameObject.SetActive(false);
        var pm = new GameObject("PrefabsManager").AddComponent<PrefabsManager>();
        GameObject fireball = Make("Fireball", Vector3.zero, prefabs);
        fireball.AddComponent<Rigidbody>().mass = 20f;
        Collider(fireball, Vector3.one * 0.3f);
        fireball.AddComponent<MeshRenderer>();
        Particles("Flames", fireball.transform);
        fireball.AddComponent<AudioSource>().clip = Clip("fireball", 2f);
        fireball.AddComponent<Projectile>();
        pm.fireballPrefab = fireball;
        pm.fireballChargePrefab = Particles("FireballCharge", prefabs).gameObject;
        pm.impactPrefab = Particles("Impact", prefabs).gameObject;
        pm.enviroHitSoundPrefab = Sound3D(Make("EnviroHitSound", Vector3.zero, prefabs), "enviro_hit").gameObject;
        pm.gongSoundPrefab = Sound3D(Make("GongSound", Vector3.zero, prefabs), "gong_hit").gameObject;
        GameObject stream = Make("FireStream", Vector3.zero, prefabs);
        FireStream fs = stream.AddComponent<FireStream>();
        // The stream emits 150 particles per second, against the default of 10. Collision is
        // enabled so that collPS reports collision events.
        fs.collPS = Particles("Stream", stream.transform, 150f);
        var collision = fs.collPS.collision;
        collision.enabled = true;
        pm.fireStreamPrefab = stream;
        pm.fireStreamChargePrefab = Particles("StreamCharge", prefabs).gameObject;
        GameObject sphere = Make("BMSphere", Vector3.zero, prefabs);
        sphere.AddComponent<BMSphere>();
        sphere.transform.localScale = Vector3.one * 0.05f;
        GameObject golem = Make("Golem", Vector3.zero, prefabs);
        // Program finds golems by this tag. Tag lookups see only active objects, so this template
        // under the inactive root is never counted.
        golem.tag = "Golem";
        golem.AddComponent<Golem>();
        Collider(golem, new Vector3(0.8f, 2f, 0.8f));
        // It is kinematic because Golem moves it by writing its position, not through physics
        // forces.
        golem.AddComponent<Rigidbody>().isKinematic = true;

        // Sound: a blank clip for each sound name the game plays.
        Sounds = new GameObject("SoundManager").AddComponent<SoundManager>();
        // The mixer has two snapshots, Default and Died.
        Mixer = new AudioMixer("Default", "Died");
        var groups = new List<AudioMixerGroup>();
        foreach (string n in new[] { "Base", "Music", "SFX", "Voice", "Scrolls", "RandomEvents" }) groups.Add(new AudioMixerGroup { name = n });
        var sounds = new List<Sound>();
        // Each name gets a silent clip of the given length. For example, atmo_base lasts 30 s.
        foreach (var (n, seconds) in new[] { ("gong_hit_1", 3f), ("melonlord_glow", 8f), ("melonlord_activated", 13f), ("melonlord_loop", 20f),
            ("wave_success", 2f), ("wave2", 2f), ("player_died", 4f), ("scroll_grab", 0.5f), ("scroll_open", 1f), ("atmo_base", 30f),
            ("crow", 2f), ("wind", 3f) })
        {
            var s = new Sound();
            Engine.Set(s, ("name", n), ("clip", Clip(n, seconds)));
            sounds.Add(s);
        }
        Engine.Set(Sounds, ("mixer", Mixer), ("mixerGroups", groups.ToArray()), ("sounds", sounds.ToArray()));
        // Both random event names, crow and wind, are entries in the sound list above.
        Engine.Set(Sounds.gameObject.AddComponent<Atmo>(), ("randomEventSounds", new[] { "crow", "wind" }));

        // Bending moves.
        Recognition = new GameObject("BMRecognition").AddComponent<BMRecognition>();
        // GetChild(0) on each hand is the Targeting point that Rig created.
        Engine.Set(Recognition, ("headTransform", Headset.head), ("rhandTransform", Headset.rhand), ("lhandTransform", Headset.lhand),
            ("rhandTargetingTransform", Headset.rhand.GetChild(0)), ("lhandTargetingTransform", Headset.lhand.GetChild(0)),
            ("defaultBodyProps", DefaultBodyProps), ("bodyMeasurementOverlay", Overlay), ("bmSphere", sphere));

        // The level: fire bowls in one line ahead, the boss, confetti and the spawn areas.
        Bowls = new FireBowl[2];
        for (int i = 0; i < 2; i++)
        {
            // For i = 0 and 1 the bowls stand at z 6 m and 9 m. They share x 0.2 and height 1.4
            // with the Fireball move's end hand position.
            GameObject bowl = Make("FireBowl", new Vector3(0.2f, 1.4f, 6f + 3f * i));
            Collider(bowl, Vector3.one);
            Bowls[i] = bowl.AddComponent<FireBowl>();
            Engine.Set(Bowls[i], ("ps", Particles("Flames", bowl.transform)),
                ("burnSound", Sound3D(Make("BurnSound", Vector3.zero, bowl.transform), "fire_burn")),
                ("lightUpSound", Sound3D(Make("LightUpSound", Vector3.zero, bowl.transform), "fire_light_up")));
        }
        // The boss hangs 20 m ahead and 4 m up.
        GameObject boss = Make("Melonlord", new Vector3(0f, 4f, 20f));
        Glow = boss.AddComponent<MelonlordGlow>();
        Glow.glowMR = boss.AddComponent<MeshRenderer>();
        Glow.glowMR.sharedMaterial = new Material();
        (Glow.disabledColor, Glow.enabledColor1, Glow.enabledColor2) = (new Color(0f, 0f, 0f), new Color(1f, 0.4f, 0f), new Color(1f, 0.8f, 0.2f));
        Confetti = Particles("Confetti", null).gameObject;
        Level = new GameObject("LevelController").AddComponent<LevelController>();
        (Level.golem, Level.fireBowlTriggers, Level.glow, Level.confetti, Level.usedPoints) = (golem, Bowls, Glow, Confetti, new List<Vector3>());
        // Each spawn area is tagged by its name. Its mesh bounds have zero height, so the area is
        // flat. The front area is 12 by 8 m, centred 14 m ahead.
        foreach (var (area, position, size) in new[] { ("front", new Vector3(0f, 0f, 14f), new Vector3(12f, 0f, 8f)),
            ("left", new Vector3(-14f, 0f, 0f), new Vector3(8f, 0f, 12f)), ("right", new Vector3(14f, 0f, 0f), new Vector3(8f, 0f, 12f)) })
        {
            GameObject g = Make("SpawnArea", position);
            g.tag = area;
            g.AddComponent<MeshCollider>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, size) };
        }

        // Targets around the player.
        Barrel = Breakable<Barrel>("Barrel", new Vector3(-3f, 0f, 3.5f));
        // The particle collision's OnZero event is wired to the barrel's own ParticleDestruction.
        Barrel.GetComponent<ParticleCollision>().OnZero.AddListener(Barrel.ParticleDestruction);
        Box = Breakable<Box>("Box", new Vector3(3f, 0f, 3.5f));
        Box.GetComponent<ParticleCollision>().OnZero.AddListener(Box.ParticleDestruction);
        Gong = Make("Gong", new Vector3(-4f, 0f, -1f)).AddComponent<Gong>();
        GameObject disc = Make("Disc", new Vector3(0f, 1.4f, 0f), Gong.transform);
        // The disc hangs 1.4 m up with a 50 kg rigidbody, and its collider becomes the gong's
        // gongCollider.
        disc.AddComponent<Rigidbody>().mass = 50f;
        Engine.Set(Gong, ("gongCollider", Collider(disc, new Vector3(0.6f, 0.8f, 0.6f))));
        // The frame stands 1 m behind the disc.
        Collider(Make("Frame", new Vector3(0f, 1.4f, 1f), Gong.transform), new Vector3(0.3f, 2f, 0.6f));
        Lantern = Make("Lantern", new Vector3(4f, 1.4f, -1f)).AddComponent<Lantern>();
        Collider(Lantern.gameObject, new Vector3(0.5f, 0.8f, 0.5f));
        Wall = Make("Wall", new Vector3(0f, 1.5f, -6f)).AddComponent<DefaultHittable>();
        Collider(Wall.gameObject, new Vector3(8f, 3f, 0.5f));
        // The crate is a 0.5 m cube resting just in front of the wall, which is 6 m behind the
        // player.
        Crate = Make("Crate", new Vector3(1.5f, 0.5f, -5.2f)).AddComponent<Rigidbody>();
        Collider(Crate.gameObject, Vector3.one * 0.5f);

        // The scroll: two handles that pull the instructions open.
        var scroll = Make("Scroll", new Vector3(1.5f, 1f, -0.5f)).AddComponent<BendingScroll>();
        Handle1 = Make("Handle1", Vector3.zero, scroll.transform).AddComponent<ScrollGrabbable>();
        // The two handles start 0.1 m apart, and each is set as the other's counterpart.
        Handle2 = Make("Handle2", new Vector3(0.1f, 0f, 0f), scroll.transform).AddComponent<ScrollGrabbable>();
        (Handle1.counterpart, Handle2.counterpart) = (Handle2, Handle1);
        // Only Handle2 carries the joint, with a linear limit of 0.5 m.
        Handle2.gameObject.AddComponent<ConfigurableJoint>().linearLimit = new SoftJointLimit { limit = 0.5f };
        Instructions = Make("Instructions", Vector3.zero, scroll.transform);
        Instructions.AddComponent<MeshRenderer>().sharedMaterial = new Material();
        Instructions.AddComponent<FixedTextureScale>().texScale = new Vector2(1f, 1f);
        (scroll.scroll1, scroll.scroll2, scroll.instructions) = (Handle1.gameObject, Handle2.gameObject, Instructions);
    }
}
