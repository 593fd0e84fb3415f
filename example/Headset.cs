// The headset, played by a script (host-side, standing in for the device): it moves the rig's head
// and hands along a path of poses given in the rig's own space, one pose a frame.
using System;
using UnityEngine;
using BendingMoves;

public class Headset : MonoBehaviour
{
    public Transform head, rhand, lhand;
    private Func<float, BMRecData> path = t => Arena.Idle;
    private float start;

    /// <summary>The first frame after the call shows path(0); the path gets the seconds since then.</summary>
    public void Play(Func<float, BMRecData> path)
    {
        this.path = path;
        start = Time.time + Time.deltaTime;
    }

    public void Play(Move move) => Play(move.At);

    private void Update() => Apply(path(Time.time - start));

    public void Apply(BMRecData pose)
    {
        head.localPosition = pose.headPos;
        head.localRotation = pose.headRot;
        rhand.localPosition = pose.rhandPos;
        rhand.localRotation = pose.rhandRot;
        lhand.localPosition = pose.lhandPos;
        lhand.localRotation = pose.lhandRot;
    }
}

/// <summary>A bending move as a player performs it: both hands go straight from one pose to another.</summary>
public class Move
{
    public readonly string Name;
    public readonly float Duration;
    private readonly Vector3 r0, r1, l0, l1;

    public Move(string name, float duration, Vector3 r0, Vector3 r1, Vector3 l0, Vector3 l1)
    {
        (Name, Duration, this.r0, this.r1, this.l0, this.l1) = (name, duration, r0, r1, l0, l1);
    }

    public BMRecData At(float t)
    {
        float k = Mathf.Clamp01(t / Duration);
        return Arena.Pose(Vector3.Lerp(r0, r1, k), Vector3.Lerp(l0, l1, k));
    }
}
