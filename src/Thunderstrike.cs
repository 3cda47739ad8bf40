/*
 * Drives a lightning flash. StartLightShow plays the Lightning animation and thunder.
 * LightningEffect, started by ShowLightningEffect, steps two material groups from their initial
 * colours toward the target colours and back over a few frames. Awake and ResetLightningMaterials
 * put the materials back to their initial colours; on low-tier devices the colour effect and the
 * reset are skipped.
 */
using UnityEngine;
using System.Collections;

public class Thunderstrike : MonoBehaviour {
    public AudioClip soundThunder;
    // --------------------------------
    public Material[] materials2Darken;
    public Material[] materials2Lighten;
    public Color targetDarkColor;
    public Color targetLightColor;

    private Color[] originalColorsD;
    private Color[] originalColorsL;

    private Color INITIAL_LIGHT_COLOR = new Color(0.43137255f, 0.43137255f, 0.43137255f);
    private Color INITIAL_DARK_COLOR = new Color(1f, 1f, 1f);


    void Awake() {
        for (int i = 0; i < materials2Darken.Length; i++) {
            materials2Darken[i].color = INITIAL_DARK_COLOR;
        }
        for (int i = 0; i < materials2Lighten.Length; i++) {
            materials2Lighten[i].color = INITIAL_LIGHT_COLOR;
        }
    }

    public void StartLightShow() {
        // Rewinds so a repeat call replays the clip from the start.
        animation["Lightning"].time = 0;
        animation.Play("Lightning");
        AudioUtils.PlayClipAtPoint(soundThunder, Vector3.zero);
    }

    public void ShowLightningEffect() {
        if (ConditionalCompile.DeviceRange != DevicePerformance.Low) {
            StopCoroutine("LightningEffect");
            StartCoroutine("LightningEffect");
        }
    }

    public void ResetLightningMaterials() {
        // Low tier never runs LightningEffect, so the colours there are still the ones Awake set.
        if (ConditionalCompile.DeviceRange != DevicePerformance.Low) {
            for (int i = 0; i < materials2Darken.Length; i++) {
                materials2Darken[i].color = INITIAL_DARK_COLOR;
            }
            for (int i = 0; i < materials2Lighten.Length; i++) {
                materials2Lighten[i].color = INITIAL_LIGHT_COLOR;
            }
        }
    }

    IEnumerator LightningEffect() {
        // Only the blue channel of the first material is compared, and the difference is applied
        // to every channel; each array needs at least one entry or this throws. A restart
        // mid-flash measures from the partly changed colour.
        float diffDark = Mathf.Abs(targetDarkColor.b - materials2Darken[0].color.b);
        float diffLight = Mathf.Abs(targetLightColor.b - materials2Lighten[0].color.b);

        for (int i = 0; i < GConst.LIGHTING_HALF_FRAME_COUNT; i++) {
            for (int j = 0; j < materials2Darken.Length; j++) {
                // Step i moves i/N of the difference: with N = 10 the colours go from 0 to 0.9 of
                // the way, never quite reaching the target.
                materials2Darken[j].color = INITIAL_DARK_COLOR - (i * diffDark / GConst.LIGHTING_HALF_FRAME_COUNT) * new Color(1f, 1f, 1f);
            }
            for (int j = 0; j < materials2Lighten.Length; j++) {
                materials2Lighten[j].color = INITIAL_LIGHT_COLOR + (i * diffLight / GConst.LIGHTING_HALF_FRAME_COUNT) * new Color(1f, 1f, 1f);
            }
            yield return null;
        }

        yield return new WaitForSeconds(0.1f);

        // The return takes half as many frames, scaled by N / 2. With N = 10, i runs 4 to 0, giving
        // 0.8 down to 0 of the difference and ending on the initial colours.
        for (int i = GConst.LIGHTING_HALF_FRAME_COUNT / 2 - 1; i >= 0; i--) {
            for (int j = 0; j < materials2Darken.Length; j++) {
                materials2Darken[j].color = INITIAL_DARK_COLOR - (i * diffDark / (GConst.LIGHTING_HALF_FRAME_COUNT / 2)) * new Color(1f, 1f, 1f);
            }
            for (int j = 0; j < materials2Lighten.Length; j++) {
                materials2Lighten[j].color = INITIAL_LIGHT_COLOR + (i * diffLight / (GConst.LIGHTING_HALF_FRAME_COUNT / 2)) * new Color(1f, 1f, 1f);
            }
            yield return null;
        }
    }
}
