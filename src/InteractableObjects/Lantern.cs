/*
 * Accepts hits without any effect and returns false.
 */
using UnityEngine;

namespace InteractableObjects
{
    public class Lantern : MonoBehaviour, IHittable
    {
        public bool Hit(Projectile p, Collider c)
        {
            return false;
        }
    }
}
