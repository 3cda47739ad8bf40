/*
 * Scrolls the main texture along one axis while the renderer is visible, running Update only
 * between OnBecameVisible and OnBecameInvisible.
 */
using UnityEngine;

public class UVoffset : MonoBehaviour {
    public bool verticalOffset = false;
    public float scrollSpeed = 0.5f;

	void Start () {
        enabled = false;
	}

	void Update () {
        float offset = Time.time * scrollSpeed;
        if (verticalOffset) {
            // The offset wraps into [0, 1): at 3 s and speed 0.5 it is 1.5, set as 0.5.
            renderer.material.SetTextureOffset("_MainTex", new Vector2(0, offset % 1));
        } else {
            renderer.material.SetTextureOffset("_MainTex", new Vector2(offset % 1, 0));
        }
	}

    void OnBecameVisible() {
        enabled = true;
    }

    void OnBecameInvisible() {
        enabled = false;
    }
}
