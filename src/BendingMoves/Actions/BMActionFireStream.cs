/*
 * Spawns the fire stream effect at the midpoint between the two targeting hand transforms, facing
 * halfway between their orientations.
 */
using UnityEngine;

namespace BendingMoves.Actions {
  /// <summary>
  /// Instantiate fire stream prefab between both hands
  /// </summary>
  public class BMActionFireStream : BMAction {
    public BMActionFireStream() : base("FireStreamAction") {
    }

    public override void Execute(BendingMove bendingMove, float score, string param, float chargeScore) {
      Vector3 pos = Vector3.Lerp(BMRecognition.Inst.RHandTargeting.position, BMRecognition.Inst.LHandTargeting.position, 0.5f);
      Quaternion rot = Quaternion.Lerp(BMRecognition.Inst.RHandTargeting.rotation, BMRecognition.Inst.LHandTargeting.rotation, 0.5f);
      // Not parented, so the stream stays where it spawned when the hands move.
      Object.Instantiate(PrefabsManager.Inst.fireStreamPrefab, pos, rot);
    }
  }
}
