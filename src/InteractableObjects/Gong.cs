/*
 * Plays a gong sound and pushes the gong body when its own collider is struck, or a plain
 * environment sound for any other collider; either sound object removes itself one second after
 * its clip ends.
 */
using Sounds;
using UnityEngine;

namespace InteractableObjects
{
    public class Gong : MonoBehaviour, IHittable
    {
        [SerializeField]
        private Collider gongCollider;

        public bool Hit(Projectile p, Collider c)
        {
            if (c == gongCollider)
            {
                GameObject s = Instantiate(PrefabsManager.Inst.gongSoundPrefab, p.transform.position, Quaternion.identity);
                Play3DSound sound = s.GetComponent<Play3DSound>();
                sound.Play();
                Destroy(s, sound.Source.clip.length + 1);

                // The impulse equals the projectile's velocity, applied where the projectile is.
                gongCollider.gameObject.GetComponent<Rigidbody>().AddForceAtPosition(p.Rigidbody.velocity, p.gameObject.transform.position, ForceMode.Impulse);
            }
            else
            {
                GameObject s = Instantiate(PrefabsManager.Inst.enviroHitSoundPrefab, p.transform.position, Quaternion.identity);
                Play3DSound sound = s.GetComponent<Play3DSound>();
                sound.Play();
                Destroy(s, sound.Source.clip.length + 1);
            }

            return true;
        }
    }
}
