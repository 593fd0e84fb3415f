using UnityEngine;

namespace BendingMoves.Actions {
  /// <summary>
  /// Instantiate projectile charge prefab on either right hand or left hand
  /// </summary>
  public class BMActionProjectileCharge : BMAction {
    public BMActionProjectileCharge() : base("ProjectileChargeAction") {
    }

    public override void Execute(BendingMove bendingMove, float score, string param, float chargeScore) {
      Transform target = BMRecognition.Inst.RHandTargeting;
      // Right hand unless the parameter is exactly "l".
      if(param == "l") {
        target = BMRecognition.Inst.LHandTargeting;
      }
      GameObject go = Object.Instantiate(PrefabsManager.Inst.fireballChargePrefab, target.position, target.rotation, target);
      // Parented to the hand so it follows it, and removed after 2 seconds.
      Object.Destroy(go, 2.0f);
    }
  }
}
