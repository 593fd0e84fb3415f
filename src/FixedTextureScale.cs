/*
 * Each frame, including in the editor, scales the shared material's main texture tiling by the
 * object's z and y scale.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FixedTextureScale : MonoBehaviour
{
	private Renderer r;

	public Vector2 texScale;

	private void Start()
	{
		r = GetComponent<Renderer>();
	}

	private void Update()
	{
		r.sharedMaterial.SetTextureScale("_MainTex", new Vector2(texScale.x * transform.localScale.z, texScale.y * transform.localScale.y));
		// Reads back the tiling set above, so it must run after it; e.g. tiling x 2, texScale.x 1
		// gives offset x -0.67.
		r.sharedMaterial.mainTextureOffset = new Vector2(-0.5f * r.sharedMaterial.mainTextureScale.x + 0.33f * texScale.x, r.sharedMaterial.mainTextureOffset.y);
	}
}
