/*
 * Drives recognition of bending moves in a scene as a MonoBehaviour singleton. At start it loads
 * the BendingMove assets from Resources and waits for the player to trigger a body measurement. It
 * then rescales each move's recorded hand frames to that body as AdjustedBendingMove entries.
 * RecognizeRoutine samples head and hand poses into a sliding window and scores it against every
 * eligible move; the best match above its threshold starts ExecutionRoutine, which keeps sampling,
 * fires the move's actions frame by frame and tracks an average score. Matching pauses while
 * execRoutine is set, and the last successful move is cached so that follow-up moves can require
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using BendingMoves.Actions;

namespace BendingMoves {
  /// <summary>
  /// Handles all BendingMove logic in a scene (no .dll/.lib files required):
  /// - Collection of all BendingMoves
  /// - Recognition per BendingMove
  /// - Execution of real-time results
  /// </summary>
  public class BMRecognition : MonoBehaviour {
    /// <summary>
    /// Assigned only when Awake finds moves and the setup references; otherwise it stays unset and
    /// the object is deactivated.
    /// </summary>
    public static BMRecognition Inst { get; private set; }

    #region Struct
    /// <summary>
    /// The last successfully executed move, with its final score and the time of success.
    /// Recognition checks conditional follow-ups against it.
    /// </summary>
    [System.Serializable]
    public struct BMCache {
      public BendingMove bm;
      public float score;
      public float timestamp;
    }
    #endregion

    #region Fields
    [Header("Setup")]
    [SerializeField] [Tooltip("The resources subfolder path where all bending moves are located")]
    private string bmResourcesFolder = BMOptions.DEFAULT_BENDING_MOVES_RESOURCES_FOLDER;
    [SerializeField] private Transform headTransform;
    [SerializeField] private Transform rhandTransform;
    [SerializeField] private Transform lhandTransform;
    [SerializeField] private Transform rhandTargetingTransform;
    [SerializeField] private Transform lhandTargetingTransform;
    [SerializeField] private BodyPropsAsset defaultBodyProps;
    [SerializeField] private GameObject bodyMeasurementOverlay;
    [SerializeField] private GameObject bmSphere;
    /// <summary>
    /// Window size in samples. It is also the number of template frames matched before execution
    /// begins.
    /// </summary>
    [SerializeField] [Min(1)] [Tooltip("Number of BMRecData elements to compare")]
    private ushort recognitionLength = 10;

    [Header("Runtime")]
    [SerializeField] private BodyProps playerProps;
    [SerializeField] private BodyPropAdjustments propAdjustments;
    [SerializeField] private List<BendingMove> bendingMoves = new List<BendingMove>();
    [SerializeField] private List<AdjustedBendingMove> adjustedBendingMoves = new List<AdjustedBendingMove>();
    [SerializeField] private BMCache cache;
    /// <summary>
    /// Listeners receive the move when execution begins, when it ends at or above its minimum
    /// score, or when it ends below it.
    /// </summary>
    public UnityEvent<BendingMove> OnBMStart = new UnityEvent<BendingMove>();
    public UnityEvent<BendingMove> OnBMSuccess = new UnityEvent<BendingMove>();
    public UnityEvent<BendingMove> OnBMFail = new UnityEvent<BendingMove>();
    [SerializeField] private bool tutorialSpheresActivated;

    [Header("Gizmos")]
    [SerializeField] private bool showGizmos = true;
    [SerializeField] private bool showAdjustedBendingMoveGizmos;
    [SerializeField] private uint showAdjustedBendingMoveIndex = 0;
    [SerializeField] private bool showRecData;
    [SerializeField]
    [Tooltip("Only shows the last x rot normalization gizmo; last bending move that has this normalization enabled")]
    private bool showRecDataXRotNormalized;

    /// <summary>
    /// Non-null while a routine is running. RecognizeRoutine skips matching whenever execRoutine is
    /// set.
    /// </summary>
    private Coroutine recogRoutine;
    private Coroutine execRoutine;
    private List<BMRecData> recData = new List<BMRecData>();
    private List<BMRecData> defaultNormRecData = new List<BMRecData>();
    private List<BMRecData> xRotNormRecData = new List<BMRecData>();
    private List<BMRecData> execData = new List<BMRecData>();
    #endregion

    #region Properties
    public Transform Head => headTransform;
    public Transform RHand => rhandTransform;
    public Transform LHand => lhandTransform;
    public Transform RHandTargeting => rhandTargetingTransform;
    public Transform LHandTargeting => lhandTargetingTransform;
    public BodyPropsAsset DefaultBodyProps => defaultBodyProps;
    public ushort RecognitionLength => recognitionLength;
    public List<BendingMove> BendingMoves => bendingMoves;
    public BodyProps PlayerProps => playerProps;
    public BodyPropAdjustments PropAdjustments => propAdjustments;
    public List<AdjustedBendingMove> AdjustedBendingMoves => adjustedBendingMoves;
    public BMCache Cache => cache;
    public bool TutorialSpheresActivated => tutorialSpheresActivated;
    #endregion

    #region Unity
    /// <summary>
    /// Inst is assigned last, so a BMRecognition that fails either check never becomes the
    /// singleton.
    /// </summary>
    private void Awake() {
      LoadBendingMoves();
      if(bendingMoves.Count == 0) {
        Debug.LogWarning("BMRecognition is not set up: no bending moves in list");
        gameObject.SetActive(false);
        return;
      }
      if(!SetupReady()) {
        Debug.LogWarning("BMRecognition is not set up: please provide all required setup references");
        gameObject.SetActive(false);
        return;
      }
      Inst = this;
    }

    private void Start() {
      StartCoroutine(BodyMeasurementRoutine());
    }
    #endregion

    #region BodyMeasurement
    /// <summary>
    /// Only the head, the two hand transforms and the default body props are checked here.
    /// </summary>
    private bool SetupReady() {
      return headTransform
          && rhandTransform
          && lhandTransform
          && defaultBodyProps;
    }

    private void LoadBendingMoves() {
      bendingMoves = new List<BendingMove>(Resources.LoadAll<BendingMove>(bmResourcesFolder));
    }

    /// <summary>
    /// The player triggers the measurement by holding Return, or by pressing both hand triggers
    /// past 0.9 at once. The check runs once per physics step.
    /// </summary>
    private IEnumerator BodyMeasurementRoutine() {
      while(!Input.GetKey(KeyCode.Return) && (OVRInput.Get(OVRInput.RawAxis1D.LHandTrigger) <= 0.9f || OVRInput.Get(OVRInput.RawAxis1D.RHandTrigger) <= 0.9f)) {
        yield return new WaitForFixedUpdate();
      }
      // The player's pose at that moment is measured and compared with the default body the moves
      // were recorded against. The templates are rescaled from that difference before recognition
      // can begin.
      playerProps = new BodyProps(headTransform, rhandTransform, lhandTransform);
      propAdjustments = BodyProps.Compare(defaultBodyProps.Props, playerProps);
      AdjustBendingMoveTemplates();
      bodyMeasurementOverlay?.SetActive(false);
      Sounds.SoundManager.Play("gong_hit_1", new Sounds.SoundOptions { mixerGroupName = "SFX" });
      StartRecognition();
    }

    /// <summary>
    /// Each move needs at least one recorded frame, because frame 0 supplies the scaling center.
    /// Head positions are copied unchanged; only hand positions and the rotation anchors are moved.
    /// </summary>
    private void AdjustBendingMoveTemplates() {
      List<BMRecData> adjustedRecData = new List<BMRecData>();
      foreach(BendingMove bm in bendingMoves) {
        adjustedRecData.Clear();
        // The center is the first frame's head position, raised by the head height difference and
        // lowered by the player's head-to-arm distance, so it sits at the player's arm level.
        Vector3 convCenterPos = bm.RecData[0].headPos + Vector3.up * propAdjustments.headHeightDelta
          + Vector3.down * playerProps.headToArmLevelDist;
        // Hands are first lowered by the arm-level difference and then scaled about the center.
        // For example, with a center at y 1.0, a hand at y 1.3 and a factor of 1.1, the hand ends
        // at y 1.33.
        foreach(BMRecData recData in bm.RecData) {
          BMRecData newRecData = recData;
          newRecData.rhandPos += Vector3.down * propAdjustments.headToArmLevelDistDelta;
          newRecData.lhandPos += Vector3.down * propAdjustments.headToArmLevelDistDelta;
          // Arm scale
          newRecData.rhandPos = convCenterPos + (newRecData.rhandPos - convCenterPos) * propAdjustments.armScaleFactor;
          newRecData.lhandPos = convCenterPos + (newRecData.lhandPos - convCenterPos) * propAdjustments.armScaleFactor;
          adjustedRecData.Add(newRecData);
        }
        // The anchors get the same shift and scale as the hands, so that x-rotation normalization
        // pivots around points on the player's body.
        Vector3 adjustedArmXRotationAnchorR = bm.ArmXRotationAnchorR;
        Vector3 adjustedArmXRotationAnchorL = bm.ArmXRotationAnchorL;
        adjustedArmXRotationAnchorR += Vector3.down * propAdjustments.headToArmLevelDistDelta;
        adjustedArmXRotationAnchorL += Vector3.down * propAdjustments.headToArmLevelDistDelta;
        adjustedArmXRotationAnchorR = convCenterPos + (adjustedArmXRotationAnchorR - convCenterPos) * propAdjustments.armScaleFactor;
        adjustedArmXRotationAnchorL = convCenterPos + (adjustedArmXRotationAnchorL - convCenterPos) * propAdjustments.armScaleFactor;

        // Add adjusted BendingMove version for runtime usage (do not override/overwrite with/in RecData;
        // this would be used for the next adjustment => errors)
        adjustedBendingMoves.Add(new AdjustedBendingMove(bm, adjustedRecData, adjustedArmXRotationAnchorR, adjustedArmXRotationAnchorL));
      }
    }
    #endregion

    #region Recognition
    /// <summary>
    /// Restarting clears the window, so each new run refills it from scratch.
    /// </summary>
    private IEnumerator RecognizeRoutine() {
      recData.Clear();
      while(true) {
        // Trims the window so that after the add it holds exactly recognitionLength samples. For
        // example, with 10 stored and a length of 10, one sample is removed and one is added.
        if(recData.Count >= recognitionLength) {
          recData.RemoveRange(0, 1 + recData.Count - recognitionLength);
        }
        recData.Add(BMRecData.Create(headTransform, rhandTransform, lhandTransform));
        // Matching runs only when no move is executing and the window is full.
        if(execRoutine == null && recData.Count == recognitionLength) {
          // A new list is made on each pass, so the list handed to ExecutionRoutine is not
          // overwritten by later passes.
          defaultNormRecData = new List<BMRecData>(recData);
          BMRecData.NormalizeSeperate(ref defaultNormRecData);
          float bestScore = 0f;
          AdjustedBendingMove bestABM = null;
          foreach(AdjustedBendingMove abm in adjustedBendingMoves) {
            // A move is a candidate when it has no condition, or when its condition is the cached
            // last success and that success is no older than the move's timeframe.
            if(abm.BendingMove.BMCondition == null || (cache.bm == abm.BendingMove.BMCondition && Time.time - cache.timestamp <= abm.BendingMove.BMConditionTimeframe)) {
              float sim = 0f;
              if(abm.BendingMove.ArmsXRotNormalization) {
                xRotNormRecData = new List<BMRecData>(defaultNormRecData);
                BMRecData.NormalizeXRotSeperate(ref xRotNormRecData, abm.AdjustedArmXRotationAnchorR, abm.AdjustedArmXRotationAnchorL);
                sim = BMRecData.Compare(
                  abm.AdjustedRecData,
                  xRotNormRecData,
                  recognitionLength, abm.BendingMove.Weights);
              } else {
                sim = BMRecData.Compare(
                  abm.AdjustedRecData,
                  defaultNormRecData,
                  recognitionLength, abm.BendingMove.Weights);
              }
              // The strict comparison keeps the earlier move on a tie. A move that scores below
              // its own threshold is never chosen.
              if(sim > bestScore && sim >= abm.BendingMove.RecognitionThreshold) {
                bestScore = sim;
                bestABM = abm;
              }
            }
          }
          if(bestABM != null) {
            if(bestABM.BendingMove.BMCondition != null) {
              Debug.Log($"<b>### Recognized followup: {bestABM.BendingMove.BMName}</b>, with: {bestScore}");
              // A follow-up's score is averaged with its predecessor's score, weighted by sample
              // counts. For example, 0.8 over 10 samples and 0.9 over 30 frames gives (8 + 27) /
              // 40 = 0.875.
              bestScore = ((bestScore * recognitionLength) + (cache.score * cache.bm.RecData.Count)) / (recognitionLength + cache.bm.RecData.Count);
              Debug.Log($"Combined similarity: {bestScore}");
            } else {
              Debug.Log($"<b>### Recognized: {bestABM.BendingMove.BMName}</b>, with: {bestScore}");
            }
            // Execution receives the default-normalized window and applies x-rotation
            // normalization itself when the move needs it.
            StartExecution(bestABM, bestScore, defaultNormRecData);
          }
        }
        // Real-time waits keep the sampling rate independent of Time.timeScale.
        yield return new WaitForSecondsRealtime(BMOptions.REC_SPEED);
      }
    }
    #endregion

    #region Execution
    /// <summary>
    /// Counts the matched window as recognitionLength samples at the recognition score, then adds
    /// one live sample per remaining template frame. It stops early when the running average drops
    /// below the move's minimum.
    /// </summary>
    private IEnumerator ExecutionRoutine(AdjustedBendingMove abm, float sim, List<BMRecData> normRecogData) {
      BendingMove bm = abm.BendingMove;
      OnBMStart.Invoke(bm);
      if(bm.ArmsXRotNormalization) {
        BMRecData.NormalizeXRotSeperate(ref normRecogData, abm.AdjustedArmXRotationAnchorR, abm.AdjustedArmXRotationAnchorL);
      }
      // init charge score
      float chargeScore = 0f;
      if(bm.BMCondition != null) {
        // The charge score is the elapsed fraction of the condition's timeframe. For example, 0.5
        // s after the predecessor's success with a 2 s timeframe, it is 0.25. The candidate check
        // keeps it at most 1 when execution begins.
        chargeScore = (Time.time - cache.timestamp) / bm.BMConditionTimeframe;
      }
      // execute first actions
      for(int i = 0; i < recognitionLength; ++i) {
        // Actions for the frames already matched by the window fire at once, in frame order.
        string param;
        BMAction action = bm.GetAction((uint)i, out param);
        action?.Execute(bm, sim, param, chargeScore);
      }
      execData = new List<BMRecData>(normRecogData);
      // execute following actions while the average score stays above the minimum
      BMRecData recData;
      // The window counts as recognitionLength samples at the recognition score. For example, a
      // score of 0.8 with a length of 10 starts the sum at 8.
      int samplesCount = recognitionLength;
      float similaritySum = sim * samplesCount;
      NormalizationSetting norm = new NormalizationSetting();
      XRotNormalizationSetting xRotNorm = new XRotNormalizationSetting();
      for(int i = recognitionLength; i < abm.AdjustedRecData.Count; ++i) {
        recData = BMRecData.Create(headTransform, rhandTransform, lhandTransform);
        // Each live sample is normalized on its own, using settings derived from that sample.
        norm = BMRecData.GetNormalizationSetting(recData);
        BMRecData.Normalize(ref recData, norm);
        if(bm.ArmsXRotNormalization) {
          xRotNorm = BMRecData.GetXRotNormalizationSetting(recData, abm.AdjustedArmXRotationAnchorR, abm.AdjustedArmXRotationAnchorL);
          BMRecData.NormalizeXRot(ref recData, xRotNorm);
        }
        execData.Add(recData);
        // Compares one template frame with one live sample, using the move's weights.
        float newSim = BMRecData.Compare(abm.AdjustedRecData[i], recData, bm.Weights);
        similaritySum += newSim;
        // Instantiate tutorial spheres
        if(tutorialSpheresActivated) {
          // The template frame is mapped back into world space with the live sample's settings,
          // undoing the x-rotation first because it was applied last. This places spheres where
          // the hands should be.
          BMRecData recBMRecData = abm.AdjustedRecData[i];
          // Order matters here
          if(bm.ArmsXRotNormalization) {
            BMRecData.DenormalizeXRot(ref recBMRecData, xRotNorm);
          }
          BMRecData.Denormalize(ref recBMRecData, norm);
          // The spheres are parented to this object and are not removed here.
          Instantiate(bmSphere, recBMRecData.lhandPos, Quaternion.identity, transform);
          Instantiate(bmSphere, recBMRecData.rhandPos, Quaternion.identity, transform);
        }
        // Running mean over all samples so far. For example, a sum of 8 plus a new 0.5 gives 8.5 /
        // 11 ≈ 0.773.
        sim = similaritySum / ++samplesCount;
        // On an early abort the current frame's action does not fire.
        if(sim < bm.ScoreRange.min) {
          Debug.Log("Score is too low, abort");
          break;
        }
        string param;
        BMAction action = bm.GetAction((uint)i, out param);
        action?.Execute(bm, sim, param, chargeScore);
        yield return new WaitForSecondsRealtime(BMOptions.REC_SPEED);
      }
      Debug.Log($"-> Result: {sim}");
      // Passing the minimum counts as success: the move is cached for follow-up moves before the
      // listeners run.
      if(sim >= bm.ScoreRange.min) {
        Debug.Log($"<color=green>(+)</color> execution success, score: {bm.ScoreRange.Percentage(sim) * 100f}%");
        cache = new BMCache { bm = bm, score = sim, timestamp = Time.time };
        OnBMSuccess.Invoke(bm);
      } else {
        Debug.Log($"<color=red>(-)</color> execution failed");
        OnBMFail.Invoke(bm);
      }
      // Resets execRoutine, which RecognizeRoutine checks before matching.
      StopExecution();
    }

    private void StopExecution() {
      if(execRoutine != null) {
        StopCoroutine(execRoutine);
        execRoutine = null;
      }
    }

    /// <summary>
    /// A running execution is stopped before the new one starts, so at most one ExecutionRoutine is
    /// tracked.
    /// </summary>
    private void StartExecution(AdjustedBendingMove abm, float sim, List<BMRecData> normRecogData) {
      StopExecution();
      execRoutine = StartCoroutine(ExecutionRoutine(abm, sim, normRecogData));
    }
    #endregion

    #region Control
    [ContextMenu("Stop recognition")]
    public void StopRecognition() {
      // Both control methods do nothing outside play mode or while the object is inactive. The
      // context menu entries allow calling them from the inspector.
      if(!Application.isPlaying || !gameObject.activeSelf) {
        return;
      }
      if(recogRoutine != null) {
        StopCoroutine(recogRoutine);
        recogRoutine = null;
      }
    }

    [ContextMenu("Start recognition")]
    public void StartRecognition() {
      if(!Application.isPlaying || !gameObject.activeSelf) {
        return;
      }
      StopRecognition();
      // Restarting through RecognizeRoutine also empties the sample window.
      recogRoutine = StartCoroutine(RecognizeRoutine());
    }
    #endregion
  }
}
