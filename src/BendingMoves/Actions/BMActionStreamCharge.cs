/*
 * Spawns a stream charge effect parented to one targeting hand and keeps it emitting for a
 * countdown, then stops its particles and destroys it. The countdown lives in waitTime, which
 * DisableStreamRoutine decrements each frame. The recognition start, success and fail events can
 * lengthen the countdown or cut it to zero. The coroutine runs on the BMRecognition instance, and
 * the event handlers are subscribed at each Execute.
 */
using System.Collections;
using UnityEngine;

namespace BendingMoves.Actions {
  /// <summary>
  /// Instantiate stream charge prefab on either right hand or left hand
  /// </summary>
  public class BMActionStreamCharge : BMAction {
    /// <summary>
    /// The countdown shared by every charge this action instance spawns, because one field serves
    /// every running DisableStreamRoutine and every handler call.
    /// </summary>
    private float waitTime;

    public BMActionStreamCharge() : base("StreamChargeAction") {
    }

    public override void Execute(BendingMove bendingMove, float score, string param, float chargeScore) {
      Transform target = BMRecognition.Inst.RHandTargeting;
      if(param == "l") {
        target = BMRecognition.Inst.LHandTargeting;
      }
      GameObject go = Object.Instantiate(PrefabsManager.Inst.fireStreamChargePrefab, target.position, target.rotation, target);
      // A ScriptableObject cannot start coroutines, so the countdown is hosted by the scene's
      // BMRecognition.
      BMRecognition.Inst.StartCoroutine(DisableStreamRoutine(go));
      // Removed before they are added, so repeated calls keep one subscription of each handler.
      BMRecognition.Inst.OnBMStart.RemoveListener(BMStart);
      BMRecognition.Inst.OnBMSuccess.RemoveListener(BMSuccess);
      BMRecognition.Inst.OnBMFail.RemoveListener(BMFail);
      BMRecognition.Inst.OnBMStart.AddListener(BMStart);
      BMRecognition.Inst.OnBMSuccess.AddListener(BMSuccess);
      BMRecognition.Inst.OnBMFail.AddListener(BMFail);
    }

    /// <summary>
    /// Sets a fresh countdown when a move starts: 2 s for the two named moves, 0 for any other,
    /// which ends the charge on the next frame.
    /// </summary>
    private void BMStart(BendingMove bm) {
      if(bm.name == "Form3_intro_l") {
        waitTime = 2.0f;
        return;
      }
      if(bm.name == "Form3_straight") {
        waitTime = 2.0f;
        return;
      }
      waitTime = 0.0f;
    }

    /// <summary>
    /// After a success, the right or left intro move keeps the charge for 1.2 s or 4.25 s more; any
    /// other success ends it.
    /// </summary>
    private void BMSuccess(BendingMove bm) {
      if(bm.name == "Form3_intro_r") {
        waitTime = 1.2f;
        return;
      }
      if(bm.name == "Form3_intro_l") {
        waitTime = 4.25f;
        return;
      }
      waitTime = 0f;
    }

    /// <summary>
    /// A failed move ends the charge on the next frame.
    /// </summary>
    private void BMFail(BendingMove bm) {
      waitTime = 0.0f;
    }

    /// <summary>
    /// The particle systems are collected once, up front, so the emission of every child can be
    /// stopped together later.
    /// </summary>
    private IEnumerator DisableStreamRoutine(GameObject streamCharge) {
      ParticleSystem[] ps = streamCharge.GetComponentsInChildren<ParticleSystem>();
      // Assigning 2 s here overrides any value a handler set earlier. Handlers firing during the
      // loop replace the remaining time rather than adding to it.
      waitTime = 2.0f;
      while(waitTime > 0f) {
        waitTime -= Time.deltaTime;
        yield return null;
      }
      // Emission is zeroed instead of the object being destroyed at once, so particles already
      // alive finish during the 5 s delay.
      foreach(ParticleSystem p in ps) {
        ParticleSystem.EmissionModule em = p.emission;
        em.rateOverTime = 0f;
        em.burstCount = 0;
      }
      Object.Destroy(streamCharge, 5.0f);
    }
  }
}
