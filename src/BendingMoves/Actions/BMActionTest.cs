/*
 * Logs every Execute argument together with the move name, as a sample action.
 */
using UnityEngine;

namespace BendingMoves.Actions {
  /// <summary>
  /// Sample BMAction implementation
  /// </summary>
  public class BMActionTest : BMAction {
    public BMActionTest() : base("TestAction") {
    }

    public override void Execute(BendingMove bendingMove, float score, string param, float chargeScore) {
      Debug.Log($"ACTION for bending move {bendingMove.BMName}: {actionName}: {score}, {param}, {chargeScore}");
    }
  }
}
