/*
 * Checks pose normalisation and comparison. Turned yaws a pose about the origin and shifts it.
 * After NormalizeSeperate, that copy scores 1 against the original, while a pose from another move
 * scores at most 0.95.
 */
using System.Collections.Generic;
using BendingMoves;
using UnityEngine;
using Xunit;

public class RecognitionTests
{
    private static BMRecData Turned(BMRecData p, float yaw, Vector3 offset)
    {
        // The yaw turns both positions and rotations, but the offset applies only to positions, so
        // the pose keeps its shape.
        Quaternion q = Quaternion.Euler(0f, yaw, 0f);
        return new BMRecData
        {
            headPos = q * p.headPos + offset, headRot = q * p.headRot,
            rhandPos = q * p.rhandPos + offset, rhandRot = q * p.rhandRot,
            lhandPos = q * p.lhandPos + offset, lhandRot = q * p.lhandRot
        };
    }

    [Fact]
    public void NormalisedPosesCompareByShapeNotPlaceOrYaw()
    {
        BMRecData pose = Arena.Fireball.At(0.2f);
        var list = new List<BMRecData> { pose, Turned(pose, 70f, new Vector3(3f, 0f, -2f)), Arena.Ward.At(0f) };
        BMRecData.NormalizeSeperate(ref list);
        var weights = new BendingMove.BMWeights();

        Assert.Equal(1f, BMRecData.Compare(list[0], list[0], weights), 4);
        Assert.Equal(1f, BMRecData.Compare(list[0], list[1], weights), 3);
        Assert.InRange(BMRecData.Compare(list[0], list[2], weights), 0f, 0.95f);
        // The list overload scores whole sequences, and identical lists score 1.
        Assert.Equal(1f, BMRecData.Compare(list, new List<BMRecData>(list), 3, weights), 4);

        // A weight edited in the inspector counts at once: equal poses still score 1.
        Engine.Set(weights, ("head", 0f));
        Assert.Equal(1f, BMRecData.Compare(list[0], list[0], weights), 4);
    }
}
