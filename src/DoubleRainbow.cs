/*
 * Plays a two-part rainbow effect: the first cloud animation and UV sweep start at once and the
 * second 0.4 s later. The whole object is deactivated 1.4 s after that.
 */
using UnityEngine;
using System.Collections;

public class DoubleRainbow : MonoBehaviour {

    public Renderer[] RainbowRenderer;
    public Animation[] CloudAnimation;
    private const float ANIMATION_LENGTH = 1.0f;

    public void Animate()
    {
        // Any sequence still running is stopped first, so a repeated call starts over instead of
        // overlapping.
        StopAllCoroutines();
        gameObject.active = false;
        gameObject.active = true;
        StartCoroutine(AnimateDoubleRainbow());
    }

    IEnumerator AnimateDoubleRainbow()
    {
        if (CloudAnimation[0])
        {
            CloudAnimation[0].gameObject.SetActiveRecursively(true);
            CloudAnimation[0].Play();
            StartCoroutine(AnimateUVs(0));
        }
        yield return new WaitForSeconds(0.4f);
        if (CloudAnimation[1])
        {
            CloudAnimation[1].gameObject.SetActiveRecursively(true);
            CloudAnimation[1].Play();
            StartCoroutine(AnimateUVs(1));
        }
        
        yield return new WaitForSeconds(1.4f);
        gameObject.active = false;
    }

    IEnumerator AnimateUVs(int rainbowIndex)
    {
        // The offset slides linearly from its start value to its end value over ANIMATION_LENGTH;
        // halfway, with timer 0.5, it is (0.48 − 0.5048528) / 2 ≈ −0.0124. Once the sweep ends,
        // that rainbow's cloud is hidden.
        float timer = ANIMATION_LENGTH;
        while (timer > 0)
        {
            float xOffset = Mathf.Lerp(0.48f, -0.5048528f, 1 - timer / ANIMATION_LENGTH);
            
            RainbowRenderer[rainbowIndex].material.SetTextureOffset("_MainTex", new Vector2(xOffset, 0));

            timer -= Time.deltaTime;
            yield return null;
        }
        if (CloudAnimation[rainbowIndex])
        {
            CloudAnimation[rainbowIndex].gameObject.SetActiveRecursively(false);
        }
    }

}
