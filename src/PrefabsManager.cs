/*
 * Holds prefabs assigned in the Inspector and publishes this instance through the static Inst in
 * Awake, so scripts such as Projectile can reach them.
 */
using UnityEngine;

public class PrefabsManager : MonoBehaviour
{
    public static PrefabsManager Inst { get; private set; }

    public GameObject fireballPrefab;
    public GameObject fireballChargePrefab;
    public GameObject impactPrefab;
    public GameObject enviroHitSoundPrefab;
    public GameObject gongSoundPrefab;
    public GameObject fireStreamPrefab;
    public GameObject fireStreamChargePrefab;

    void Awake()
    {
        Inst = this;
    }
}
