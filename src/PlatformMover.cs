/*
 * Swings the object between targetA and targetB on a cosine ease, starting at targetA; speed is in
 * full cycles per second, so 0.1 takes 10 s for A to B and back.
 */
using UnityEngine;

public class PlatformMover : MonoBehaviour {
    public Transform targetA;
    public Transform targetB;
    public float speed = 0.1f;

    void FixedUpdate() {
        float cosine = Mathf.Cos(Time.time * speed * 2 * Mathf.PI) * 0.5f + 0.5f;
        transform.position = (targetA.position * cosine) + (targetB.position * (1.0f - cosine));
    }
}
