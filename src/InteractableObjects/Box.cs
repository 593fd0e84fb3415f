/*
 * Breakable box: a hit disables its initial colliders, plays a sound and replaces the solid model
 * with the broken pieces. A coroutine waits forty seconds, hides each Rigidbody piece in turn and
 * then destroys the whole box.
 */
using Sounds;
using System.Collections;
using UnityEngine;

namespace InteractableObjects
{
    [RequireComponent(typeof(Play3DSound))]
    public class Box : MonoBehaviour, IHittable
    {
        public GameObject solid;
        public GameObject broken;
        public GameObject initCollider;
        private Play3DSound sound;

        void Start()
        {
            broken.SetActive(false);
            sound = GetComponent<Play3DSound>();
        }

        public bool Hit(Projectile p, Collider c)
        {
            // All colliders on initCollider are turned off so the intact shape no longer collides
            // with the loose pieces.
            Collider[] colliders = initCollider.GetComponents<Collider>();
            foreach (Collider collider in colliders)
            {
                collider.enabled = false;
            }

            sound.Play();
            solid.SetActive(false);
            broken.SetActive(true);
            StartCoroutine(DespawnParts());


            return true;
        }

        private IEnumerator DespawnParts()
        {
            yield return new WaitForSeconds(40);

            // Only children carrying a Rigidbody are hidden one at a time; Destroy removes the
            // rest with the box.
            var fxs = broken.GetComponentsInChildren<Rigidbody>();

            foreach (var fx in fxs)
            {
                fx.gameObject.SetActive(false);
                yield return new WaitForSeconds(0.05f);
            }

            Destroy(this.gameObject);
        }

        public void ParticleDestruction()
        {
            // Hit does not read its arguments, so null is passed.
            this.Hit(null, null);
        }
    }
}
