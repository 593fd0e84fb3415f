/*
 * Shrinks this object by shrinkPerFrame on all three axes every frame, then zeroes its scale and
 * destroys it once the x scale is no longer positive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BMSphere : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(Do());
    }

    private IEnumerator Do()
    {
        while (transform.localScale.x > 0)
        {
            //shrink spehere
            transform.localScale -= new Vector3(shrinkPerFrame, shrinkPerFrame, shrinkPerFrame);
            yield return null;
        }
        transform.localScale = Vector3.zero;
        Destroy(gameObject);
    }

    /// <summary>
    /// A unit scale takes about 1000 frames to shrink away.
    /// </summary>
    float shrinkPerFrame = .001f;
}
