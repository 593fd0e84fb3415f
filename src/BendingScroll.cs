/*
 * Stretches an instructions object between two scroll ends every frame and plays an opening sound
 * when the gap between the ends crosses a threshold. Each frame's gap is stored in prevDist, so a
 * crossing is detected by comparing it with the previous frame.
 */
using UnityEngine;

public class BendingScroll : MonoBehaviour
{
    public GameObject scroll1, scroll2, instructions;
    private float prevDist;
    private float jointLimit;

    private float instructionsZOffset = 0.03f;

    void Start()
    {
        // Read once from the first ConfigurableJoint in the children; the closing threshold sits
        // 0.1 below this limit.
        jointLimit = GetComponentInChildren<ConfigurableJoint>().linearLimit.limit;
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 distVec = scroll2.transform.position - scroll1.transform.position;
        float dist = Vector3.Magnitude(distVec);

        // prevDist starts at 0, so this also fires on the first frame if the ends already lie more
        // than 0.15 apart.
        if (dist > 0.15f && prevDist < 0.15f)
        {
            Sounds.SoundManager.Play("scroll_open", new Sounds.SoundOptions { mixerGroupName = "Scrolls" });
        }
        if (dist < jointLimit - 0.1f && prevDist > jointLimit - 0.1f)
        {
            Sounds.SoundManager.Play("scroll_open", new Sounds.SoundOptions { mixerGroupName = "Scrolls" });
        }
        prevDist = dist;

        Vector3 temp = instructions.transform.localScale;
        // The z scale follows the gap plus a 0.015 margin, so ends 0.3 apart give a scale of
        // 0.315.
        temp.z = dist + 0.015f;
        instructions.transform.localScale = temp;

        instructions.transform.position = scroll1.transform.position + 0.5f * distVec;

        Vector3 temp2 = instructions.transform.localPosition;
        temp2.z = instructionsZOffset;
        instructions.transform.localPosition = temp2;
    }
}
