/*
 * Spawns a projectile at one targeting hand and launches it forward with a fixed impulse.
 */
using UnityEngine;

namespace BendingMoves.Actions {
  /// <summary>
  /// Instantiate projectile prefab on either right hand or left hand
  /// </summary>
  public class BMActionProjectileShot : BMAction {
    public BMActionProjectileShot() : base("ProjectileShotAction") {
    }

    public override void Execute(BendingMove bendingMove, float score, string param, float chargeScore) {
      Transform target = BMRecognition.Inst.RHandTargeting;
      // Only the exact string "l" picks the left hand; any other value, including null, keeps the
      // right hand.
      if(param == "l") {
        target = BMRecognition.Inst.LHandTargeting;
      }
      // The prefab must carry a Projectile component, because its Rigidbody is used on the next
      // line.
      Projectile projectile = Object.Instantiate(PrefabsManager.Inst.fireballPrefab, target.position, target.rotation).GetComponent<Projectile>();
      // ForceMode.Impulse applies the 220 units in one step, along the hand's current forward
      // direction.
      projectile.Rigidbody.AddForce(target.forward * 220f, ForceMode.Impulse);
    }
  }
}
