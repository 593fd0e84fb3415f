using UnityEngine;

namespace InteractableObjects
{
    /// <summary>
    /// Something a projectile can hit. Returns whether the hit is accepted; only then does the
    /// projectile run its impact effects. ParticleDestruction callers pass null for both arguments.
    /// </summary>
    public interface IHittable
    {
        bool Hit(Projectile p, Collider c);
    }
}
