// Stand-in for the Oculus headset SDK (not Oculus's code): trigger input and grabbing, as far as the
// game's scripts use them. The host (the example's headset) sets the trigger values and closes hands.
using System.Collections.Generic;
using UnityEngine;

public static class OVRInput
{
    public enum RawAxis1D
    {
        LHandTrigger,
        RHandTrigger,
    }

    private static readonly Dictionary<RawAxis1D, float> axes = new Dictionary<RawAxis1D, float>();

    public static float Get(RawAxis1D rawAxis) => axes.TryGetValue(rawAxis, out float v) ? v : 0f;

    /// <summary>Host-side: the trigger value the headset reports.</summary>
    public static void Set(RawAxis1D rawAxis, float value) => axes[rawAxis] = value;
}

public class OVRGrabbable : MonoBehaviour
{
    public OVRGrabber grabbedBy { get; private set; }
    public bool isGrabbed => grabbedBy != null;

    public virtual void GrabBegin(OVRGrabber hand, Collider grabPoint) => grabbedBy = hand;

    public virtual void GrabEnd(Vector3 linearVelocity, Vector3 angularVelocity) => grabbedBy = null;
}

/// <summary>A hand; what it holds keeps its offset to the hand.</summary>
public class OVRGrabber : MonoBehaviour
{
    private OVRGrabbable held;
    private Vector3 offset;

    /// <summary>Host-side: the headset closes this hand on a grabbable.</summary>
    public void Grab(OVRGrabbable grabbable)
    {
        held = grabbable;
        offset = grabbable.transform.position - transform.position;
        grabbable.GrabBegin(this, grabbable.GetComponent<Collider>());
    }

    public void ForceRelease(OVRGrabbable grabbable)
    {
        if (held != grabbable) return;
        held = null;
        grabbable.GrabEnd(Vector3.zero, Vector3.zero);
    }

    private void Update()
    {
        if (held) held.transform.position = transform.position + offset;
    }
}

namespace OculusSampleFramework
{
    public abstract class Interactable : MonoBehaviour
    {
    }

    public abstract class InteractableTool : MonoBehaviour
    {
    }
}
