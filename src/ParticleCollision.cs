using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ParticleCollision : MonoBehaviour {
    public int particleHealth = 300;

    public UnityEvent OnZero = new UnityEvent();

    private List<ParticleCollisionEvent> pces = new List<ParticleCollisionEvent>();

    /// <summary>
    /// Each collision event from FireStream's particle system costs one health. OnZero fires on
    /// every collision once health is at or below zero, not just the first time.
    /// </summary>
    private void OnParticleCollision(GameObject other)
    {
        // Get a list of collision events, then set up another variable to break it down
        int numPCEvents = FireStream.Inst.collPS.GetCollisionEvents(gameObject, pces);

        particleHealth -= numPCEvents;
        if(particleHealth <=0)
        {
            OnZero.Invoke();
        }
    }
}
