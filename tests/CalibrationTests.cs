/*
 * Covers calibration. Before it, the overlay shows and no adjusted templates exist. Calibrating
 * measures the T-posed body, builds one adjusted copy per template, hides the overlay, plays a
 * gong and lets recognition start. A recognition component with missing moves or references turns
 * itself off and then ignores the Return key.
 */
using BendingMoves;
using UnityEngine;
using Xunit;

public class CalibrationTests
{
    [Fact]
    public void ReturnMeasuresTheBodyAdjustsTemplatesAndStartsRecognition()
    {
        World.Load();
        Arena.Headset.Play(t => Arena.TPose);
        // Half a second of T-pose without calibrating builds nothing.
        Engine.Run(0.5f);
        Assert.Empty(Arena.Recognition.AdjustedBendingMoves);
        Assert.True(Arena.Overlay.activeSelf);

        Arena.Calibrate();

        BMRecognition r = Arena.Recognition;
        // The default T-pose gives 0.75 m arms and 0.25 m from head to arm level, so the scale
        // factor is 1.
        Assert.Equal(0.75f, r.PlayerProps.armLength, 3);
        Assert.Equal(0.25f, r.PlayerProps.headToArmLevelDist, 3);
        Assert.Equal(1f, r.PropAdjustments.armScaleFactor, 3);
        Assert.Equal(r.BendingMoves.Count, r.AdjustedBendingMoves.Count);
        Assert.Equal(5, r.BendingMoves.Count);
        Assert.False(Arena.Overlay.activeSelf);
        Assert.NotNull(World.Playing("gong_hit_1"));

        Arena.Headset.Play(Arena.Fireball);
        Engine.Run(0.5f);
        Assert.True(World.Logged("### Recognized: Fireball"));
    }

    [Fact]
    public void BothTriggersPastNineTenthsAlsoCalibrate()
    {
        World.Load();
        // A trigger at exactly 0.9 does not count, so the overlay stays up. The threshold is
        // strictly above nine tenths.
        OVRInput.Set(OVRInput.RawAxis1D.LHandTrigger, 0.95f);
        OVRInput.Set(OVRInput.RawAxis1D.RHandTrigger, 0.9f);
        Engine.Run(0.1f);
        Assert.True(Arena.Overlay.activeSelf);
        // At 0.91 both triggers pass and calibration runs.
        OVRInput.Set(OVRInput.RawAxis1D.RHandTrigger, 0.91f);
        Engine.Run(0.1f);
        OVRInput.Set(OVRInput.RawAxis1D.LHandTrigger, 0f);
        OVRInput.Set(OVRInput.RawAxis1D.RHandTrigger, 0f);
        Assert.False(Arena.Overlay.activeSelf);
    }

    [Fact]
    public void MissingMovesOrReferencesDisableRecognition()
    {
        // An empty resources folder leaves no templates, and the component deactivates.
        World.Load(() => Engine.Set(Arena.Recognition, ("bmResourcesFolder", "Nothing")));
        Assert.True(World.Logged("BMRecognition is not set up: no bending moves in list"));
        Assert.False(Arena.Recognition.gameObject.activeSelf);

        // A missing head reference deactivates the component in the same way.
        World.Load(() => Engine.Set(Arena.Recognition, ("headTransform", null)));
        Assert.True(World.Logged("please provide all required setup references"));
        Assert.False(Arena.Recognition.gameObject.activeSelf);
        // With the component inactive, pressing Return builds no adjusted templates.
        Input.SetKey(KeyCode.Return, true);
        Engine.Run(0.1f);
        Input.SetKey(KeyCode.Return, false);
        Assert.Empty(Arena.Recognition.AdjustedBendingMoves);
    }
}
