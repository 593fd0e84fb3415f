/*
 * Pushes nearby physics objects away from the projectile's position whenever it hits.
 */
using UnityEngine;

namespace InteractableObjects
{
    public class DefaultHittable : MonoBehaviour, IHittable
    {
        private float radius = 5f;
        private float power = 325f;

        public bool Hit(Projectile p, Collider c)
        {
            var explosionPos = p.transform.position;
            Collider[] colliders = Physics.OverlapSphere(explosionPos, radius);
            foreach (Collider col in colliders)
            {
                // Only a Rigidbody on the collider's own GameObject is pushed; one with several
                // colliders in range is pushed once per collider.
                Rigidbody rb = col.GetComponent<Rigidbody>();
                if (rb != null)
                    rb.AddExplosionForce(power, explosionPos, radius, 2.5f);
            }

            return true;
        }
    }
}
