/*
 * Colours the boss glow by writing _Color on the renderer's shared material, which changes every
 * renderer using that material. StartGlow fades to enabledColor1 and then flickers between the two
 * enabled colours without end. StopGlow halts this component's coroutines and fades back to the
 * disabled colour.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MelonlordGlow : MonoBehaviour{
    public MeshRenderer glowMR;

    public Color disabledColor;
    public Color enabledColor1;
    public Color enabledColor2;

    public float flicker = 2;

    void Start()
    {
        glowMR.sharedMaterial.SetColor("_Color", disabledColor);
    }

    public IEnumerator StartGlow()   
    {
        yield return FadeGlow(enabledColor1);
        yield return Glow();
    }
    public IEnumerator StopGlow()   
    {
        StopAllCoroutines();
        yield return FadeGlow(disabledColor);
    }

    IEnumerator FadeGlow(Color targetColor)
    {
        float t = 0;
        // t rises by 0.1 per second; once it reaches 1, after about ten seconds, Lerp returns the
        // target exactly and the loop ends.
        while(glowMR.sharedMaterial.GetColor("_Color") != targetColor)
        {
            Color temp = glowMR.sharedMaterial.GetColor("_Color");
            glowMR.sharedMaterial.SetColor("_Color", Color.Lerp(temp, targetColor, t));
            t += 0.1f * Time.deltaTime;

            yield return null;
        }
    }

    IEnumerator Glow()
    {
        Color targetColor = enabledColor2;
        float t = 0;
        float randT = Random.value;
        while(true)
        {
            Color temp = glowMR.sharedMaterial.GetColor("_Color");
            glowMR.sharedMaterial.SetColor("_Color", Color.Lerp(temp, targetColor, t));

            t += flicker * Time.deltaTime;

            // With flicker at 2, t gains 2 per second against a threshold of randT times 2, so
            // each colour swap comes after randT seconds, somewhere between 0 and 1.
            if(t >= randT * flicker)
            {
                t = 0; randT = Random.value;
                if(targetColor == enabledColor1) targetColor = enabledColor2;
                else targetColor = enabledColor1;
            }

            yield return null;
        }
    }
}
