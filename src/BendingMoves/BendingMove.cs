/*
 * Stores one recorded bending move as an asset: its per-frame head and hand samples, a recognition
 * threshold, a score range, optional arm x-rotation normalization with anchors, per-body-part
 * weights, an optional preceding move with a timeframe, and actions tied to frame indices. The
 * action points are indexed into a dictionary on enable and on Init, so GetAction can look up the
 * action for each executed frame. AdjustedBendingMove pairs a move with copies of its frames and
 * anchors rescaled to the player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BendingMoves.Actions;

namespace BendingMoves {
  public class BendingMove : ScriptableObject {
    #region Struct
    [Serializable]
    public struct BMScoreRange {
      [Range(0f, 1f)]
      public float min;
      [Range(0f, 1f)]
      public float max;

      /// <summary>
      /// InverseLerp clamps to 0..1. For example, with min 0.6 and max 0.9, a value of 0.75 gives
      /// 0.5, and anything below 0.6 gives 0.
      /// </summary>
      public float Percentage(float val) {
        return Mathf.InverseLerp(min, max, val);
      }

      /// <summary>
      /// Both bounds are inclusive.
      /// </summary>
      public bool Inside(float val) {
        return val >= min && val <= max;
      }
    }

    [Serializable]
    public class BMWeights {
      [SerializeField] private float head = 1f;
      [SerializeField] private float rhand = 1f;
      [SerializeField] private float lhand = 1f;
      /// <summary>
      /// Total of the three weights as the constructors set it; Sum adds the weights themselves, so
      /// an edit in the inspector counts.
      /// </summary>
      [SerializeField, HideInInspector] private float sum = 3f;

      public float Head => head;
      public float RHand => rhand;
      public float LHand => lhand;
      public float Sum => head + rhand + lhand;

      public BMWeights() {
        head = 1f;
        rhand = 1f;
        lhand = 1f;
        sum = 3f;
      }

      /// <summary>
      /// Copies the three weights, so the new object does not share state with the source instance.
      /// </summary>
      public BMWeights(BMWeights weights) {
        head = weights.head;
        rhand = weights.rhand;
        lhand = weights.lhand;
        sum = weights.sum;
      }

      public BMWeights(float head, float rhand, float lhand) {
        this.head = head;
        this.rhand = rhand;
        this.lhand = lhand;
        sum = head + rhand + lhand;
      }
    }

    [Serializable]
    public struct BMActionPoint {
      /// <summary>
      /// The index of the recorded frame at which the action fires during execution.
      /// </summary>
      public uint recDataIndex;
      public BMAction action;
      public string param;
    }
    #endregion

    #region Fields
    [SerializeField] private string bmName;
    [SerializeField] private List<BMRecData> recData = new List<BMRecData>();
    [Range(0f, 1f)]
    [SerializeField] private float recognitionThreshold;
    [SerializeField] private BMScoreRange scoreRange;
    [SerializeField] private bool armsXRotNormalization;
    [SerializeField] private Vector3 armXRotationAnchorR;
    [SerializeField] private Vector3 armXRotationAnchorL;
    [SerializeField] private BMWeights weights;
    [SerializeField] private BendingMove bmCondition;
    [SerializeField] [Min(0f)] private float bmConditionTimeframe;
    [SerializeField] private List<BMActionPoint> actionPoints = new List<BMActionPoint>();

    /// <summary>
    /// Not serialized, so it is rebuilt from actionPoints whenever the asset is enabled or
    /// initialized.
    /// </summary>
    private Dictionary<uint, BMActionPoint> actions = new Dictionary<uint, BMActionPoint>();
    #endregion

    #region Properties
    public string BMName => bmName;
    public List<BMRecData> RecData => recData;
    public float RecognitionThreshold => recognitionThreshold;
    public BMScoreRange ScoreRange => scoreRange;
    public bool ArmsXRotNormalization => armsXRotNormalization;
    public Vector3 ArmXRotationAnchorR => armXRotationAnchorR;
    public Vector3 ArmXRotationAnchorL => armXRotationAnchorL;
    public BMWeights Weights => weights;
    public BendingMove BMCondition => bmCondition;
    public float BMConditionTimeframe => bmConditionTimeframe;
    public List<BMActionPoint> ActionPoints => actionPoints;
    #endregion

    private void OnEnable() {
      InitActionsDict();
    }

    /// <summary>
    /// The frame and action point lists are stored by reference, while the weights are copied.
    /// Returns the same asset so creation and setup can be chained.
    /// </summary>
    public BendingMove Init(string name, List<BMRecData> recData, float recognitionThreshold, BMScoreRange scoreRange,
      bool armsXRotNorm, Vector3 armXRotationAnchorR, Vector3 armXRotationAnchorL, BMWeights weights, BendingMove bmCondition,
      float bmConditionTimeframe, List<BMActionPoint> actionPoints)
    {
      this.bmName = name;
      this.recData = recData;
      this.recognitionThreshold = recognitionThreshold;
      this.scoreRange = scoreRange;
      this.armsXRotNormalization = armsXRotNorm;
      this.armXRotationAnchorR = armXRotationAnchorR;
      this.armXRotationAnchorL = armXRotationAnchorL;
      this.weights = new BMWeights(weights);
      this.bmCondition = bmCondition;
      this.bmConditionTimeframe = bmConditionTimeframe;
      this.actionPoints = actionPoints;
      InitActionsDict();
      return this;
    }

    /// <summary>
    /// Returns null and sets param to null when no action point uses that index.
    /// </summary>
    public BMAction GetAction(uint recDataIndex, out string param) {
      param = null;
      if(actions.TryGetValue(recDataIndex, out BMActionPoint actionPoint)) {
        param = actionPoint.param;
        return actionPoint.action;
      }
      return null;
    }

    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so two action points must not share a
    /// recDataIndex.
    /// </summary>
    private void InitActionsDict() {
      actions.Clear();
      foreach(BMActionPoint item in actionPoints) {
        actions.Add(item.recDataIndex, item);
      }
    }
  }

  [Serializable]
  public class AdjustedBendingMove {
    [SerializeField] private BendingMove bendingMove;
    [SerializeField] private List<BMRecData> adjustedRecData;
    [SerializeField] private Vector3 adjustedArmXRotationAnchorR;
    [SerializeField] private Vector3 adjustedArmXRotationAnchorL;
    public BendingMove BendingMove => bendingMove;
    public List<BMRecData> AdjustedRecData => adjustedRecData;
    public Vector3 AdjustedArmXRotationAnchorR => adjustedArmXRotationAnchorR;
    public Vector3 AdjustedArmXRotationAnchorL => adjustedArmXRotationAnchorL;

    /// <summary>
    /// The frame list is copied, so the caller can clear and reuse its own list afterwards.
    /// </summary>
    public AdjustedBendingMove(BendingMove bm, List<BMRecData> adjustedRecData, Vector3 adjustedArmXRotationAnchorR, Vector3 adjustedArmXRotationAnchorL) {
      this.bendingMove = bm;
      this.adjustedRecData = new List<BMRecData>(adjustedRecData);
      this.adjustedArmXRotationAnchorR = adjustedArmXRotationAnchorR;
      this.adjustedArmXRotationAnchorL = adjustedArmXRotationAnchorL;
    }
  }
}
