/*
 * Measures a body from the current head and hand poses and compares two such measurements.
 * BodyProps stores normalized head height, the head-to-arm-level distance and half the distance
 * between the hands. Compare returns differences and an arm scale ratio from the reference body to
 * the measured one, and BodyPropsAsset stores a reference measurement as an asset.
 */
using System;
using UnityEngine;

namespace BendingMoves {
  [Serializable]
  public struct BodyProps {
    public float headHeight;
    public float headToArmLevelDist;
    public float armLength;

    public BodyProps(Transform head, Transform rhand, Transform lhand) {
      BMRecData curr = BMRecData.Create(head, rhand, lhand);
      BMRecData.Normalize(ref curr);
      headHeight = curr.headPos.y;
      // The arm level is the mean of the two hand heights, measured below the head.
      headToArmLevelDist = headHeight - (curr.rhandPos.y + curr.lhandPos.y) / 2f;
      // Half the distance between the hands. For example, hands 1.6 apart give 0.8.
      armLength = Vector3.Distance(curr.rhandPos, curr.lhandPos) / 2f;
    }

    /// <summary>
    /// Height values are differences of to minus from, while arm length is a ratio. A zero
    /// from.armLength produces an infinite or NaN factor.
    /// </summary>
    public static BodyPropAdjustments Compare(BodyProps from, BodyProps to) {
      return new BodyPropAdjustments {
        headHeightDelta = to.headHeight - from.headHeight,
        headToArmLevelDistDelta = to.headToArmLevelDist - from.headToArmLevelDist,
        armScaleFactor = to.armLength / from.armLength
      };
    }
  }

  [CreateAssetMenu(fileName = "DefaultBodyProps", menuName = "BendingMoves/BodyPropsAsset")]
  public class BodyPropsAsset : ScriptableObject {
    [SerializeField] private BodyProps props;

    public BodyProps Props => props;

    public BodyPropsAsset Init(BodyProps bp) {
      props = bp;
      return this;
    }
  }
}
