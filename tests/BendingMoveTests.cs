/*
 * Drives bending-move recognition from end to end in the shared Arena scene. A template motion is
 * played into the headset and the engine is run for a span, then the tests read the log, the
 * recognition cache and the success and fail events. Pitched and Longer reshape recorded poses,
 * and they can be combined to check that pitch normalisation turns the arms about the player's own
 * shoulders. Most tests begin with World.Calibrated or World.Load. The last two tests instead call
 * score ranges, action lookup and body-proportion comparison directly.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using BendingMoves;
using BendingMoves.Actions;
using UnityEngine;
using Xunit;

public class BendingMoveTests
{
    /// <summary>
    /// Finds a loaded template by asset name. If nothing matches, Find yields null, so the
    /// Assert.Same checks against it fail instead of throwing.
    /// </summary>
    private static BendingMove Asset(string name) => Arena.Recognition.BendingMoves.Find(b => b.name == name);

    /// <summary>The move with both arms turned about the shoulders by pitch (negative: up).</summary>
    private static BMRecData Pitched(BMRecData p, float pitch)
    {
        Quaternion q = Quaternion.Euler(pitch, 0f, 0f);
        // The shoulder pivots sit 0.2 m to each side at 1.45 m height. Each hand is rotated about
        // its own side's pivot, and both hand rotations are overwritten with q itself rather than
        // combined with the recorded rotations.
        Vector3 r = new Vector3(0.2f, 1.45f, 0f), l = new Vector3(-0.2f, 1.45f, 0f);
        (p.rhandPos, p.lhandPos, p.rhandRot, p.lhandRot) = (r + q * (p.rhandPos - r), l + q * (p.lhandPos - l), q, q);
        return p;
    }

    /// <summary>The pose on a body whose arms hang 0.15 m lower and reach 1.3 times as far.</summary>
    private static BMRecData Longer(BMRecData p)
    {
        // Each hand is first lowered 0.15 m, then its offset from c is scaled by 1.3. For example,
        // a hand at (0.75, 1.45, 0) becomes (0.75, 1.3, 0) and then (0.975, 1.3, 0), which is the
        // 1.3 arm scale the calibration below expects.
        Vector3 c = new Vector3(0f, 1.3f, 0f), down = new Vector3(0f, 0.15f, 0f);
        (p.rhandPos, p.lhandPos) = (c + (p.rhandPos - down - c) * 1.3f, c + (p.lhandPos - down - c) * 1.3f);
        return p;
    }

    [Fact]
    public void PerformedMoveRunsItsActionsAndSucceeds()
    {
        World.Calibrated();
        var succeeded = new List<BendingMove>();
        Arena.Recognition.OnBMSuccess.AddListener(succeeded.Add);
        Arena.Headset.Play(Arena.Ward);
        // After 0.15 s the move is already recognised, but the log has no line for action b yet,
        // so the actions come after recognition, one by one.
        Engine.Run(0.15f);
        Assert.True(World.Logged("### Recognized: Ward"));
        Assert.True(World.Logged("TestAction") && !World.Logged(", b, "));
        // Running on to 0.55 s in total lets the remaining actions and the execution finish.
        Engine.Run(0.4f);

        // Each action line holds a score, the action's parameter and a trailing 0. Group 1
        // captures the score and group 2 the parameter.
        var actions = Regex.Matches(World.Log.ToString(), @"ACTION for bending move Ward: TestAction: ([\d.]+), (\w), 0").ToList();
        Assert.Equal(new[] { "a", "b", "c" }, actions.Select(m => m.Groups[2].Value));
        // InvariantCulture keeps the parsing of the logged decimal point independent of the
        // machine's locale.
        Assert.All(actions, m => Assert.InRange(float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), 0.9f, 1f));
        Assert.True(World.Logged("execution success"));
        // After success the cache still points at the Ward template, and OnBMSuccess has fired
        // exactly once with it.
        Assert.Same(Asset("Ward"), Arena.Recognition.Cache.bm);
        Assert.Equal(new[] { Asset("Ward") }, succeeded);
    }

    [Fact]
    public void LeavingThePathAbortsAndUnknownMotionStartsNothing()
    {
        World.Calibrated();
        var failed = new List<BendingMove>();
        Arena.Recognition.OnBMFail.AddListener(failed.Add);
        // The fireball path is followed for 0.15 s, which is enough to be recognised, and then a
        // T-pose is held, so the execution score falls below its range.
        Arena.Headset.Play(t => t < 0.15f ? Arena.Fireball.At(t) : Arena.TPose);
        Engine.Run(1f);
        Assert.True(World.Logged("### Recognized: Fireball"));
        Assert.True(World.Logged("Score is too low, abort"));
        Assert.True(World.Logged("execution failed"));
        Assert.Equal(new[] { Asset("Fireball") }, failed);
        // A failed execution leaves the cache empty.
        Assert.Null(Arena.Recognition.Cache.bm);

        World.Calibrated();
        // The two hands move vertically in opposite directions, a motion that matches no template,
        // so nothing may be recognised.
        Arena.Headset.Play(t => Arena.Pose(new Vector3(0.5f, 1.2f + t, -0.3f), new Vector3(-0.6f, 1.8f - t, 0.1f)));
        Engine.Run(1f);
        Assert.False(World.Logged("Recognized"));
    }

    [Fact]
    public void FollowUpCountsOnlyWithinItsTimeframeAfterItsCondition()
    {
        World.Calibrated();
        // Form3_intro_l on its own, without Form3_intro_r before it, is not recognised.
        Arena.Headset.Play(Arena.IntroL);
        Engine.Run(1f);
        Assert.False(World.Logged("Recognized"));

        Arena.Headset.Play(Arena.IntroR);
        Engine.Run(1f);
        Assert.Same(Asset("Form3_intro_r"), Arena.Recognition.Cache.bm);
        // The time since Form3_intro_r was cached is the value that the follow-up's charge
        // argument is checked against below.
        float waited = Time.time - Arena.Recognition.Cache.timestamp;
        Arena.Headset.Play(Arena.IntroL);
        Engine.Run(0.3f);
        Assert.True(World.Logged("### Recognized followup: Form3_intro_l"));
        Assert.True(World.Logged("Combined similarity"));
        // The third captured field is the charge argument given to the follow-up's action.
        Match action = Regex.Match(World.Log.ToString(), @"Form3_intro_l: TestAction: [\d.]+, l, ([\d.]+)");
        float charge = float.Parse(action.Groups[1].Value, CultureInfo.InvariantCulture);
        // Recognised about ten samples into the follow-up.
        Assert.InRange(charge * 2f, waited + 0.05f, waited + 0.15f);

        World.Calibrated();
        Arena.Headset.Play(Arena.IntroR);
        // After 3 s the cached intro no longer counts, so IntroL is never reported as a follow-up.
        Engine.Run(3f);
        Arena.Headset.Play(Arena.IntroL);
        Engine.Run(1f);
        Assert.False(World.Logged("followup"));
    }

    [Fact]
    public void ArmPitchIsNormalisedAwayForMovesThatAskForIt()
    {
        World.Calibrated();
        // Ward performed with both arms pitched 35° upward still scores well enough to be
        // recognised and to execute.
        Arena.Headset.Play(t => Pitched(Arena.Ward.At(t), -35f));
        Engine.Run(0.8f);
        Assert.True(World.Logged("### Recognized: Ward"));
        Assert.True(World.Logged("execution success"));

        // A body unlike the default: its shoulders are the adjusted anchors.
        World.Load();
        // Calibrating on a stretched T-pose gives the player arms 1.3 times as long as the
        // default.
        Arena.Calibrate(Longer(Arena.TPose));
        Assert.Equal(1.3f, Arena.Recognition.PropAdjustments.armScaleFactor, 3);
        // Pitched runs first, about the default shoulders, and Longer then moves the whole pitched
        // pose onto the longer body.
        Arena.Headset.Play(t => Longer(Pitched(Arena.Ward.At(t), -35f)));
        Engine.Run(0.8f);
        // Recognition and execution both turn the arms about the player's own shoulders.
        foreach (string score in new[] { @"Recognized: Ward</b>, with: ([\d.]+)", @"-> Result: ([\d.]+)" })
            Assert.InRange(float.Parse(Regex.Match(World.Log.ToString(), score).Groups[1].Value, CultureInfo.InvariantCulture), 0.98f, 1f);
    }

    [Fact]
    public void TutorialSpheresTraceTheTemplateAndShrinkAway()
    {
        // The callback given to World.Load sets the recognition component's
        // tutorialSpheresActivated field by name before the test proceeds.
        World.Load(() => Engine.Set(Arena.Recognition, ("tutorialSpheresActivated", true)));
        Arena.Calibrate();
        Arena.Headset.Play(Arena.Fireball);
        Engine.Run(0.3f);
        BMSphere[] spheres = Arena.Recognition.GetComponentsInChildren<BMSphere>();
        // At 0.3 s into the fireball there are at least 20 small spheres, and one of them lies
        // within 0.1 m of the right hand. One second later none remain.
        Assert.True(spheres.Length >= 20);
        Assert.All(spheres, s => Assert.InRange(s.transform.localScale.x, 0.001f, 0.05f));
        Assert.Contains(spheres, s => Vector3.Distance(s.transform.position, Arena.Headset.rhand.position) < 0.1f);
        Engine.Run(1f);
        Assert.Empty(Arena.Recognition.GetComponentsInChildren<BMSphere>());
    }

    [Fact]
    public void ScoreRangeAndActionLookup()
    {
        var range = new BendingMove.BMScoreRange { min = 0.8f, max = 1f };
        // Percentage maps min to 0 and max to 1 linearly: (0.9 - 0.8) / (1 - 0.8) = 0.5.
        Assert.Equal(0.5f, range.Percentage(0.9f), 4);
        // A score below min gives 0, not the -1.5 that the straight formula would produce.
        Assert.Equal(0f, range.Percentage(0.5f));
        Assert.True(range.Inside(0.8f) && range.Inside(1f));
        Assert.False(range.Inside(0.79f));

        World.Load();
        BendingMove fireball = Asset("Fireball");
        // GetAction uses an integer key. Key 35 holds the projectile shot with parameter "r",
        // while key 34 holds nothing and also sets the out parameter to null.
        Assert.IsType<BMActionProjectileShot>(fireball.GetAction(35, out string param));
        Assert.Equal("r", param);
        Assert.Null(fireball.GetAction(34, out param));
        Assert.Null(param);
    }

    [Fact]
    public void BodyPropsCompareGivesHeightArmLevelAndArmScale()
    {
        var from = new BodyProps { headHeight = 1.7f, headToArmLevelDist = 0.25f, armLength = 0.75f };
        var to = new BodyProps { headHeight = 1.8f, headToArmLevelDist = 0.3f, armLength = 1.5f };
        // The deltas are to minus from: 1.8 - 1.7 = 0.1 and 0.3 - 0.25 = 0.05. The arm factor is
        // the ratio 1.5 / 0.75 = 2.
        BodyPropAdjustments a = BodyProps.Compare(from, to);
        Assert.Equal(0.1f, a.headHeightDelta, 4);
        Assert.Equal(0.05f, a.headToArmLevelDistDelta, 4);
        Assert.Equal(2f, a.armScaleFactor, 4);
    }
}
