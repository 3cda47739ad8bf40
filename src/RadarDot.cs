/*
 * Initialize caches the marker's transform and renderer, takes its current local position as the
 * corner reference and starts DisplayDot, which recomputes the marker's place every frame from
 * theCamera's viewport.
 */
using System.Collections;
using UnityEngine;


/// <summary>
/// Puts the marker on the screen border toward the target while the target is off-screen. It hides
/// while the target is visible or inactive, and for good once the target is destroyed.
/// </summary>
public class RadarDot : MonoBehaviour {
	public Transform target;
	public Camera theCamera;
    // --------------------------
    private GameObject targetGO;
    private Transform xForm;
    public Vector3 bottomLeftCornerLocalPos;
    private Renderer thisRenderer;
    private Vector3 screenPos;

	public void Initialize () {
		xForm = transform;
        targetGO = target.gameObject;
        // A target off the bottom-left maps back to this spot; other offsets scale it with the
        // sign flipped.
        bottomLeftCornerLocalPos = xForm.localPosition;
        thisRenderer = renderer;
        StartCoroutine(DisplayDot());
    }

    IEnumerator DisplayDot() {
        // A destroyed target compares equal to null in Unity, which ends the loop.
        while (targetGO != null) {
            if (targetGO.active) {
                // Half a unit above the target's pivot is the point tested and tracked.
                screenPos = theCamera.WorldToViewportPoint(target.position + Vector3.up * 0.5f);
                if (screenPos.x > 1 || screenPos.y > 1 || screenPos.x < 0 || screenPos.y < 0) {
                    if (!thisRenderer.enabled) {
                        thisRenderer.enabled = true;
                    }

                    screenPos.x -= 0.5f;
                    screenPos.y -= 0.5f;

                    float maxAmountDiv = Mathf.Max(Mathf.Abs(screenPos.x), Mathf.Abs(screenPos.y));
                    // Centred coordinates are scaled so the larger one is ±1, putting the point on
                    // the frame edge: viewport (2, 0.5) becomes (1.5, 0), then (1, 0). Outside the
                    // viewport one coordinate exceeds 0.5 in size, so the divisor is never 0.
                    screenPos /= maxAmountDiv;

                    float xe = bottomLeftCornerLocalPos.x * screenPos.x;
                    float ye = bottomLeftCornerLocalPos.y * screenPos.y;
                    xForm.localPosition = new Vector3(-xe, -ye, xForm.localPosition.z);
                } else {
                    if (thisRenderer.enabled) {
                        thisRenderer.enabled = false;
                    }
                }
            } else if (thisRenderer.enabled) {
                thisRenderer.enabled = false;
            }
            yield return null;
        }
        thisRenderer.enabled = false;
    }
}
