/*
 * Lights the bowl when hit: Burning turns true, both sounds play and the fire particle object is
 * shown.
 */
using UnityEngine;
using Sounds;

namespace InteractableObjects
{
    public class FireBowl : MonoBehaviour, IHittable
    {
        public bool Burning { get; private set; } = false;

        [SerializeField]
        private ParticleSystem ps;
        [SerializeField]
        private Play3DSound burnSound;
        [SerializeField]
        private Play3DSound lightUpSound;


        // Start is called before the first frame update
        void Start()
        {
            // The particle object stays hidden until the first hit.
            ps.gameObject.SetActive(false);
        }

        public bool Hit(Projectile p, Collider c)
        {
            Burning = true;
            lightUpSound.Play();
            burnSound.Play();
            ps.gameObject.SetActive(true);

            // Unlike the breakable objects, a hit here returns false.
            return false;
        }

        public void ParticleDestruction()
        {
            // Hit does not use its arguments, so null is passed.
            this.Hit(null, null);
        }
    }
}
