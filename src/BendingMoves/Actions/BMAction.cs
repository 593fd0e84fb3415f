using UnityEngine;

namespace BendingMoves.Actions {
  /// <summary>
  /// Base for action types that are activated by specific frames during recording and preview execution
  /// </summary>
  public abstract class BMAction : ScriptableObject {
    [SerializeField] protected string actionName;
    public abstract void Execute(BendingMove bendingMove, float score, string param, float chargeScore);

    public string ActionName => actionName;

    /// <summary>
    /// Subclasses pass their fixed action name here.
    /// </summary>
    protected BMAction(string name) => actionName = name;
  }
}
