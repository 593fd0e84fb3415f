using UnityEngine;
using InteractableObjects;

/// <summary>
/// Walks on the ground toward the player's head. Any hit kills it, also one with no projectile
/// and no collider, as Player uses on death. SpawnScript and LevelController derive from it and
/// declare their own Start and Update.
/// </summary>
public class Golem : MonoBehaviour, IHittable
{
    /// <summary>
    /// Static, so LevelController's setGolemSpeed reaches every golem. 20 walks 1 m/s.
    /// </summary>
    public static int golemSpeed = 20;

    void Update()
    {
        Vector3 target = BendingMoves.BMRecognition.Inst.Head.position;
        target.y = transform.position.y;
        transform.position = Vector3.MoveTowards(transform.position, target, golemSpeed * 0.05f * Time.deltaTime);
    }

    public void setGolemSpeed(int speed)
    {
        golemSpeed = speed;
    }

    public bool Hit(Projectile p, Collider c)
    {
        Destroy(gameObject);
        return true;
    }
}
