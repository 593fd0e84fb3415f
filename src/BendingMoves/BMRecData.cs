/*
 * Holds one tracked frame of head and both hands as world poses, and turns such frames into a
 * body-relative form. GetNormalizationSetting picks a reference frame and derives a head position
 * offset plus separate yaw offsets for the head and for the averaged hand heading. The Normalize
 * overloads apply one setting to a frame or a list, and Denormalize maps hand positions back. A
 * second stage removes averaged hand pitch by rotating hand positions about caller-given anchors.
 * Compare scores frames by weighted inverse distances.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BendingMoves
{
    [System.Serializable]
    public struct BMRecData
    {
        public Vector3 headPos;
        public Quaternion headRot;
        public Vector3 rhandPos;
        public Quaternion rhandRot;
        public Vector3 lhandPos;
        public Quaternion lhandRot;

        public static BMRecData Create(Transform headTransform, Transform rhandTransform, Transform lhandTransform)
        {
            return new BMRecData()
            {
                headPos = headTransform.position,
                headRot = headTransform.rotation,
                rhandPos = rhandTransform.position,
                rhandRot = rhandTransform.rotation,
                lhandPos = lhandTransform.position,
                lhandRot = lhandTransform.rotation
            };
        }


        /// <summary>
        /// Head position becomes the origin and head yaw the facing. Hand heading is each hand's
        /// forward vector with its pitch removed, read as signed yaw around world up, then
        /// averaged: hand yaws of 30 and 10 give an arm offset of 20, so yRotOffsetArmsQ turns
        /// positions by -20 degrees.
        /// </summary>
        public static NormalizationSetting GetNormalizationSetting(BMRecData recData)
        {
            Vector3 posOffset = recData.headPos;
            Vector3 yRotOffsetHead = new Vector3(0, recData.headRot.eulerAngles.y, 0);
            Quaternion yRotOffsetHeadQ = Quaternion.Euler(-yRotOffsetHead);

            Vector3 rhandForward = recData.rhandRot * Vector3.forward;
            Vector3 lhandForward = recData.lhandRot * Vector3.forward;

            Vector3 rhandRight = recData.rhandRot * Vector3.right;
            Vector3 lhandRight = recData.lhandRot * Vector3.right;

            // SignedAngle measures the full 3D angle, so without removing pitch first a hand
            // tilted up or down would add its pitch to the yaw.
            Vector3 relRhandForward = Quaternion.AngleAxis(-recData.rhandRot.eulerAngles.x, rhandRight) * rhandForward;
            Vector3 relLhandForward = Quaternion.AngleAxis(-recData.lhandRot.eulerAngles.x, lhandRight) * lhandForward;

            float yRotOffsetRhand = Vector3.SignedAngle(Vector3.forward, relRhandForward, Vector3.up);
            float yRotOffsetLhand = Vector3.SignedAngle(Vector3.forward, relLhandForward, Vector3.up);
            Vector3 yRotOffsetArms = new Vector3(0, (yRotOffsetRhand + yRotOffsetLhand) / 2, 0);
            Quaternion yRotOffsetArmsQ = Quaternion.Euler(-yRotOffsetArms);

            NormalizationSetting ns = new NormalizationSetting()
            {
                origin = recData,
                posOffset = posOffset,
                yRotOffsetHead = yRotOffsetHead,
                yRotOffsetHeadQ = yRotOffsetHeadQ,
                yRotOffsetArms = yRotOffsetArms,
                yRotOffsetArmsQ = yRotOffsetArmsQ
            };

            // origin ends up holding the reference frame in normalized form; recData is a by-value
            // copy and stays as passed.
            Normalize(ref ns.origin, ns);

            return ns;
        }

        /// <summary>
        /// Normalize Position and Rotation of recording.
        /// Keep a normalization setting ref to denormalize output.
        /// </summary>
        public static NormalizationSetting Normalize(ref BMRecData recData)
        {
            // The frame is its own reference, so afterwards its head sits at the origin with zero
            // yaw.
            NormalizationSetting ns = GetNormalizationSetting(recData);

            Normalize(ref recData, ns);

            return ns;
        }

        /// <summary>
        /// Normalize Position and Rotation of a list of recording.
        /// Keep a normalization setting ref to denormalize output.
        /// </summary>
        public static NormalizationSetting Normalize(ref List<BMRecData> recData, NormalizationSetting ns = default)
        {
            // An empty list returns the default setting and is left untouched.
            if (recData.Count == 0)
                return default;

            // A supplied setting lets this list share an earlier reference; otherwise frame 0
            // becomes the reference for every frame.
            if (ns.Equals(default(NormalizationSetting)))
            {
                ns = GetNormalizationSetting(recData[0]);
            }

            for (int i = 0; i < recData.Count; i++)
            {
                // A list indexer cannot be passed by ref, so each struct is normalized in a local
                // and written back.
                BMRecData rd = recData[i];
                Normalize(ref rd, ns);
                recData[i] = rd;
            }

            return ns;
        }

        /// <summary>
        /// Normalize Position and Rotation of list by yourself.
        /// </summary>
        public static void NormalizeSeperate(ref List<BMRecData> recData)
        {
            if (recData.Count == 0)
                return;

            for (int i = 0; i < recData.Count; i++)
            {
                BMRecData rd = recData[i];
                // Each frame is its own reference and no setting is returned, so these results
                // have nothing to denormalize with.
                NormalizationSetting ns = GetNormalizationSetting(rd);
                Normalize(ref rd, ns);
                recData[i] = rd;
            }
        }

        /// <summary>
        /// Normalize positions and rotations using specific normalization setting.
        /// </summary>
        public static void Normalize(ref BMRecData recData, NormalizationSetting normalization)
        {
            // The head is turned by its own yaw while the hands use the averaged arm yaw.
            // Rotations subtract Euler yaw rather than multiplying quaternions.
            recData.headPos = normalization.yRotOffsetHeadQ * (recData.headPos - normalization.posOffset);
            recData.headRot = Quaternion.Euler(recData.headRot.eulerAngles - normalization.yRotOffsetHead);

            recData.rhandPos = normalization.yRotOffsetArmsQ * (recData.rhandPos - normalization.posOffset);
            recData.rhandRot = Quaternion.Euler(recData.rhandRot.eulerAngles - normalization.yRotOffsetArms);
            recData.lhandPos = normalization.yRotOffsetArmsQ * (recData.lhandPos - normalization.posOffset);
            recData.lhandRot = Quaternion.Euler(recData.lhandRot.eulerAngles - normalization.yRotOffsetArms);
        }

        /// <summary>
        /// Reverts the normalization of arm positions.
        /// Only transform back hand and arm positions from y rotation normalization.
        /// Head and hand rotations are further needed.
        /// </summary>
        public static void Denormalize(ref BMRecData recData, NormalizationSetting normalization)
        {
            // Steps run in reverse of Normalize: inverse arm yaw first, then the head offset added
            // back.
            recData.rhandPos = Quaternion.Inverse(normalization.yRotOffsetArmsQ) * recData.rhandPos;
            recData.rhandPos += normalization.posOffset;
            recData.lhandPos = Quaternion.Inverse(normalization.yRotOffsetArmsQ) * recData.lhandPos;
            recData.lhandPos += normalization.posOffset;
        }


        /// <summary>
        /// Euler x from 0..360 is mapped to -180..180 so pitches on both sides of level average
        /// sensibly: 350 becomes -10, and with a right pitch of 20 the offset is 5, so
        /// xRotOffsetArmsQ turns by -5 degrees about world x.
        /// </summary>
        public static XRotNormalizationSetting GetXRotNormalizationSetting(BMRecData recData, Vector3 rAnchor, Vector3 lAnchor)
        {

            float rXRot = (recData.rhandRot.eulerAngles.x > 180) ? recData.rhandRot.eulerAngles.x - 360 : recData.rhandRot.eulerAngles.x;
            float lXRot = (recData.lhandRot.eulerAngles.x > 180) ? recData.lhandRot.eulerAngles.x - 360 : recData.lhandRot.eulerAngles.x;
            Vector3 xRotOffsetArms = new Vector3((rXRot + lXRot) / 2, 0, 0);
            Quaternion xRotOffsetArmsQ = Quaternion.Euler(-xRotOffsetArms);

            return new XRotNormalizationSetting()
            {
                xRotOffsetArms = xRotOffsetArms,
                xRotOffsetArmsQ = xRotOffsetArmsQ,
                xRotArmAnchorR = rAnchor,
                xRotArmAnchorL = lAnchor
            };
        }

        public static XRotNormalizationSetting NormalizeXRot(ref BMRecData recData, Vector3 rAnchor, Vector3 lAnchor)
        {
            XRotNormalizationSetting xns = GetXRotNormalizationSetting(recData, rAnchor, lAnchor);

            NormalizeXRot(ref recData, xns);

            return xns;
        }

        public static XRotNormalizationSetting NormalizeXRot(ref List<BMRecData> recData, Vector3 rAnchor, Vector3 lAnchor)
        {
            if (recData.Count == 0)
                return default;

            // Every frame is turned by frame 0's averaged pitch.
            XRotNormalizationSetting xns = GetXRotNormalizationSetting(recData[0], rAnchor, lAnchor);

            for (int i = 0; i < recData.Count; i++)
            {
                BMRecData rd = recData[i];
                NormalizeXRot(ref rd, xns);
                recData[i] = rd;
            }

            return xns;
        }

        public static XRotNormalizationSetting NormalizeXRot(ref List<BMRecData> recData, XRotNormalizationSetting xns)
        {
            if (recData.Count == 0)
                return default;

            for (int i = 0; i < recData.Count; i++)
            {
                BMRecData rd = recData[i];
                NormalizeXRot(ref rd, xns);
                recData[i] = rd;
            }

            return xns;
        }

        public static void NormalizeXRotSeperate(ref List<BMRecData> recData, XRotNormalizationSetting xns)
        {
            if (recData.Count == 0)
                return;

            for (int i = 0; i < recData.Count; i++)
            {
                BMRecData rd = recData[i];
                // Only the anchors come from xns; the pitch offset is recomputed from each frame
                // itself.
                NormalizeXRot(ref rd, GetXRotNormalizationSetting(rd, xns.xRotArmAnchorR, xns.xRotArmAnchorL));
                recData[i] = rd;
            }
        }

        public static void NormalizeXRotSeperate(ref List<BMRecData> recData, Vector3 rAnchor, Vector3 lAnchor)
        {
            if (recData.Count == 0)
                return;

            for (int i = 0; i < recData.Count; i++)
            {
                BMRecData rd = recData[i];
                NormalizeXRot(ref rd, GetXRotNormalizationSetting(rd, rAnchor, lAnchor));
                recData[i] = rd;
            }
        }

        public static void NormalizeXRot(ref BMRecData recData, XRotNormalizationSetting normalization)
        {
            // Each hand rotates about its own anchor as anchor + q * (pos - anchor), not about the
            // origin; head values are untouched.
            recData.rhandPos = normalization.xRotArmAnchorR + normalization.xRotOffsetArmsQ * (recData.rhandPos - normalization.xRotArmAnchorR);
            recData.rhandRot = Quaternion.Euler(recData.rhandRot.eulerAngles - normalization.xRotOffsetArms);
            recData.lhandPos = normalization.xRotArmAnchorL + normalization.xRotOffsetArmsQ * (recData.lhandPos - normalization.xRotArmAnchorL);
            recData.lhandRot = Quaternion.Euler(recData.lhandRot.eulerAngles - normalization.xRotOffsetArms);
        }

        /// <summary>
        /// Only positions are rotated back; hand rotations keep their removed pitch.
        /// </summary>
        public static void DenormalizeXRot(ref BMRecData recData, XRotNormalizationSetting normalization)
        {
            recData.rhandPos = normalization.xRotArmAnchorR + Quaternion.Inverse(normalization.xRotOffsetArmsQ) * (recData.rhandPos - normalization.xRotArmAnchorR);
            recData.lhandPos = normalization.xRotArmAnchorL + Quaternion.Inverse(normalization.xRotOffsetArmsQ) * (recData.lhandPos - normalization.xRotArmAnchorL);
        }


        /// <summary>
        /// Each joint scores 1 / (1 + distance), 1 at zero distance and 0.5 at one unit, scaled by
        /// its weight over weights.Sum.
        /// </summary>
        public static float Compare(BMRecData a, BMRecData b, BendingMove.BMWeights weights)
        {
            float c = 0;
            c += 1f / (1f + Vector3.Distance(a.headPos, b.headPos)) * weights.Head / weights.Sum;
            c += 1f / (1f + Vector3.Distance(a.rhandPos, b.rhandPos)) * weights.RHand / weights.Sum;
            c += 1f / (1f + Vector3.Distance(a.lhandPos, b.lhandPos)) * weights.LHand / weights.Sum;

            return c;
        }

        /// <summary>
        /// Averages frame scores over the first compareLength indices; both lists need that many
        /// entries, and a compareLength of 0 gives NaN from 0f / 0.
        /// </summary>
        public static float Compare(List<BMRecData> a, List<BMRecData> b, ushort compareLength, BendingMove.BMWeights weights)
        {
            float score = 0f;

            for (int i = 0; i < compareLength; i++)
            {
                score += Compare(a[i], b[i], weights);
            }

            return score / compareLength;
        }
    }
}
