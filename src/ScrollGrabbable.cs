/*
 * Grab handle for one end of a paired scroll. Grabbing it records the hand, plays a grab sound and
 * makes the counterpart's hand release the counterpart; releasing it clears the hand.
 */
using UnityEngine;

public class ScrollGrabbable : OVRGrabbable
{
    public ScrollGrabbable counterpart;
    public OVRGrabber hand = null;
    public override void GrabBegin(OVRGrabber hand, Collider grabPoint)
    {
        base.GrabBegin(hand, grabPoint);
        this.hand = hand;
        Sounds.SoundManager.Play("scroll_grab", new Sounds.SoundOptions { mixerGroupName = "Scrolls" });
        if(counterpart.hand)
            counterpart.hand.ForceRelease(counterpart);
    }

    public override void GrabEnd(Vector3 linearVelocity, Vector3 angularVelocity)
    {
        base.GrabEnd(linearVelocity, angularVelocity);
        hand = null;
    }
}
