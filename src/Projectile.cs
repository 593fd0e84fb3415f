/*
 * Handles impacts for a physics projectile, which destroys itself after ten seconds if nothing
 * else removes it. A collision is accepted when the struck object or a parent carries an IHittable
 * whose Hit returns true. An accepted collision hides the projectile, stops its particles and
 * physics, and plays an environment hit sound. It also spawns an impact effect turned toward
 * BMRecognition's Head and fades the projectile's own audio before removal two seconds later. An
 * accepted trigger hit destroys the projectile at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using InteractableObjects;
using Sounds;

public class Projectile : MonoBehaviour
{
    public Rigidbody Rigidbody { get; private set; }

    private void Awake()
    {
        Rigidbody = GetComponent<Rigidbody>();
        if (!Rigidbody)
        {
            Debug.LogWarning("Projectile does not have a Rigidbody, disabled!");
            gameObject.SetActive(false);
        }
    }
    private void Start()
    {
        Destroy(gameObject, 10);
    }

    private void OnCollisionEnter(Collision other)
    {
        IHittable hittable = other.gameObject.GetComponentInParent<IHittable>();
        // A refused hit leaves the projectile flying.
        if (hittable != null && hittable.Hit(this, other.collider))
        {
            //destroy method with hide and delete
            GetComponentInChildren<MeshRenderer>().enabled = false;
            GetComponentInChildren<Collider>().enabled = false;

            ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
            foreach (var ps in particleSystems)
            {
                // Emission is set to zero instead of destroying the systems, so live particles can
                // finish during the two seconds before removal.
                var em = ps.emission;
                em.rateOverTime = 0;
                em.burstCount = 0;
            }

            Rigidbody.isKinematic = true;

            Vector3 point = transform.position;
            GameObject enviroHitGO = Instantiate(PrefabsManager.Inst.enviroHitSoundPrefab, point, Quaternion.identity);
            Play3DSound sound = enviroHitGO.GetComponent<Play3DSound>();

            sound.Play();
            Destroy(enviroHitGO, sound.Source.clip.length + 1);

            Destroy(Instantiate(PrefabsManager.Inst.impactPrefab, other.GetContact(0).point, Quaternion.LookRotation(BendingMoves.BMRecognition.Inst.Head.position - transform.position)), 6);

            Destroy(gameObject, 2);

            StartCoroutine(FadeOut());

        }
    }

    private IEnumerator FadeOut()
    {
        AudioSource source = GetComponent<AudioSource>();
        while(source.volume > 0)
        {
            // Volume falls by 0.5 per second, so a full-volume source is silent after two seconds,
            // when the object is destroyed.
            source.volume = Mathf.MoveTowards(source.volume, 0, Time.deltaTime / 2);
            yield return null;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        IHittable hittable = other.gameObject.GetComponentInParent<IHittable>();
        if (hittable != null && hittable.Hit(this, other))
        {
            Destroy(gameObject);
        }
    }
}
