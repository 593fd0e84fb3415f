using UnityEngine;

/// <summary>
/// The fire stream between both hands. ParticleCollision reads the collision events of collPS
/// through Inst, the stream spawned last.
/// </summary>
public class FireStream : MonoBehaviour
{
    public static FireStream Inst { get; private set; }

    public ParticleSystem collPS;

    private void Awake()
    {
        Inst = this;
    }

    private void Start()
    {
        // Ends by itself after 3 s.
        Destroy(gameObject, 3);
    }
}
