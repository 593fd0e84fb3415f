/*
 * Tests the scroll. Grabbing handle 2 with one hand leaves handle 1 unheld, and pulling the
 * handles apart stretches the instructions between them. Sources counts the AudioSource components
 * on the sound object whose clip has the given name, and the tests compare these counts after each
 * step.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ScrollTests
{
    private static int Sources(string sound) => Arena.Sounds.gameObject.GetComponents<AudioSource>().Count(s => s.clip.name == sound);

    [Fact]
    public void GrabbingAHandleTakesItFromTheOtherHand()
    {
        World.Calibrated();
        OVRGrabber left = Arena.Headset.lhand.GetComponent<OVRGrabber>(), right = Arena.Headset.rhand.GetComponent<OVRGrabber>();
        // The left grab holds handle 1 and adds one scroll_grab source.
        left.Grab(Arena.Handle1);
        Assert.Same(left, Arena.Handle1.hand);
        Assert.Equal(1, Sources("scroll_grab"));

        // The right hand's grab of handle 2 leaves handle 1 with no hand and not grabbed, and adds
        // a second grab source.
        right.Grab(Arena.Handle2);
        Assert.Same(right, Arena.Handle2.hand);
        Assert.Null(Arena.Handle1.hand);
        Assert.False(Arena.Handle1.isGrabbed);
        Assert.Equal(2, Sources("scroll_grab"));
    }

    [Fact]
    public void PullingTheHandlesApartStretchesTheInstructionsBetweenThem()
    {
        World.Calibrated();
        Vector3 start = Arena.Handle2.transform.position;
        // The right hand pulls handle 2 away from handle 1 by 0.4 m, then brings it back.
        Arena.Headset.Play(t => Arena.Pose(start + Vector3.right * 0.4f * Mathf.Clamp01(t < 1f ? t : 2f - t), Arena.Idle.lhandPos));
        // A single short step moves the right hand onto handle 2 before it grabs.
        Engine.Run(0.01f);
        Arena.Headset.rhand.GetComponent<OVRGrabber>().Grab(Arena.Handle2);
        Engine.Run(0.3f);
        Assert.Equal(1, Sources("scroll_open"));
        Engine.Run(0.8f);

        // The handles end 0.45 m to 0.5 m apart. For example, at 0.47 m the z scale and texture x
        // scale are 0.485, the local x is 0.235 and the texture offset is -0.5 × 0.485 + 0.33 =
        // 0.0875.
        float dist = Vector3.Distance(Arena.Handle1.transform.position, Arena.Handle2.transform.position);
        Transform instructions = Arena.Instructions.transform;
        Assert.InRange(dist, 0.45f, 0.5f);
        Assert.Equal(dist + 0.015f, instructions.localScale.z, 4);
        Assert.Equal(dist / 2f, instructions.localPosition.x, 4);
        Assert.Equal(0.03f, instructions.localPosition.z, 4);
        Material m = Arena.Instructions.GetComponent<Renderer>().sharedMaterial;
        Assert.Equal(dist + 0.015f, m.mainTextureScale.x, 4);
        Assert.Equal(1f, m.mainTextureScale.y, 4);
        Assert.Equal(-0.5f * (dist + 0.015f) + 0.33f, m.mainTextureOffset.x, 4);
        Assert.Equal(1, Sources("scroll_open"));

        // As the hand carries the handle back, a second scroll_open source appears, and no third
        // one appears over the next 0.5 s.
        Engine.Run(0.4f);
        Assert.Equal(2, Sources("scroll_open"));
        Engine.Run(0.5f);
        Assert.Equal(2, Sources("scroll_open"));
    }
}
