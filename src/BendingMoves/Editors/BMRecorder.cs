using UnityEngine;

namespace BendingMoves.Editors {
  /// <summary>
  /// Placed on 1) HMD, 2) right-hand, 3) left-hand and periodically records BMRecData during BendingMove recording (see BMRecorderEditor)
  /// </summary>
  public class BMRecorder : MonoBehaviour {
  }
}
